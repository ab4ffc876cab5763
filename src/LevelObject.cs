/*
 * Animates the player's level on the end-game screen: it tweens to the middle, then for each
 * queued experience gain fills a bar sprite, rolling over through every level crossed, and finally
 * asks for an interstitial ad and raises Finished. Level thresholds come from ProgressionData, and
 * the fill is the fraction of the current level's range reached. Level-up rewards are shown after
 * the fill that follows a rollover.
 */
using UnityEngine;
using System.Collections;
using MeldeNor.Advertisement;

public class LevelObject : MonoBehaviour {

	public TweenPosition PositionTween;
	public TweenScale ScaleTween;
	public UILabel LevelLabel;
	public UISprite LevelOuterSprite;
	public UIWidget ThisWidget;
	public ParticleSystem LevelUpAnimation;
	[HideInInspector] public int level;
	public event System.EventHandler Finished;
    protected virtual void OnFinished(System.EventArgs e)
    {
        AdManager.Current.ShowAd(AdType.Interstitial, 70, null);
        if (Finished != null)
            Finished(this, e);
    }

	int _xp;
	bool _leveledUp;
	Work OuterWork;
	Work InnerWork;
	
	// Use this for initialization
	void Start () {
		gameObject.transform.localPosition = new Vector3(0, EndGameScreenManager.Current.BottomSplitter.transform.localPosition.y - (ThisWidget.height) * 2, 0);
		SetTweenToMiddle();
	}
	
	void OnDestroy() {
		if(OuterWork != null) {
			OuterWork.Cancel();
		}
		
		if(InnerWork != null) {
			InnerWork.Cancel();
		}
	}
	
	void SetTweenToMiddle () {
		PositionTween.to = EndGameScreenManager.Current.MiddlePlaceholder.transform.localPosition;
		PositionTween.from = gameObject.transform.localPosition;
		ScaleTween.to = EndGameScreenManager.Current.MiddlePlaceholder.transform.localScale;
	}
	
	public void TweenToMiddle() {
		_xp = EndGameScreenManager.Current.Xp;
		level = ProgressionData.GetLevelForXP(_xp);
		
		// The fill is where xp lies between the current and next level thresholds; thresholds 100
		// and 200 with 150 xp give 0.5.
		LevelOuterSprite.fillAmount = Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level], _xp);
		LevelLabel.text = level.ToString();
		
		PositionTween.Play(true);
		ScaleTween.Play(true);
		
		// At level 100 no count-up is scheduled, so LevelPlay does not run and Finished is not
		// raised.
		if(level == 100) {
			return;
		}
		EventDelegate.Add(PositionTween.onFinished, DoWork, true);
	}
	
	void DoWork () {
		OuterWork = Work.Do(LevelPlay(), true);
	}
	
	IEnumerator LevelPlay() {
		int index = 0;
		PlayAudio.Current.Play(Sound.XPGained);
		
		while(EndGameScreenManager.Current.ExperienceObjects.Count != 0) {
			GainObject gainObj = (GainObject)EndGameScreenManager.Current.ExperienceObjects.Dequeue();
			
			// Any crossed levels are spun through first, so the fill that follows is measured
			// against the new level's thresholds.
			int levelToUp = ProgressionData.GetLevelForXP(_xp + gainObj.value);
			
			if(level != levelToUp) {
				yield return Work.Do(spinToLevel(levelToUp), true);
			}
			
			_xp += gainObj.value;
			InnerWork = Work.Do(LevelSpinner(Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level],  _xp)), true);
			yield return InnerWork;
			
			index++;
		}
		
        OnFinished(System.EventArgs.Empty);
		yield return null;
	}

	IEnumerator spinToLevel(int toUp) {
		float from = LevelOuterSprite.fillAmount;
		float speed = 1.5f;
		float tParam = 0f;

		// Each pass fills the bar from its current amount to 1, then raises the level and empties
		// the bar; going from level 3 to 5 takes two full passes, the first starting from the
		// existing fill.
		while (level != toUp) {

			while (tParam < 1) {
				tParam += speed * Time.deltaTime;
				LevelOuterSprite.fillAmount = Mathf.Lerp(from, 1, tParam);
				yield return null;
			}

			level++;
			LevelLabel.text = level.ToString();
			tParam = 0f;
			from = 0;
			LevelOuterSprite.fillAmount = 0;
		}

		_leveledUp = true;
		yield return Work.Do (LevelUp (), true);
	}

	IEnumerator LevelSpinner (float levelPercGain)
    {
		float speed = 1f;
		float tParam = 0f;

		while(tParam < 1)
        {
			tParam += speed * Time.deltaTime;
			// Lerping from the current fill each frame moves the bar a growing share of the
			// remaining gap, so it eases in and lands on the target once t reaches 1.
			LevelOuterSprite.fillAmount = Mathf.Lerp(LevelOuterSprite.fillAmount, levelPercGain, tParam);
			yield return null;
		}

		// A bar that ends full is shown empty.
		if (Utils.Approximately (LevelOuterSprite.fillAmount, 1f)) {
			LevelOuterSprite.fillAmount = 0f;
		}
		yield return Work.Delay(1);
		
		//Show Rewards for uppping the level
		if(_leveledUp && EndGameScreenManager.Current.rewardsForLevelUp != null && EndGameScreenManager.Current.rewardsForLevelUp.Length > 0) {
			_leveledUp = false;
			RewardScreenBinding.Current.ShowRewardsFor(EndGameScreenManager.Current.rewardsForLevelUp);
		}
		
		// Set after every gain, not only the last one.
		EndGameScreenManager.Current.EndGameFinished = true;
	}
	
	IEnumerator LevelUp() {
		PlayAudio.Current.Play(Sound.LevelUp);

		LevelUpAnimation.Stop();
		LevelUpAnimation.Play();
		yield return null;
	}
}
