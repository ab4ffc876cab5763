/*
 * Runs the top HUD bar. Once a second it re-forces two anchors and sets the bar animation's time
 * to the song's play percentage. Every frame it copies the HUD color onto the label and bar, and
 * score changes replay a scale tween.
 */
using UnityEngine;

class HUDTopBarScript : MonoBehaviour 
{
	[SerializeField]
	private Animation _barAnimation;
	
	[SerializeField]
	private UISprite _coloredBar;
	
	[SerializeField]
	private UILabel _topLabel;

	[SerializeField]
	private UIAnchor _clipperAnchor;
	
	[SerializeField]
	private UIAnchor _whiteAnchor;

	private AnimationState _barAnimationState;

	public TweenScale ScaleTween;

	private void Start()
	{
		_barAnimationState = _barAnimation["TopBarAnimation"];
		_barAnimationState.speed = 0;
		_barAnimationState.wrapMode = WrapMode.PingPong;

		ScoreManager.Current.ScoreChanged += PlayOnScoreChanged;
	}

	private void PlayOnScoreChanged(object o, System.EventArgs e)
	{
		ScaleTween.Play(true);
	}

	float time = 0f;

	private void Update()
	{
		time += Time.deltaTime;

		if (time >= 1f)
		{
			// Resetting to 0 drops the overshoot, so these updates come at least one second apart.
			time = 0;
			_clipperAnchor.ForceUpdate();
			_whiteAnchor.ForceUpdate();
			_barAnimationState.time = AudioSourcePlus.Current.PlayPercentage;
		}
		
		_topLabel.gradientBottom = HUDManagerScript.Current.newColor;
		_coloredBar.color = HUDManagerScript.Current.newColor;
	}
}
