/*
 * Runs the right HUD bar, which fills with progress inside the current rank. SetRanksState reads a
 * 1-based rank and a progress value from IngameInfo.Current.Rating. On a rank change it empties
 * the bar, flashes it with chained tweens and updates the medal and its background color. It then
 * starts an enumerator that Update steps to lerp the fill toward the progress; while _isAnimating
 * is set, fill and color are not written.
 */
using System;
using System.Collections;

using UnityEngine;

class HUDRightBarScript : MonoBehaviour
{	
	[SerializeField]
	private UISprite _coloredBar;

	[SerializeField]
	private UISprite _whiteBar;

	[SerializeField]
	private UISprite _rankBackground;
	
	[SerializeField]
	private UISprite _indicatorLine;

	[SerializeField]
	private Animation _coloredAnimation;

	[SerializeField]
	private TweenAlpha _barAlphaTween;

	[SerializeField]
	private TweenAlpha _lineTweenAlpha;

	[SerializeField]
	private TweenColor _barColorTween;

	private bool _isAnimating;
	private float _currentState;

	private Tuple<int, float> _rankData;

	private AnimationState _coloredAnimationState;

	private Work _rankAnimationWork;
			
	public void Start()
	{		
		_coloredAnimationState = _coloredAnimation["RightBarAnimation"];
		_coloredAnimationState.speed = 0;
		_coloredAnimationState.wrapMode = WrapMode.PingPong;

		MedalChange.Current.SetRank(0);
        _rankBackground.color = EndGameScreenManager.Current.MedalBackgroundColors[0];

		rankChangeInProgress = false;
	}
	
	public void Update()
	{
		// On frames the scheduler turns down, both the color refresh and the fill lerp wait.
		if (!FrameScheduler.Instance.ShouldRun(true, 1)) return;
		
		if (!_isAnimating)
		{
			_coloredBar.color = HUDManagerScript.Current.newColor;
			_indicatorLine.color = HUDManagerScript.Current.newColor;			
		}

		if (rankChangeInProgress)
			rankChangeInProgress = rankChange.MoveNext();
	}

	private void PlayRankIncreaseAnimation()
	{	
		PlayAudio.Current.Play(Sound.RankChangedSound);

		_isAnimating = true;
		_barColorTween.from = _coloredBar.color;

		// Clearing both finish lists first keeps handlers from an interrupted flash from firing
		// into this one.
		EventDelegate.Set(_barColorTween.onFinished, null);
		EventDelegate.Set(_barAlphaTween.onFinished, null);

		_barColorTween.Play(true);
		_lineTweenAlpha.Play(true);
        
		EventDelegate.Add(_barColorTween.onFinished, HandleOnBarColorTweenOnFinished, true);
	}

	private void HandleOnBarColorTweenOnFinished()
	{
		_barAlphaTween.Play(true);
		EventDelegate.Add(_barAlphaTween.onFinished, HandleOnBarAlphaTweenOnFinished, true);
	}

	private void HandleOnBarAlphaTweenOnFinished()
	{
		// Snaps the fill to _currentState, which the lerp kept updating while the bar was not
		// written, then plays the tweens back and clears _isAnimating when the line fade-out ends.
		_coloredBar.fillAmount = _currentState;
		_coloredAnimationState.time = _currentState;
						  
		_barAlphaTween.Play(false);
		_lineTweenAlpha.Play(false);
		_barColorTween.Play(false);

		EventDelegate.Set(_lineTweenAlpha.onFinished, null);
		EventDelegate.Add(_lineTweenAlpha.onFinished, 
		() => 
		{
			_isAnimating = false;
		}, true);
	}

	public void SetRanksState()
	{
		_rankData = IngameInfo.Current.Rating;        

		// Rating ranks are 1-based and medal ranks 0-based: First 3 means medal index 2.
		var isRankChanged = _rankData.First - 1 != MedalChange.LastRank;

		if (_rankAnimationWork != null)
			_rankAnimationWork.Cancel();

		if (isRankChanged)
		{
			_currentState = 0f;

			PlayRankIncreaseAnimation();

			MedalChange.Current.SetRank(_rankData.First - 1);
			_rankBackground.color = EndGameScreenManager.Current.MedalBackgroundColors[_rankData.First - 1];
		}

		// Replaces any running lerp; forward is true here, so speed 0.75 takes about 1.3 seconds
		// to reach the target.
		rankChange = SetRankStateInner(_rankData.Second, true);
		rankChangeInProgress = rankChange.MoveNext();
	}

	bool rankChangeInProgress;
	IEnumerator rankChange;

	private IEnumerator SetRankStateInner(float to, bool forward)
	{
		var speed = 0f;
		var tParam = 0f;
		var from = _currentState;

		if (forward)
		{
			speed = 0.75f;
		}
		else
		{
			speed = 1.5f;
		}
		
		while (tParam <= 1f)
		{
			tParam += speed * Time.deltaTime;
			
			var animationState = Mathf.Lerp(from, to, tParam);

			if (!_isAnimating && _coloredBar != null)
			{
				_coloredAnimationState.time = animationState;
				_coloredBar.fillAmount = animationState;
			}

			_currentState = animationState;

			yield return null;
		}
	}
}
