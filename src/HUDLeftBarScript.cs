/*
 * Runs the left HUD bar, a fill level from 0 to 1 plus a combo multiplier that doubles with each
 * combo count from 1 to 4. PointCollected and GreyCollected move a target level and turn overflow
 * or underflow into a combo change. They then start an enumerator that Update steps each frame to
 * lerp the shown level toward the target; starting one direction abandons the other. While
 * _isAnimating is set, nothing writes the bar's fill or color.
 */
using System;
using UnityEngine;

using System.Collections;

class HUDLeftBarScript : MonoBehaviour
{
	[SerializeField]
	private UILabel _comboLabel;

	[SerializeField]
	private TweenScale _comboLabelTween;

	[SerializeField]
	private UISprite _coloredBar;

	[SerializeField]
	private UISprite _whiteBar;

	[SerializeField]
	private UISprite _comboBackground;
	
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

	private float _incrementAnimationSpeed = 1;
	private float _decrementAnimationSpeed = 1.5f;

	private bool _isAnimating;
	private bool _isAnimatingLabel;

	/// <summary>
	/// Level a grey pickup removes; Start sets it per difficulty and leaves it at 0 for any other
	/// difficulty.
	/// </summary>
	private float _decrementValue = 0;

	private int _comboLevel = 1;
	private int _comboCount = 1;

	private float _currentLevel;
	private float _targetLevel;

	private Work _barAnimationWork;	
    private Work _comboAnimationWork;

	private AnimationState _coloredAnimationState;

	private Vector3 tweenTo = new Vector3(4f, 4f, 4f);

    public event EventHandler<ComboChangedEventArgs> OnRankChanged;

	public int ComboLevel { get { return _comboLevel; } }
	public int ComboCount { get { return _comboCount; } }

	private void Start()
	{
		switch (DifficultyLevel.CurrentDifficulty)
		{
			case Difficulty.Easy:
				_decrementValue = 0.25f; 
				break;
			case Difficulty.Normal:
				_decrementValue = 0.5f;
				break;
			case Difficulty.Hard:
				_decrementValue = 1.0f;
				break;
			default:
				break;
		}

		_coloredAnimationState = _coloredAnimation["NewHUDLineAnimation"];
		// Speed 0 stops the animation from playing on its own; its time is set by hand to the fill
		// level, so its frame tracks the bar.
		_coloredAnimationState.speed = 0;
		_coloredAnimationState.wrapMode = WrapMode.PingPong;

		incrementing = false;
		decrementing = false;

		_isAnimatingLabel = false;
	}

	private void Update()
	{
		if (!_isAnimating)
		{
			_coloredBar.color = HUDManagerScript.Current.newColor;
			_indicatorLine.color = HUDManagerScript.Current.newColor;
		}

		_comboBackground.color = HUDManagerScript.Current.newColor;
		_comboLabel.gradientBottom = HUDManagerScript.Current.newColor;

		if (incrementing)
			incrementing = increment.MoveNext();
		if (decrementing)
			decrementing = decrement.MoveNext();
	}

	public void SetLabel(UILabel label)
	{
		_comboLabel = label;
	}

	private void PlayComboIncreaseAnimation()
	{
		_isAnimating = true;
		_barColorTween.from = _coloredBar.color;

		_barColorTween.Play(true);
		_lineTweenAlpha.Play(true);

		// One-shot chain: when the color tween ends the alpha tween plays; when that ends the fill
		// snaps to _currentLevel, which the lerps kept updating meanwhile, and all three tweens
		// play back.
		EventDelegate.Add(_barColorTween.onFinished,
		() => 
		{
			_barAlphaTween.Play(true);

			EventDelegate.Add(_barAlphaTween.onFinished, 
			() => 
			{
				_coloredBar.fillAmount = _currentLevel;
				_coloredAnimationState.time = _currentLevel;

				_barAlphaTween.Play(false);
				_lineTweenAlpha.Play(false);
				_barColorTween.Play(false);

				_isAnimating = false;
			}, true);
		}, true);
	}

	public void PointCollected()
	{
		// Each point adds 1/(count*8): 1/8 at count 1, 1/16 at 2, 1/24 at 3, nothing at 4.
		if (_comboCount < 4)
			_targetLevel += 1f / (_comboCount * 8);

		// Only a level strictly over 1 raises the combo: at count 1, eight points reach exactly
		// 1.0, and the ninth gives 1.125, which becomes 0.125 at count 2.
		if (_targetLevel > 1f && _comboCount <= 3)
		{
			_targetLevel -= 1f;
			
			ComboRaise();
			
			if (_comboCount == 4)
				_targetLevel = 1f;
		}
		
		if (_targetLevel >= _currentLevel)
			IncrementBarLevel(_targetLevel);
		else
			DecrementBarLevel(_targetLevel);

	}

	public void GreyCollected()
	{
		if (_targetLevel <= 0f && _comboCount == 1)
		{
			_targetLevel = 0f;
			return;
		}

		_targetLevel -= _decrementValue;

		// Count 4 holds a full bar, so a grey drops it to 3 at once; on Hard, 1 - 1.0 leaves 0,
		// which is replaced by 0.0001.
		if (_comboCount == 4)
		{
			ComboDecrement();

			if (DifficultyLevel.CurrentDifficulty == Difficulty.Hard) _targetLevel = 0.0001f;
		}
        
        // Underflow borrows one full bar from the combo: at count 2 on Normal, 0.25 - 0.5 = -0.25
        // becomes 0.75 at count 1. Only one bar is borrowed; anything still negative is clamped to
        // 0.
        if (_targetLevel < 0f && _comboCount > 1)
        {
            _targetLevel += 1f;
            ComboDecrement();
        }

		if (_targetLevel < 0f)
			_targetLevel = 0f;

		if (_targetLevel <= _currentLevel)
			DecrementBarLevel(_targetLevel);
		else
			IncrementBarLevel(_targetLevel);
	}

	private void ComboRaise()
	{
		PlayAudio.Current.Play(Sound.MultiplierIncresedSound);
		
		_comboCount++;
		_comboLevel *= 2;

		ChangeComboTo(_comboLevel);

		if (_comboCount != 4)
			PlayComboIncreaseAnimation();
        
        if(OnRankChanged != null)
            OnRankChanged(this, new ComboChangedEventArgs(_comboCount));
	}

	private void ComboDecrement()
	{
		PlayAudio.Current.Play(Sound.MultiplierDecresedSound);
		
		_comboCount--;
		_comboLevel /= 2;

		ChangeComboTo(_comboLevel);

		if(OnRankChanged != null)
            OnRankChanged(this, new ComboChangedEventArgs(_comboCount));
	}

	private void IncrementBarLevel(float value)
	{
		decrementing = false;
		increment = IncrementBarLevelInner(value);
		// The first MoveNext runs one lerp step right away, and Update continues it on later
		// frames.
		incrementing = increment.MoveNext();
	}

	IEnumerator increment;
	bool incrementing;
    
    float animationSpeed;
    float tParam;
    float from;
    float animationState;
    
    IEnumerator IncrementBarLevelInner(float to)
	{
        animationSpeed = _incrementAnimationSpeed * _comboCount;

        tParam = 0;
        from = _currentLevel;

        // The last step can push tParam past 1; Mathf.Lerp clamps it, so the level ends exactly on
        // the target.
        while (tParam <= 1f)
		{
			tParam += animationSpeed * Time.deltaTime;            
            animationState = Mathf.Lerp(from, to, tParam);

            if (!_isAnimating)
            {
                _coloredAnimationState.time = animationState;
                _coloredBar.fillAmount = animationState;
            }

			_currentLevel = animationState;

			yield return null;
		}
	}

	private void DecrementBarLevel(float value)
	{
		incrementing = false;
		decrement = DecrementBarLevelInner(value);
		decrementing = decrement.MoveNext();
	}

	IEnumerator decrement;
	bool decrementing;

	IEnumerator DecrementBarLevelInner(float to)
	{
		var tParam = 0f;
		var from = _currentLevel;

		while (tParam <= 1f)
		{
			tParam += _decrementAnimationSpeed * Time.deltaTime;
			var animationState = Mathf.Lerp(from, to, tParam);

			if (!_isAnimating)
			{
				_coloredAnimationState.time = animationState;
				_coloredBar.fillAmount = animationState;
			}

			_currentLevel = animationState;

			yield return null;
		}
	}

	public void ChangeComboTo(int comboLevel)
	{
		_comboLabelTween.to = tweenTo;
		_comboLabelTween.from = Vector3.one;

		// The label grows from 1 to tweenTo; when the grow ends, the text changes to the new
		// multiplier and the label shrinks back, and _isAnimatingLabel clears once that ends.
		EventDelegate.Add(_comboLabelTween.onFinished, 
		() =>
		{
			_comboLabel.text = comboLevel + "x";

			EventDelegate.Add(_comboLabelTween.onFinished, 
			() =>
			{
				_isAnimatingLabel = false;
			}, true);

			_comboLabelTween.PlayReverse();
		}, true);

		// A pulse already running is not restarted; the callback above stays queued and fires when
		// the running tween finishes.
		if (!_isAnimatingLabel)
		{
			_comboLabelTween.PlayForward();
			_isAnimatingLabel = true;
		}
	}
}

public sealed class ComboChangedEventArgs : EventArgs
{
    /// <summary>
    /// Carries the new combo count (1 to 4), not the multiplier.
    /// </summary>
    public int ChangedToRank;

    public ComboChangedEventArgs(int rank)
    {
        ChangedToRank = rank;
    }
}
