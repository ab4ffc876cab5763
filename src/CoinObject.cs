/*
 * Runs the coin tally on the end-game screen: the object starts below the bottom splitter, tweens
 * to the middle placeholder, counts up through each queued coin gain, then tweens to the left
 * placeholder. The count-up and queue draining run as Work coroutines, and both are cancelled when
 * the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class CoinObject : MonoBehaviour {

	public TweenPosition PositionTween;
	public TweenScale ScaleTween;
	public UILabel CoinLabel;
	public UIWidget ThisWidget;
	
	int _currentValue;
	int _displayCoin;
	
	Work DoSomeWork;
	Work w;

	// Use this for initialization
	void Start () {
		// Places the object two widget heights below the bottom splitter; a splitter at y -300 and
		// a height of 50 give y -400.
		gameObject.transform.localPosition = new Vector3(0, EndGameScreenManager.Current.BottomSplitter.transform.localPosition.y - (ThisWidget.height) * 2, 0);
		SetTweenToMiddle();
	}
	
	/// <summary>
	/// Play(false) runs a tween from its to value back to its from value, so setting to to the
	/// current position and from to the left placeholder moves the object to the left.
	/// </summary>
	void SetTweenToLeft() {
		PositionTween.to = gameObject.transform.localPosition;
		PositionTween.from = EndGameScreenManager.Current.LeftPlaceholder.transform.localPosition;
		ScaleTween.to = gameObject.transform.localScale;
		ScaleTween.from = EndGameScreenManager.Current.LeftPlaceholder.transform.localScale;
		
		TweenToLeft();
	}
	
	void SetTweenToMiddle() {
		PositionTween.to = EndGameScreenManager.Current.MiddlePlaceholder.transform.localPosition;
		PositionTween.from = gameObject.transform.localPosition;
		ScaleTween.to = EndGameScreenManager.Current.MiddlePlaceholder.transform.localScale;
	}
	
	public void TweenToMiddle() {
		_currentValue = EndGameScreenManager.Current.Coins;
		_displayCoin = 0;
		CoinLabel.text = _currentValue.ToString();
		
		PositionTween.Play(true);
		ScaleTween.Play(true);
		
		// Registered as one-shot, so the tally starts once, when the forward tween finishes.
		EventDelegate.Add(PositionTween.onFinished, DoWork, true);
	}
	
	void DoWork () {
		DoSomeWork = Work.Do(CoinPlay(), true);
	}
	
	void TweenToLeft() {
		PositionTween.Play(false);
		ScaleTween.Play(false);
	}
	
	IEnumerator CoinPlay () {
		while(EndGameScreenManager.Current != null && EndGameScreenManager.Current.CoinObjects.Count != 0) {
			GainObject g = (GainObject)EndGameScreenManager.Current.CoinObjects.Dequeue();
			
			w = Work.Do(CoinTextChange(g.value), true);
			yield return w;
			
			// Advanced only after the animation, because CoinTextChange lerps from this value.
			_currentValue += g.value;
		}
		
		if(EndGameScreenManager.Current == null) {
			yield break;
		}
		
		PlayAudio.Current.Play(Sound.GotCoin);
		
		CoinLabel.text = _currentValue.ToString();
		SetTweenToLeft();
	}
	
	IEnumerator CoinTextChange (int coinGain) {
		yield return Work.Delay(0.5f);
		float speed = 1f;
		float tParam = 0f;
		
		// The label climbs over about one second; from 100 with a gain of 25, t 0.5 shows
		// ceil(112.5) = 113, and the last pass, with t past 1, is clamped by Lerp to 125.
		while(tParam <= 1f) {
			tParam += Time.deltaTime * speed;
			_displayCoin = Mathf.CeilToInt(Mathf.Lerp(_currentValue, _currentValue + coinGain, tParam));
			CoinLabel.text = _displayCoin.ToString();
			yield return null;
		}
		yield return Work.Delay(0.5f);
	}
	
	void OnDestroy() {
		if(DoSomeWork != null) {
			DoSomeWork.Cancel();
		}
		
		if(w != null) {
			w.Cancel();
		}
	}
}
