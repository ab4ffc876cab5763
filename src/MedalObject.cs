/*
 * Moves the medal from where it starts to the right placeholder's position and scale, one second
 * after TweenToRight is called; the tween endpoints are captured in Start.
 */
using UnityEngine;
using System.Collections;

public class MedalObject : MonoBehaviour {

	public TweenPosition PositionTween;
	public TweenScale ScaleTween;
	public UISprite MedalSprite;
	
	// Use this for initialization
	void Start () {
		SetMedalTween();
	}
	
	void SetMedalTween () {
		PositionTween.from = gameObject.transform.localPosition;
		PositionTween.to = EndGameScreenManager.Current.RightPlaceHolder.transform.localPosition;
		ScaleTween.from =  gameObject.transform.localScale;
		ScaleTween.to = EndGameScreenManager.Current.RightPlaceHolder.transform.localScale;
	}
	
	public void TweenToRight() {
		Work.Do(TweenToRightInner(), true);
	}
	
	IEnumerator TweenToRightInner() {
		yield return Work.Delay(1);
		PositionTween.Play(true);
		ScaleTween.Play(true);
		yield return null;
	}
}
