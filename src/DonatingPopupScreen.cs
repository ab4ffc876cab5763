/*
 * Runs a donation popup. Init parents the popup under the reward camera and fades it in, then
 * chains a description tween and a donate tween through onFinished callbacks before it lowers the
 * input blocker. A donate click buys the stored asset. Success swaps to the thank-you widgets,
 * waits two seconds and fades out; failure shows an error popup whose callback fades out. Every
 * close path ends in OnWindowClosed, which runs the popup manager's OnFinished delegates and
 * destroys the object. InputBlocker stays enabled while a tween or purchase is pending.
 */
using UnityEngine;
using System.Collections;

class DonatingPopupScreen : MonoBehaviour {

    public UILabel Price;

    public TweenAlpha Fader;

    public BoxCollider InputBlocker;

    public GoFullScreen PopupGoFullScreen;

    public GameObject DonateWidgets;

    public GameObject ThankYouWidgets;

    public TweenScale DescriptionTween;

    public TweenScale DonateTween;

    public GameObject AdFreeLabel;

    CrystalAsset donate;

    public void Init(CrystalAsset item) {

        // A null item skips all setup and closes at once, so the popup manager's OnFinished
        // delegates still run.
        if (item == null) {

            OnWindowClosed();

            return;
        }

        donate = item;

        InputBlocker.enabled = true;

        Price.text = donate.DisplayedPrice;

        PopupGoFullScreen.CameraToUse = InGameRewardScreenFix.Current.RewardCamera;

        transform.parent = InGameRewardScreenFix.Current.RewardCamera.transform;

        // Because the popup is now a child of the camera, a local z of 1000 places it 1000 units
        // along the camera's forward axis.
        transform.localPosition = new Vector3(0f, 0f, 1000f);

        // Play(true) runs the alpha tween forward to fade in, and its finish starts the tween
        // chain. Every close path calls Play(false) and registers OnWindowClosed with the one-shot
        // flag.
        EventDelegate.Add(Fader.onFinished, PlayAnimations);

        Fader.Play(true);
    }

    public void DonateButtonClicked() {

        InputBlocker.enabled = true;

        // Needs a non-null asset stored by Init. The blocker stays up until BuyCallback decides
        // the outcome.
        donate.Buy(BuyCallback, false);
    }

    void BuyCallback(PurchaseResult result) {

        // Only PurchaseResult.Succes leads to the thank-you path; every other result value takes
        // the failure path.
        switch (result) {
            case PurchaseResult.Succes: {

                    Work.Do(SuccessfulPurchase(), true);

                    break;
                }

            default: {

                    FailedPurchase();

                    break;
                }
        }            
    }

    IEnumerator SuccessfulPurchase() {

        DonateWidgets.SetActive(false);

        ThankYouWidgets.SetActive(true);
        
        yield return Work.Delay(2f);

        EventDelegate.Add(Fader.onFinished, OnWindowClosed, true);

        Fader.Play(false);
    }

    void FailedPurchase() {

        // Input is handed back here, and the error popup's callback later fades this window out
        // and closes it.
        InputBlocker.enabled = false;

        var title = Localization.Get("*PopupErrorTitle*");

        var msg = Localization.Get("*PopupErrorDescription*");

        var popup = PopupBinder.Create(title, msg, true, false,

                               (s, e) => {

                                   EventDelegate.Add(Fader.onFinished,

                                                     OnWindowClosed,

                                                     true);

                                   Fader.Play(false);
                               });
    }

    public void CloseButtonClicked() {

        InputBlocker.enabled = true;

        EventDelegate.Add(Fader.onFinished, OnWindowClosed, true);

        Fader.Play(false);
    }

    void PlayAnimations() {

        EventDelegate.Add(DescriptionTween.onFinished, FinishAnimations);

        DescriptionTween.PlayForward();
    }

    void FinishAnimations() {

        // AdFreeLabel appears only once the donate tween finishes, but input is released right
        // away without waiting for it.
        EventDelegate.Add(DonateTween.onFinished, () => AdFreeLabel.SetActive(true));

        DonateTween.PlayForward();
        
        InputBlocker.enabled = false;
    }

    void OnWindowClosed() {

        // Listeners run before Destroy, while this object still exists.
        EventDelegate.Execute(PopupScreenManager.Current.OnFinished);

        Destroy(gameObject);
    }
}
