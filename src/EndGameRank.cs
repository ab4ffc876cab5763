using UnityEngine;
using System.Collections;

class EndGameRank : MonoBehaviour {

    const string URL = "Textures/EndGameScreen/Ranks/R"; 

    public UITexture RankTexture;

    public UITexture RankIndicator;

    public UILabel RankLabel;

    public UILabel RankNameLabel;

    public TweenAlpha Fader;

    float Duration;

    public void StartAnimation() {

        Duration = EndGameScreenManager.Current.AnimationDuration;

        RankIndicator.fillAmount = 0f;

        Work.Do(SpinUpAnimation(), true);

        Fader.Play(true);
    }

    IEnumerator SpinUpAnimation() {

        // Rating.First is shown as a ninth of the ring. A rating of 6 fills it to 0.667.
        var requestedPercentage = IngameInfo.Current.Rating.First / 9f;       

        var tParam = 0f;        

        while (tParam < 1f && !EndGameScreenManager.Current.EndGameSkip) {

            if (EndGameScreenManager.Current == null) {
                yield break;
            }

            tParam += Time.deltaTime / Duration;

            var fill = Mathf.Lerp(0f, requestedPercentage, EndGameScreenManager.Current.AnimationCurve.Evaluate(tParam));

            RankIndicator.fillAmount = fill;

            // The medal index for the current fill is zero-based. Adding 1 gives the rank shown
            // and the texture suffix, so rank 3 loads ".../R3". The fill is rating / 9, which the
            // medal thresholds put one rank too high below rating 4, so the rank stops at the rating.
            var currRank = Mathf.Min(ProgressionData.GetMedalForScorePercentage(fill) + 1, IngameInfo.Current.Rating.First);
            
            RankTexture.mainTexture = Resources.Load<Texture>(URL + currRank.ToString());

            RankLabel.text = Localization.Get("*Rank*").ToUpper() + " " + currRank.ToString();

            // MedalSpriteNamesKey is zero-based, so the 1-based rank is reduced by one.
            var rankName = Localization.Get(ProgressionData.MedalSpriteNamesKey[currRank - 1]);

            RankNameLabel.text = rankName;

            yield return null;
        }
    }

    public void FinishAnimations() {

        Fader.value = 1f;

        // The final state comes from the rating directly, regardless of where the spin stopped.
        RankIndicator.fillAmount = IngameInfo.Current.Rating.First / 9f;

        RankTexture.mainTexture = Resources.Load<Texture>(URL + IngameInfo.Current.Rating.First.ToString());

        RankLabel.text = Localization.Get("*Rank*").ToUpper() + " " + IngameInfo.Current.Rating.First.ToString();

        var rankName = Localization.Get(ProgressionData.MedalSpriteNamesKey[IngameInfo.Current.Rating.First - 1]);

        RankNameLabel.text = rankName;
    }
}
