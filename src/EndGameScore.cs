/*
 * Shows a score and a leaderboard position on the end-game screen. StartAnimation stores the
 * values through Init and counts both labels up from zero over the manager's AnimationDuration.
 * ShowScores displays them at once, together with a position improvement label. FinishAnimations
 * snaps the labels to the stored score and position, which the count also reads.
 */
using UnityEngine;
using System.Collections;

class EndGameScore : MonoBehaviour {

    public string IconTitleKey;

    public string PositionTitleKey;

    public UILabel IconTitle;

    public UILabel PositionTitle;

    public UILabel ScoreLabel;

    public UILabel PositionLabel;

    public UILabel PosImprovement;

    public TweenAlpha Fader;

    public int score;

    public int position;

    float Duration;

    public void StartAnimation(int Score, int Position) {
        
        Init(Score, Position);

        Work.Do(SpinUpScoreAndPosition(), true);

        Fader.Play(true);
    }

    void Init(int Score, int Position) {

        Duration = EndGameScreenManager.Current.AnimationDuration;

        IconTitle.text = Localization.Get(IconTitleKey);

        PositionTitle.text = Localization.Get(PositionTitleKey);

        score = Score;

        position = Position;
    }

    IEnumerator SpinUpScoreAndPosition() {

        yield return null;

        float LerpValue = 0;

        while (LerpValue < 1f && !EndGameScreenManager.Current.EndGameSkip) {

            LerpValue += Time.deltaTime / Duration;

            // Position also counts up from 0. For example, position 12 passes through the lower
            // numbers, and the int cast truncates each step.
            var displayScore = (int)Mathf.Lerp(0, score, EndGameScreenManager.Current.AnimationCurve.Evaluate(LerpValue));

            var displayPosition = (int)Mathf.Lerp(0, position, EndGameScreenManager.Current.AnimationCurve.Evaluate(LerpValue));

            DisplayNewData(displayScore, displayPosition);
        
            yield return null;
        }


        // This panel starts the manager's finish only when UserResult exists and has not
        // completed. A null or completed result leaves finishing to other code.
        if (EndGameScreenManager.Current.UserResult != null && EndGameScreenManager.Current.UserResult.Status != WorkStatus.RanToCompletion)
        {
            Work.Do(EndGameScreenManager.Current.OnFinishedAnimations(), true);
        }
    }

    void DisplayNewData(int Score, int Position) {

        PositionLabel.text = Position.ToString();

        ScoreLabel.text = Score.ToString();
    }

    public void ShowScores(int Score, int Position, int PositionImprovement) {

        Init(Score, Position);

        ScoreLabel.text = score.ToString();

        PositionLabel.text = position.ToString();

        // For example, 3 shows "+3"; zero or a negative value clears the label.
        if (PositionImprovement > 0) {
            PosImprovement.text = "+" + PositionImprovement.ToString();
        }


        else {
            PosImprovement.text = string.Empty;
        }

        Fader.Play(true);
    }

    public void FinishAnimations() {

        Fader.value = 1f;

        ScoreLabel.text = score.ToString();

        PositionLabel.text = position.ToString();
    }
}
