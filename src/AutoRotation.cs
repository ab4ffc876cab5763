/*
 * Spins a transform about its local z axis every frame while CanRotate is set, starting from the
 * identity rotation.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour
{
	public bool CanRotate;
    public bool PositiveRotation;
    [Range(0.000001f, 1f)]
	public float Periodicity = 0.5f;
	public Transform ObjectToRotate;

	public void Reset()
	{
		if (ObjectToRotate == null)
		{
			ObjectToRotate = transform ?? gameObject.AddComponent<Transform>();
		}
		ObjectToRotate.localRotation = Quaternion.identity;
	}

	void Start ()
	{
		Reset();
	}

	void Update ()
	{
		// Turns 360/Periodicity degrees per second, so Periodicity is the number of seconds per
		// revolution: 0.5 gives 720° per second. PositiveRotation false reverses the direction.
		if (CanRotate && ObjectToRotate != null)
			ObjectToRotate.Rotate(new Vector3(0, 0, 360 * Time.deltaTime / Periodicity * (PositiveRotation ? 1f : -1f))); 
	}
}
