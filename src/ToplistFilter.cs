/*
 * A sort tab that switches ToplistContainer.Current between Global and Friends, ignoring clicks
 * while its colliders are locked. One static Highlighted tab plays its colour tween forward and
 * the previous one plays back. Awake needs ToplistContainer.Current to exist already.
 */
using System;
using UnityEngine;
using MeldeNor.kernel;

class ToplistFilter : MonoBehaviour
{
	public ToplistContainer.ToplistType Type;

	private static ToplistFilter Highlighted;
	
	public TweenColor Tween;
	
	public void Awake()
	{
		if(Type==ToplistContainer.Current.SortingType)
		{
			Highlighted = this;
			Highlighted.Tween.Play(true);
		}
	}
	
	public void OnClick()
	{
		if(ToplistContainer.Current.CollidersLocked)
		{
			return;
		}
		
		if(ToplistContainer.Current.SortingType != Type)
		{
			PlayAudio.Current.Play(Sound.ClickSound);

			Highlight();
			ToplistContainer.Current.SortingType = Type;
		}
	}
	
	public void Highlight()
	{
		if(Highlighted != null)
		{
			Highlighted.Tween.Play(false);
		}
		Highlighted = this;
		Highlighted.Tween.Play(true);
	}
}
