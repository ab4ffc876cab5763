/*
 * Animates the end-game coin panel. StartAnimation splits the reported coins into a base amount
 * and a booster bonus, then a coroutine counts both labels up from zero along the manager's
 * animation curve over AnimationDuration. The manager's EndGameSkip flag stops the count early,
 * and FinishAnimations snaps both labels to their final values. BoosterClicked opens the store on
 * the cheapest booster item, and PulseBooster repeats a scale pulse. Both return at once when a
 * booster was already active.
 */
using UnityEngine;
using System.Collections;
using LinqHack;

class EndGameCoin : MonoBehaviour {

    public TweenAlpha Fader;

    public UILabel GainedCoins;

    public UILabel BoostedCoins;

    public TweenScale Pulse;

    int boostedCoins;

    int gainedCoins;

    bool booster;

    float Duration;

    public void StartAnimation(int Coin) {

        Duration = EndGameScreenManager.Current.AnimationDuration;

        booster = EndGameScreenManager.Current.BoosterWasActive;

        // With a booster, Coin 250 gives gainedCoins 100 and boostedCoins 250 - 100 = 150. Without
        // one, Coin 250 gives gained 250 and boosted 625 - 250 = 375.
        gainedCoins = booster ? (int)(Coin / 2.5f) : Coin;

        boostedCoins = (int)(gainedCoins * 2.5f) - gainedCoins;

        Work.Do(SpinUpCoinValues(), true);

        Fader.Play(true);
    }

    IEnumerator SpinUpCoinValues() {

        GainedCoins.text = 0.ToString();

        BoostedCoins.text = "+" + 0.ToString();

        // The labels sit at zero for one frame before counting begins.
        yield return null;

        float LerpValue = 0f;

        while (LerpValue < 1f && !EndGameScreenManager.Current.EndGameSkip) {

            if (EndGameScreenManager.Current == null) {
                yield break;
            }

            // Each frame adds deltaTime / Duration, so the count lasts about Duration seconds and
            // the curve sets its pace. The int cast truncates.
            LerpValue += Time.deltaTime / Duration;

            var displayCoin = (int)Mathf.Lerp(0, gainedCoins, EndGameScreenManager.Current.AnimationCurve.Evaluate(LerpValue));

            var displayBoosted = (int)Mathf.Lerp(0,  boostedCoins, EndGameScreenManager.Current.AnimationCurve.Evaluate(LerpValue));

            GainedCoins.text = displayCoin.ToString();

            BoostedCoins.text = "+" + displayBoosted.ToString();

            yield return null;
        }
    }

    public void BoosterClicked() {

        if (booster)
        {
            return;
        }

        var itemsToShow = AssetManager.Current.Items.Where((arg) => arg.Category == AssetCategory.Booster).ToArray();

        Utils.Printf("ENDGAMEDEBUG: Item arrays length: {0}", itemsToShow.Length);

        var minIndex = 0;

        if (itemsToShow != null && itemsToShow.Length > 0) {

            // Linear scan for the lowest price; on a tie the earlier item is kept. An empty result
            // returns without opening the store.
            for (int i = 1; i < itemsToShow.Length; i++)
            {
                if (itemsToShow[i].Price < itemsToShow[minIndex].Price) {
                    minIndex = i;
                }    
            }
        }

        else {
            return;
        }

        Utils.Printf("ENDGAMEDEBUG: Item arrays min: {0}", minIndex);

        StoreScreen.OpenOrSetRedirect(itemsToShow[minIndex]);
    }

    public IEnumerator PulseBooster() {

        if (booster) {
            yield break;
        }

        while (true) {
            // Playing forward and reversing on finish makes one grow-and-shrink pulse. The loop
            // repeats it every three seconds and has no exit of its own.
            EventDelegate.Add(Pulse.onFinished, () => Pulse.PlayReverse());

            Pulse.PlayForward();

            yield return Work.Delay(3f);
        }
    }

    public void FinishAnimations() {

        // Setting value to 1 jumps the fade straight to fully visible.
        Fader.value = 1f;

        GainedCoins.text = gainedCoins.ToString();

        BoostedCoins.text = "+" + boostedCoins.ToString();
    }
}
