/*
 * Tweens chosen components of the UIPanel's clip region, caching the panel on Awake and removing
 * itself if there is none.
 */
using UnityEngine;


/// <summary>
/// Tween the clip region of a panel.
/// </summary>
public class TweenClip : UITweener
{
	public Vector4 from;
	public Vector4 to;
	public bool UseX;
	public bool UseY;
	public bool UseZ;
	public bool UseW;

	UIPanel panel;

	private void Awake()
	{
		panel = GetComponent<UIPanel>();
		if(panel==null)
		{
			Destroy(this);
		}
	}

	protected override void OnUpdate( float factor, bool isFinished )
	{
		// Starts from the current clip region so components whose Use flag is off keep their
		// value; with UseZ on, from.z 100 and to.z 300, factor 0.5 gives 200.
		Vector4 v = panel.baseClipRegion;

		if(UseX) v.x = Mathf.Lerp(from.x,to.x,factor);
		if(UseY) v.y = Mathf.Lerp(from.y,to.y,factor);
		if(UseZ) v.z = Mathf.Lerp(from.z,to.z,factor);
		if(UseW) v.w = Mathf.Lerp(from.w,to.w,factor);
		panel.baseClipRegion = v;

	}
}
