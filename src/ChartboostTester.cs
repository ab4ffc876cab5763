/*
 * Requests an interstitial ad from the shared ad manager when clicked, passing a chance value and
 * a callback that accepts each known ad result without acting on it.
 */
using UnityEngine;
using MeldeNor.Advertisement;

class ChartboostTester : MonoBehaviour
{
    public int Chance = 25;

    void OnClick()
	{
		// Chance goes to the ad manager unchanged, and the ad manager decides how to interpret it.
		AdManager.Current.ShowAd(AdType.Interstitial, Chance, Callback);
	}

    void Callback(AdResult result)
    {
        switch (result)
        {
            case AdResult.Opened:
                break;
            case AdResult.Closed:
                break;
            case AdResult.Failed:
                break;
            case AdResult.AdClicked:
                break;
            case AdResult.AdClickFailed:
                break;
            case AdResult.Canceled:
                break;
            case AdResult.CancelFailed:
                break;
            default:
                // Any result value not listed above throws, so each new result kind needs its own
                // case.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
