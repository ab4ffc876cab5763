/*
 * Each LateUpdate turns this object toward the target, either snapping with the target's up axis
 * or easing toward it at a rate set by speed.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Look At Target")]
public class LookAtTarget : UnityEngine.MonoBehaviour
{
	public int level;

	public Transform target;

	private Transform mTrans;

	public bool special;

	public bool x;

	public bool y;

	public bool z;

	public float speed = 8f;

	private void Start()
	{
		mTrans = base.transform;
	}

	private void LateUpdate()
	{
		if (!(target == null))
		{
			Vector3 vector = target.position - mTrans.position;
			float num = vector.magnitude;
			if (special)
			{
				// Skips near-coincident positions, where the look direction would be almost zero
				// length.
				if (num > 0.001f)
				{
					mTrans.LookAt(target, target.up);
				}
			}
			else if (num > 0.001f)
			{
				Quaternion b = Quaternion.LookRotation(vector);
				// The fraction is speed times frame time, clamped to 1; for example 8 × 0.05 s
				// closes 0.4 of the remaining turn.
				mTrans.rotation = Quaternion.Slerp(mTrans.rotation, b, Mathf.Clamp01(speed * Time.deltaTime));
			}
		}
	}
}
