/*
 * Picks the end-of-game score layout. Online, a score above the old best shows the new-high-score
 * group, with decorations tiered by position, looping firework particles and best-score music.
 * Otherwise the current and best results appear side by side with normal music. The offline screen
 * shows score and maximum and starts the manager's finish at once. FinishAnimations stops the
 * firework loop and hides every particle object.
 */
using UnityEngine;
using System.Collections;

public class EndGameScoreManager : MonoBehaviour {

    const string HighScoreMusicUrl = "Audio/EndGameMusic/endgame-music-bestscore-level-b";

    const string NormalScoreMusicUrl = "Audio/EndGameMusic/endgamemusic-currentscore";

    /// <summary>
    /// The firework loop runs while this is true, and only FinishAnimations clears it.
    /// </summary>
    bool ShouldShowFireWork = true;

    public GameObject PositionTenToHundred;

    public GameObject PositionFourToTen;

    public GameObject PositionThird;

    public GameObject PositionSecond;

    public GameObject PositionFirst;

    public GameObject ScoreTenToHundred;

    public GameObject ScoreFourToTen;

    public GameObject ScoreThird;

    public GameObject ScoreSecond;

    public GameObject ScoreFirst;

    public TweenAlpha CurrentScoreAndPosition;

    public TweenAlpha BestScoreAndPosition;

    public TweenAlpha NewHighScoreAndPosition;

    public TweenAlpha OfflineScoreAndMaxScore;

    public UILabel CurrentScoreLabel;

    public UILabel CurrentPositionLabel;

    public UILabel BestScoreLabel;

    public UILabel BestPositionLabel;

    public UILabel HighScoreLabel;

    public UILabel HighScorePositionLabel;

    public UILabel OfflineScoreLabel;

    public UILabel OfflineMaxScoreLabel;

    public GameObject[] particleSystems;


    public void InitOnlineScreen(int Score, int Position, int OldScore, int OldPosition) {

        AudioClip clip = null;

        // An equal score does not count as a new high score.
        if (OldScore < Score) {

            clip = Resources.Load(HighScoreMusicUrl) as AudioClip;
            
            HighScoreLabel.text = Score.ToString();

            HighScorePositionLabel.text = Position.ToString();         

            SetProperDesign(Position);

            Work.Do(Playanimation(), true);

            NewHighScoreAndPosition.PlayForward();
        }

        else {

            clip = Resources.Load(NormalScoreMusicUrl) as AudioClip;

            CurrentScoreLabel.text = Score.ToString();

            CurrentPositionLabel.text = Position.ToString();

            BestScoreLabel.text = OldScore.ToString();

            BestPositionLabel.text = OldPosition.ToString();

            CurrentScoreAndPosition.PlayForward();

            BestScoreAndPosition.PlayForward();
        }

        if (clip != null)
        {
            PlayAudio.Current.PlayMusic(clip);
        }
    }

    /// <summary>
    /// After one second, one particle object is enabled every 1.5 seconds and the one two slots
    /// ahead is disabled. With 4 objects, enabling 0 hides 2, enabling 1 hides 3, and enabling 2
    /// hides 0. The array must not be empty.
    /// </summary>
    IEnumerator Playanimation()
    {
        yield return Work.Delay(1f);

        int i = 0;

        int length = particleSystems.Length;

        while (ShouldShowFireWork) {

            particleSystems[i].gameObject.SetActive(true);

            yield return Work.Delay(1.5f);

            particleSystems[(i + 2) % length].SetActive(false);

            i++;
            i %= length;

        }
    }

    public void SetProperDesign(int pos)
    {
        // The tiers stack: position 2 enables the 100, 10, third and second groups but not first.
        PositionTenToHundred.SetActive(pos <= 100);
        ScoreTenToHundred.SetActive(pos <= 100);

        PositionFourToTen.SetActive(pos <= 10);
        ScoreFourToTen.SetActive(pos <= 10);

        PositionThird.SetActive(pos <= 3);
        ScoreThird.SetActive(pos <= 3);

        PositionSecond.SetActive(pos <= 2);
        ScoreSecond.SetActive(pos <= 2);

        PositionFirst.SetActive(pos == 1);
        ScoreFirst.SetActive(pos == 1);
    }

    public void InitOfflineScreen(int score, int maxScore) {

        var clip = Resources.Load(NormalScoreMusicUrl) as AudioClip;

        if (clip != null)
        {
            // The offline path plays the clip through Play, not PlayMusic.
            PlayAudio.Current.Play(clip);
        }

        OfflineScoreLabel.text = score.ToString();

        OfflineMaxScoreLabel.text = maxScore.ToString();

        OfflineScoreAndMaxScore.PlayForward();

        // There is nothing to count offline, so the finish starts immediately.
        Work.Do(EndGameScreenManager.Current.OnFinishedAnimations(), true);
    }

    public void FinishAnimations() {
        
        ShouldShowFireWork = false;

        foreach (var v in particleSystems)
        {
            v.SetActive(false);
        }

    }
}
