using UnityEngine;

class StoreItemInteractionButton : MonoBehaviour {
    public TweenAlpha AlphaTween;
    /// <summary>
    /// The label displaying the money
    /// </summary>
    public UILabel Label;
    /// <summary>
    /// Selects what OnClick asks StoreScrollViewManager to do. None only plays the click feedback.
    /// </summary>
    public StoreItemInteractionType Behaviour;
    /// <summary>
    /// The button widget
    /// </summary>
    public UIWidget Widget;
    /// <summary>
    /// The crystal icon
    /// </summary>
    public UISprite CrystalIcon;
    /// <summary>
    /// The coin icon
    /// </summary>
    public UISprite CoinIcon;
    public TweenScale scale;
    /// <summary>
    /// The view
    /// </summary>
    public StoreScrollViewManager view;
    public UITexture Background;
    /// <summary>
    /// The equipped icon
    /// </summary>
    public UITexture Equipped;

    /// <summary>
    /// Makes this instance visible
    /// </summary>
    public void Show()
    {
        this.Show(null);
    }
    
    /// <summary>
    /// Makes this instance visible
    /// </summary>
    /// <param name="callbacks">The callbacks.</param>
    public void Show(EventDelegate.Callback[] callbacks)
    {
        // The object is activated before the callbacks run. It becomes CurrentButton only after
        // they have finished.
        this.gameObject.SetActive(true);
        this.GetComponent<Collider>().enabled = true;
        this.Widget.alpha = 1;
        if (callbacks != null)
        {
            foreach (var callback in callbacks)
            {
                callback();
            }
        }
        StoreScrollViewManager.Current.CurrentButton = this;
    }

    public void SetCurrencyIndicatorOnButton(AssetCurrency currency)
    {
        // Coin or Crystal shows exactly one icon. Any other currency hides both.
        this.CoinIcon.alpha = currency == AssetCurrency.Coin ? 1f : 0f;
        this.CrystalIcon.alpha = currency == AssetCurrency.Crystal ? 1f : 0f;
    }

    /// <summary>
    /// Makes this instance invisible
    /// </summary>
    public void Hide()
    {
        this.Hide(null);
    }
    
    /// <summary>
    /// Makes this instance invisible
    /// </summary>
    /// <param name="callbacks">The callbacks.</param>
    public void Hide(params EventDelegate.Callback[] callbacks)
    {
        // Hide runs in reverse order: the collider is disabled first, so no clicks arrive during
        // the callbacks, and the object is deactivated last.
        this.GetComponent<Collider>().enabled = false;
        if (callbacks != null)
        {
            foreach (var callback in callbacks)
            {
                callback();
            }
        }
        this.Widget.alpha = 0;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Called on click
    /// </summary>
    void OnClick()
    {
        PlayAudio.Current.Play(Sound.ClickSound);

        // The button scales forward, then plays back once its tween finishes.
        EventDelegate.Add(this.scale.onFinished, () => scale.PlayReverse());
        this.scale.PlayForward();

        // CenteredItem must carry a TweenScale. Otherwise GetComponent returns null and this click
        // throws.
        var tweener = this.view.CenteredItem.gameObject.GetComponent<TweenScale>();
        EventDelegate.Add(tweener.onFinished, () => tweener.PlayReverse());
        tweener.PlayForward();

        switch (this.Behaviour)
        {
            case StoreItemInteractionType.Buy:
                 StoreScrollViewManager.Current.Purchase();
                 break;
            case StoreItemInteractionType.Equip:
                StoreScrollViewManager.Current.Equip();
                 break;
            // Upgrade goes through the same Purchase call as Buy.
            case StoreItemInteractionType.Upgrade:
                StoreScrollViewManager.Current.Purchase();
                break;
        }
    }

    public enum StoreItemInteractionType
    {
        None,
        /// <summary>
        /// The buy
        /// </summary>
        Buy,
        /// <summary>
        /// The equip
        /// </summary>
        Equip,
        /// <summary>
        /// The upgrade
        /// </summary>
        Upgrade
    }
}
