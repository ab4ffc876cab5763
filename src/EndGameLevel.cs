/*
 * Animates the end-game XP bars. StartAnimation recovers the base XP gain, dividing by 2.5 when a
 * booster was active, then sets the labels and the bar's starting fraction. It splits
 * AnimationDuration into equal segments. SpinUpLevel fills the level bar once per level crossed
 * and updates the labels each time. SpinUpXp then fills to the final fraction and sweeps the
 * booster bar to the fraction that 2.5 times the gain would reach. With a booster, ShowBoostedXp
 * carries the level bar through the boosted levels. Each path ends by starting the manager's
 * OnFinishedAnimations.
 */
using UnityEngine;
using System.Collections;

class EndGameLevel : MonoBehaviour {

    public UIProgressBar BoosterProgress;

    public UIProgressBar LevelProgress;

    public UILabel LeftLvlLabel;

    public UILabel RightLvlLabel;

    public Color BoostedColor;

    public UILabel BoostedCoinLabel;

    public UISprite BoostedIcon;

    public TweenAlpha Fader;

    float Duration;

    int oldXp;

    int level;

    int gainedXp;

    bool booster;

    string lvlLabel;

    public void StartAnimation() {

        oldXp = EndGameScreenManager.Current.Xp;

        level = ProgressionData.GetLevelForXP(oldXp);

        booster = EndGameScreenManager.Current.BoosterWasActive;

        // Convert.ToInt32 rounds the quotient to the nearest integer, ties to even; for example,
        // GainedXp 250 with a booster gives 100.
        gainedXp = booster ? System.Convert.ToInt32(EndGameScreenManager.Current.GainedXp / 2.5f) : EndGameScreenManager.Current.GainedXp;

        var boostedXp = oldXp + (int)(gainedXp * 2.5f);

        if (booster)
        {
            BoostedIcon.color = BoostedCoinLabel.color = BoostedColor;
        }

        lvlLabel = Localization.Get("*LevelShort*").ToUpper() + " ";

        var boosterOffset = booster ? 3 : 2;
        
        // The number of segments is the count of levels up to where 2.5 times the gain lands, plus
        // 2 (plus 3 with a booster). For example, AnimationDuration 3 at level 5, with a boosted
        // level of 7 and a booster, gives 3 / (2 + 3) = 0.6 seconds per segment.
        Duration = EndGameScreenManager.Current.AnimationDuration / (ProgressionData.GetLevelForXP(boostedXp) - level + boosterOffset);

        BoosterProgress.value = 0f;

        // XPForLevels[level - 1] and XPForLevels[level] bound the current level, so level must be
        // at least 1 and below the array length. For example, bounds 100 and 200 with 150 XP give
        // 0.5.
        LevelProgress.value = Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level], oldXp);

        LeftLvlLabel.text = lvlLabel + level.ToString();

        // The right-hand label is capped at the last index of XPForLevels, so the top level never
        // shows a level beyond it.
        RightLvlLabel.text = lvlLabel + Mathf.Min(level + 1, ProgressionData.XPForLevels.Length - 1);

        Work.Do(SpinUpLevel(), true);

        Fader.Play(true);
    }

    IEnumerator SpinUpLevel() {

        var from = LevelProgress.value;

        var requierdLevel = ProgressionData.GetLevelForXP(oldXp + gainedXp);

        // Each pass fills the bar to 1, raises level and resets the bar to 0. Only the first pass
        // starts from the old fraction.
        while (level != requierdLevel && !EndGameScreenManager.Current.EndGameSkip) {

            if (EndGameScreenManager.Current == null) {
                yield break;
            }

            // Yielding the nested Work keeps the level increment from running until the fill is
            // done.
            yield return Work.Do(SpinUpProgression(from, 1f, LevelProgress), true);

            //Runs out of data start lvlup animations;
            level++;

            LevelUpAnimation();

            //reset from 

            from = 0f;

            LevelProgress.value = 0f;
        }

        //When we arrive here -> Spin up the xp progression

        yield return Work.Do(SpinUpXp(), true);
    }

    void LevelUpAnimation() {

        LeftLvlLabel.text = lvlLabel + level.ToString();

        RightLvlLabel.text = lvlLabel + Mathf.Min(level + 1, ProgressionData.XPForLevels.Length - 1);
    }

    IEnumerator SpinUpXp() {

        var desiredXpValue = Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level], oldXp + gainedXp);

        yield return Work.Do(SpinUpProgression(0f, desiredXpValue, LevelProgress), true);

        // The booster bar starts where the level bar stopped, so the gap shows the booster's
        // share. It runs even without a booster, and InverseLerp clamps at 1 when the boosted XP
        // passes this level.
        var boostedXp = oldXp + (int)(gainedXp * 2.5f);

        var desiredBoosterValue = Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level], boostedXp);

        yield return Work.Do(SpinUpProgression(LevelProgress.value, desiredBoosterValue, BoosterProgress), true);

        if (booster) {
            yield return Work.Do(ShowBoostedXp(), true);
        }

        else {
            // Without a booster, the finish is started here and not waited on.
            Work.Do(EndGameScreenManager.Current.OnFinishedAnimations(), true);
        }


    }

    IEnumerator ShowBoostedXp() {

        yield return Work.Delay(0.5f);

        var from = LevelProgress.value;

        var boostedXp = oldXp + (int)(gainedXp * 2.5f);

        var requierdLevel = ProgressionData.GetLevelForXP(boostedXp);

        while (level != requierdLevel && !EndGameScreenManager.Current.EndGameSkip) {

            if (EndGameScreenManager.Current == null) {
                yield break;
            }

            // The booster bar is held full while the level bar sweeps, then both bars reset at
            // each level-up.
            BoosterProgress.value = 1f;

            yield return Work.Do(SpinUpProgression(from, 1f, LevelProgress), true);

            //Runs out of data start lvlup animations;
            level++;

            LevelUpAnimation();

            //reset from 

            from = 0f;

            BoosterProgress.value = 0f;

            LevelProgress.value = 0f;

        }

        var desiredXpValue = Mathf.InverseLerp(ProgressionData.XPForLevels[level - 1], ProgressionData.XPForLevels[level], boostedXp);

        BoosterProgress.value = desiredXpValue;

        yield return Work.Do(SpinUpProgression(LevelProgress.value, desiredXpValue, LevelProgress), true);

        Work.Do(EndGameScreenManager.Current.OnFinishedAnimations(), true);

    }

    IEnumerator SpinUpProgression(float from, float to, UIProgressBar progress) {

        var tParam = 0f;

        while (tParam < 1f && !EndGameScreenManager.Current.EndGameSkip) {

            if (EndGameScreenManager.Current == null) {
                yield break;
            }

            // Each segment lasts Duration, the per-segment time set in StartAnimation.
            tParam += Time.deltaTime / Duration;

            progress.value = Mathf.Lerp(from, to, EndGameScreenManager.Current.AnimationCurve.Evaluate(tParam));

            yield return null;
        }
    }

    public void FinishAnimations() {

        Fader.value = 1f;

        // The level and the level bar come from the local user's stored XP, while the booster bar
        // still uses oldXp plus 2.5 times the gain.
        var displayLevel = ProgressionData.GetLevelForXP(MusiLocalUser.LocalUser.XP);

        LeftLvlLabel.text = lvlLabel + displayLevel.ToString();

        RightLvlLabel.text = lvlLabel + Mathf.Min(displayLevel + 1, ProgressionData.XPForLevels.Length - 1);

        var desiredXpValue = Mathf.InverseLerp(ProgressionData.XPForLevels[displayLevel - 1], ProgressionData.XPForLevels[displayLevel], MusiLocalUser.LocalUser.XP);

        var boosterXpValue = Mathf.InverseLerp(ProgressionData.XPForLevels[displayLevel - 1], ProgressionData.XPForLevels[displayLevel], oldXp + (int)(gainedXp * 2.5f));

        BoosterProgress.value = boosterXpValue;

        LevelProgress.value = desiredXpValue;

        Work.Do(EndGameScreenManager.Current.OnFinishedAnimations(), true);
    }
}
