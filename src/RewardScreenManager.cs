/*
 * A reward screen that adds up coin and crystal rewards and hands the totals to the box animation.
 * OpenFor picks the title from the tutorial setting, counts the rewards, plays the sound and fades
 * in. Close fades out; then, in the game scene, it lets the reward camera switch off. It also
 * raises OnRewardScreenClosed, asks for the unlock screen and destroys itself.
 */
using System;
using MeldeNor.Advertisement;
using UnityEngine;

class RewardScreenManager : MonoBehaviour
{
    [SerializeField]
    private UILabel Title;

    [SerializeField]
    private TweenAlpha ShowTween;

    [SerializeField]
    private RewardBoxTapScript _rewardAnimController;

    public static RewardScreenManager Current;

    public event Action OnRewardScreenClosed;

    private Reward[] _rewards;

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    

    public void OpenFor(Reward[] rewards)
    {
        _rewards = rewards;

        if (Settings.Tutorial.TutorialQuest)
        {
            Title.text = Localization.Get("RewardUnlocked");
        }
        else
        {
            Title.text = Localization.Get("FinishedTutorial");
        }
        // A null rewards array is swallowed here, so the title is set but no sound or fade-in
        // plays.
        try
        {
            this.GetLinesFromQuestRewards(rewards);
            PlayAudio.Current.Play(Sound.RewardScreenShown);
            ShowTween.Play(true);
        }
        catch (ArgumentNullException)
        {
        }
    }

    private void GetLinesFromQuestRewards(Reward[] rewards)
    {
        if (rewards == null)
        {
            throw new ArgumentNullException("Rewards array is null.");
        }

        var coinCount = 0;
        var gemCount = 0;

        // Amounts of the same type are added together; e.g. coin rewards of 5 and 10 plus a
        // crystal reward of 2 give 15 coins and 2 gems, and the coin sound plays once for each
        // coin reward.
        for (int i = 0, count = rewards.Length; i < count; i++)
        {
            Reward reward = rewards[i];
            switch (reward.Type)
            {
                case RewardType.Coin:
                    coinCount += reward.Amount;
                    PlayAudio.Current.Play(Sound.GotCoin);
                    break;
                case RewardType.Crystal:
                    gemCount += reward.Amount;
                    break;
                case RewardType.None:
                    this.name = "None";
                    break;
            }
        }

        _rewardAnimController.SetValues(coinCount: coinCount, gemCount: gemCount);
    }

    public void Close()
    {
        // One-shot, so the teardown runs once after the fade-out.
        EventDelegate.Add(ShowTween.onFinished, HandleOnRewardScreenClosed, true);
        ShowTween.Play(false);
    }

    private void HandleOnRewardScreenClosed()
    {
        if (movingscript.CurrentLevel == Scene.Game)
        {
            InGameRewardScreenFix.Current.DisableCameraIfRewardScreenPresent();
        }
        if (OnRewardScreenClosed != null)
        {
            OnRewardScreenClosed();
        }

        PopupScreenManager.Current.CreateUnlockScreen();
        Destroy(this.gameObject);
    }
    
}
