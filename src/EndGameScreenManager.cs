/*
 * Runs the end-of-song screen as a singleton reached through Current. PlayAnimation starts a
 * coroutine that shows the panel, opens it with tweens, then waits on the upload Work for the game
 * result. On a completed upload it credits coins, crystals and XP to the local user, enables the
 * share, toplist and replay buttons, and starts the online score, coin, level and rank animations.
 * Otherwise only the offline score and rank animations run. EndGameFinished and
 * EndGameColliderLock are the shared flags the end-game buttons read before honouring a click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MeldeNor.Advertisement;
using MeldeNor.Logic;
using MeldeNor.Networking;
using UnityEngine;

class EndGameScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the button scripts dereference it without a null
    /// check.
    /// </summary>
    public static EndGameScreenManager Current;
    public bool EndGameShown;
    /// <summary>
    /// Set at once on the offline path, and at the end of ShowRewardsE on the online path.
    /// </summary>
    public bool EndGameFinished;
    /// <summary>
    /// Raised for a locked screen outside the tutorial quest, or when the upload returns level-up
    /// rewards; nothing in this class clears it.
    /// </summary>
    public bool EndGameColliderLock;
    public float AnimationDuration = 4f;

    public GameObject TopSplitter, BottomSplitter;
    public UIWidget TopWidget, BottomWidget;
    public FacebookButton FBButton;
    public EndGameToplistButton ToplistButton;
    public EndGameEveryPlayShareScript EPShareButton;
    public EndGameEveryPlayWatchReplayScript EPReplayButton;
    public UISprite Background;
    public TweenAlpha MainTweenAlpha;
    public TweenHeight MiddleOpener;
    public TweenPosition TopTween, BottomTween;
    public EndGameLevel Level;
    public EndGameCoin Coin;
    public EndGameRank Rank;
    public EndGameScoreManager EndScoreManager;
    public Queue CoinObjects;
    public Queue GemObjects;
    public UISprite MiddleSplitter;
    public AnimationCurve AnimationCurve;
    public UILabel ArtistAndTitleLabel;
    public int Xp;
    public int Coins;
    public int GainedXp;
    public bool BoosterWasActive;
    public bool EndGameSkip;
    public Color[] MedalBackgroundColors;
    public TweenAlpha BlackOverlay;
    public Reward[] rewardsForLevelUp;

    /// <summary>
    /// If this is null or did not run to completion, the offline path is taken and the level and
    /// coin fast-forward is skipped.
    /// </summary>
    public Work<EndGameUploadResult> UserResult;
    Work endGameAnimation;

    public event EventHandler<EventArgs> EndGameInited;

    /// <summary>
    /// XP and coin totals are captured before any result is credited, so ShowAfterEndGame compares
    /// against the level before this game.
    /// </summary>
    void Awake()
    {
        Current = this;
        gameObject.SetActive(false);
        Xp = MusiLocalUser.LocalUser.XP;
        Coins = MusiLocalUser.LocalUser.CoinCount;
    }

    void OnDestroy()
    {
        if (endGameAnimation != null)
        {
            endGameAnimation.Cancel();
            endGameAnimation = null;
        }

        // Unhooks ShowRewards in case the donation popup is still pending when this screen is
        // destroyed.
        if (PopupScreenManager.Current != null)
            EventDelegate.Remove(PopupScreenManager.Current.OnFinished, ShowRewards);

        Current = null;
    }

    void Start()
    {
        // Example: artist "A" and title "T" give "A - T"; with only one of them set, that one is
        // shown; with neither, the title.
        if (!string.IsNullOrEmpty(MusicData.Current.Artist) && !string.IsNullOrEmpty(MusicData.Current.Title))
            ArtistAndTitleLabel.text = MusicData.Current.Artist + " - " + MusicData.Current.Title;
        else
            ArtistAndTitleLabel.text = string.IsNullOrEmpty(MusicData.Current.Artist) ? MusicData.Current.Title : MusicData.Current.Artist;

        // Only the Prepare methods, on the successful upload path, enable these colliders again.
        FBButton.GetComponent<BoxCollider>().enabled = false;
        ToplistButton.GetComponent<BoxCollider>().enabled = false;
        EPShareButton.GetComponent<BoxCollider>().enabled = false;
        EPReplayButton.GetComponent<BoxCollider>().enabled = false;
    }

    public void PlayAnimation(Work<EndGameUploadResult> work, bool lockScreen)
    {
        // Keeping the Work lets OnDestroy cancel the sequence if the object is destroyed
        // mid-animation.
        endGameAnimation = Work.Do(this.PlayAnimationE(work, lockScreen));
    }

    IEnumerator PlayAnimationE(Work<EndGameUploadResult> work, bool lockScreen)
    {
        if (EndGameInited != null)
            EndGameInited(this, EventArgs.Empty);

        BoosterWasActive = MusiLocalUser.LocalUser.BoosterCount > 0;
        PauseButton.Current.GetComponent<Collider>().enabled = false;
        // The game is resumed, and the pause button's collider is off, so it cannot be clicked
        // while this screen is shown.
        if (PauseButton.Current.IsPaused)
            ResumeButton.Current.OnClick();
        if (lockScreen && !Settings.Tutorial.TutorialQuest)
            EndGameColliderLock = true;
        gameObject.SetActive(true);
        MainTweenAlpha.Play(true);
        BlackOverlay.Play(true);
        EndGameShown = true;

        // Each panel starts one widget height outside the centre and is tweened to zero, so it
        // slides in from above or below.
        TopWidget.transform.localPosition = new Vector3(0, TopWidget.height, 0);
        BottomWidget.transform.localPosition = new Vector3(0, -BottomWidget.height, 0);
        yield return null;

        TopTween.from = TopWidget.transform.localPosition;
        TopTween.to = Vector3.zero;
        BottomTween.from = BottomWidget.transform.localPosition;
        BottomTween.to = Vector3.zero;
        MiddleOpener.Play(true);
        while (MiddleOpener.enabled)
            yield return null;
        TopTween.Play(true);
        BottomTween.Play(true);

        // Only TopTween is polled, so a longer bottom tween could still be running when the result
        // is awaited.
        while (TopTween.enabled)
            yield return null;

        UserResult = work;
        if (UserResult != null)
        {
            yield return UserResult;
            if (UserResult.Status == WorkStatus.RanToCompletion)
            {
                // Rating.First is used as a one-based index: First of 1 reads
                // MedalSpriteNamesKey[0], and entry 0 of that localization is the rank name.
                var RankName = Localization.dictionary[ProgressionData.MedalSpriteNamesKey[IngameInfo.Current.Rating.First-1]][0];
				string diffName = null;
				// Any difficulty outside these three leaves diffName null.
				switch(PlayedGameData.Last.Difficulty){
				case Difficulty.Easy:
					diffName = Localization.Get("easy");
					break;
				case Difficulty.Normal:
					diffName = Localization.Get("medium");
					break;
				case Difficulty.Hard:
					diffName = Localization.Get("hard");
					break;
				}
                EveryplayController.Instance.SetMetadata(UserResult.Result.Score, UserResult.Result.GameID, RankName, MusicData.Current.Title, diffName, MusicData.Current.Artist);
				EveryplayController.Instance.LastGameId = UserResult.Result.GameID;
                Work.Do(PrepareFacebookShare(UserResult));
                PrepareToplistButton(UserResult.Result.TrackID);
                PrepareEveryplayButtons();

                rewardsForLevelUp = UserResult.Result.Rewards;
                if (rewardsForLevelUp.Length != 0 && !Settings.Tutorial.TutorialQuest)
                    EndGameColliderLock = true;

                int gainedCoins = 0;
                int gainedGems = 0;
                GainedXp = UserResult.Result.Xp;
                // Only Coin and Crystal rewards are summed here; the full array is still kept in
                // rewardsForLevelUp.
                foreach (var reward in UserResult.Result.Rewards)
                {
                    switch ((RewardType)reward.Type)
                    {
                        case RewardType.Coin:
                            gainedCoins += reward.Amount;
                            break;
                        case RewardType.Crystal:
                            gainedGems += reward.Amount;
                            break;
                    }
                }
                // Example: rewards of 50 coins and 3 crystals with a base Coin of 20 add 70 coins
                // and 3 crystals. Xp and Coins keep their Awake values.
                MusiLocalUser.LocalUser.CoinCount += gainedCoins + UserResult.Result.Coin;
                MusiLocalUser.LocalUser.XP += GainedXp;
                MusiLocalUser.LocalUser.CrystalCount += gainedGems;

                // Each queue holds one entry with the reward total only; the base coin amount goes
                // to Coin.StartAnimation.
                CoinObjects = new Queue();
                GemObjects = new Queue();
                CoinObjects.Enqueue(new GainObject(string.Empty, gainedCoins, string.Empty));
                GemObjects.Enqueue(new GainObject(string.Empty, gainedGems, string.Empty));

                StartOnlineEndGameAnimation();
            }
            else
                StartOfflineEndGameAnimation();
        }
        else
            StartOfflineEndGameAnimation();
    }


    void StartOfflineEndGameAnimation()
    {
        EndScoreManager.InitOfflineScreen(IngameInfo.Current.Point, IngameInfo.Current.MaxPoint);
        Rank.StartAnimation();
        // Offline, no rewards or popups follow, so the screen is finished at once.
        EndGameFinished = true;
    }

    void StartOnlineEndGameAnimation()
    {
        MiddleSplitter.alpha = 1f;
        Coin.StartAnimation(UserResult.Result.Coin);
        EndScoreManager.InitOnlineScreen(UserResult.Result.Score, UserResult.Result.Position, UserResult.Result.OldScore, UserResult.Result.OldPosition);
        Level.StartAnimation();
        Rank.StartAnimation();
    }

    public void FinishAnimations()
    {
        // EndGameSkip lets the fast-forward run only once; level and coin are skipped unless the
        // upload completed.
        if (!EndGameSkip)
        {
            EndGameSkip = true;
            Rank.FinishAnimations();
            EndScoreManager.FinishAnimations();

            if (UserResult != null && UserResult.Status == WorkStatus.RanToCompletion)
            {
                Level.FinishAnimations();
                Coin.FinishAnimations();
            }
        }
    }

    /// <summary>
    /// After half a second, the booster pulse and the level-up check are started as separate Work.
    /// </summary>
    public IEnumerator OnFinishedAnimations()
    {

        EveryplayController.Instance.StopRecording();
        yield return Work.Delay(0.5f);
        Work.Do(Coin.PulseBooster());
        Work.Do(ShowAfterEndGame());

        yield return null;
    }

    IEnumerator ShowAfterEndGame()
    {
        yield return Work.Delay(1f);

        int oldLevel = ProgressionData.GetLevelForXP(Xp);
        int newLevel = ProgressionData.GetLevelForXP(Xp + GainedXp);
		// Example: going from level 3 to 4 shows the donation popup because 4 is even; 4 to 5 does
		// not, and neither does 3 to 5, since only the new level is tested.
		bool shouldGetAdFreePopup = newLevel%2 == 0;
        if (oldLevel < newLevel && shouldGetAdFreePopup)
        {
            EndScoreManager.FinishAnimations();
            // The third argument registers ShowRewards as one-shot, to run once the popup
            // finishes.
            EventDelegate.Add(PopupScreenManager.Current.OnFinished, ShowRewards, true);
            PopupScreenManager.Current.CreateDonatingPopup();
        }
        else
            ShowRewards();
    }

    void ShowRewards()
    {
        Work.Do(ShowRewardsE());
    }

    IEnumerator ShowRewardsE()
    {
        yield return Work.Delay(1f);

        // Null covers an upload that never completed; an empty array means there are no level-up
        // rewards to show.
        if (rewardsForLevelUp != null && rewardsForLevelUp.Length != 0)
        {
            EndScoreManager.FinishAnimations();
            RewardScreenBinding.Current.ShowRewardsFor(rewardsForLevelUp);
        }

        EndGameFinished = true;
    }

    IEnumerator PrepareFacebookShare(Work<EndGameUploadResult> work)
    {
        yield return work;
        // The Facebook button is set up only if the upload completed and the game scene is still
        // loaded.
        if (work.Status == WorkStatus.RanToCompletion && movingscript.CurrentLevel == Scene.Game)
        {
            FBButton.GetComponent<TweenAlpha>().Play(true);
            FBButton.GetComponent<BoxCollider>().enabled = true;
            // Score comes from the displayed in-game score, while Position comes from the server
            // result.
            FBButton.HighscoreData = new Highscore2() { Player = MusiLocalUser.LocalUser, Track = new KnownTrack(MusicData.Current.Artist, MusicData.Current.Title, MusicData.Current.Track.DatabaseId), Score = ScoreManager.Current.DisplayedScore, Position = work.Result.Position };
        }
    }

    void PrepareToplistButton(string trackId)
    {
        // The server's track ID is written into the shared track data before the toplist button
        // becomes clickable.
        MusicData.Current.Track.DatabaseId = trackId;
        ToplistButton.GetComponent<TweenAlpha>().Play(true);
        ToplistButton.GetComponent<BoxCollider>().enabled = true;
    }

    void PrepareEveryplayButtons()
    {
        // The share and replay buttons stay hidden and unclickable unless the controller is
        // enabled and the device supports recording.
        if (EveryplayController.Instance.enabled && Everyplay.IsRecordingSupported())
        {
            EPShareButton.GetComponent<TweenAlpha>().Play(true);
            EPReplayButton.GetComponent<TweenAlpha>().Play(true);
            EPShareButton.GetComponent<BoxCollider>().enabled = true;
            EPReplayButton.GetComponent<BoxCollider>().enabled = true;
        }
    }
}


/// <summary>
/// Holds one gained amount with text and reason fields; here both strings are empty.
/// </summary>
class GainObject
{
    public string text;
    public int value;
    public string reason;
    public GainObject(string text, int value, string reason)
    {
        this.text = text;
        this.value = value;
        this.reason = reason;
    }
}
