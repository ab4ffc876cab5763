/*
 * Lets the anchor and stretch components place the object, waits a set number of frames, then
 * copies its local position into the tween's start or end value. Afterwards it removes itself and,
 * if asked, the anchor and stretch components.
 */
using UnityEngine;
using System.Collections;

public class SetTweenValueOnStart : MonoBehaviour
{
	#region Public Fields

	public TweenValueType WhichValue;
	public TweenPosition Tween;
	public UIAnchor Anchor;
	public UIStretch Stretch;
	public int WaitFrames;
	public bool DestroyAnchor = true;
	public bool DestroyStretch = true;

	#endregion

	private IEnumerator Start()
	{
		if(Anchor != null) Anchor.enabled = true;
		if(Stretch != null) Stretch.enabled = true;
		
		// Forcing an update applies the layout now instead of on a later frame.
		if(Anchor != null) Anchor.ForceUpdate();
		if(Stretch != null) Stretch.ForceUpdate();
		
		//Wait for some amount of time
		for(int i = 0; i < WaitFrames; ++i)
		{
			yield return null;
		}
		
		switch(WhichValue)
		{
		case TweenValueType.To:
			Tween.to = transform.localPosition;
			break;
			
		case TweenValueType.From:
			Tween.from = transform.localPosition;
			break;
		}
		
		// Destroy takes effect at the end of the frame, so the lines below still run.
		Destroy(this);
		
		if(Anchor != null && DestroyAnchor)
			Destroy(Anchor);

		if(Stretch != null && DestroyStretch)
			Destroy(Stretch);
	}//Start
	
	public enum TweenValueType
	{
		From,
		To
	}
}
