using System;
using LinqHack;
using MeldeNor.Logic;
using UnityEngine;
using MeldeNor.Networking;
using MeldeNor.Advertisement;

/// <summary>
/// Handles the displaying of the store in the menu
/// </summary>
class StoreScreen : TabScreen
{
    #region Constants (2)

    private const string AMMOLOCALIZATIONKEY = "*StoreAmmoCount*";
    private const string BOOSTERLOCALIZATIONKEY = "*StoreBoosterCount*";

    #endregion Constants

    #region Fields (9)

    /// <summary>
    /// The panel tween
    /// </summary>
    public TweenPosition StorePanelTween;
    public TweenAlpha StoreBadge;
    /// <summary>
    /// The scroll view
    /// </summary>
    public StoreScrollViewManager ScrollView;
    /// <summary>
    /// The clipper
    /// </summary>
    public ClipTextureFillResizer Clipper;
    /// <summary>
    /// Is there a new item in store
    /// </summary>
    public static bool NewItemInStore;
    /// <summary>
    /// The coin counter
    /// </summary>
    public UILabel CoinCounter;
    /// <summary>
    /// The crystal counter
    /// </summary>
    public UILabel CrystalCounter;

    /// <summary>
    /// The charge counter text
    /// </summary>
    public UILabel ChargeCounterText;
    /// <summary>
    /// The charge counter value
    /// </summary>
    public UILabel ChargeCounterValue;

    /// <summary>
    /// The coin object
    /// </summary>
    public GameObject CoinObject;
    /// <summary>
    /// The crystal object
    /// </summary>
    public GameObject CrystalObject;
    /// <summary>
    /// The charge counter object
    /// </summary>
    public UIWidget ChargeCounterObject;

    #endregion Fields

    #region Properties (1)

    /// <summary>
    /// Static, so it survives the scene load in OpenOrSetRedirect. HandleOpen centers on it
    /// whenever it is set.
    /// </summary>
    public static Item ItemToCenterOn = null;

    #endregion Properties

    #region Methods (8)

    protected override void HandleOpen()
    {
        Utils.Printf("Can watch ad: {0}", RewardedAdTracker.Current.CanWatchAd());

        // A video ad is fetched ahead only while the player is allowed to watch one.
        if (RewardedAdTracker.Current.CanWatchAd())
        {
            AdManager.Current.FetchAd(AdType.Video);
        }

        if (ItemToCenterOn != null)
        {
            this.OpenWithCategory(ItemToCenterOn.StoreCategory);
        }
        else
        {
            // The first item for sale is centered only if the player does not own it yet.
            // Otherwise the store opens on Ship.
            var itemToCenter = AssetManager.Current.Items.FirstOrDefault(item => item.ForSale);

            var cat = StoreCategory.Ship;

            if (itemToCenter != null && !itemToCenter.PlayerHas)
            {
                ItemToCenterOn = itemToCenter;
                cat = itemToCenter.StoreCategory;
            }

            this.OpenWithCategory(cat);
        }

        base.HandleOpen();

        // The labels are filled once with the current counts, then kept current by the events
        // below.
        this.HandleCoinCountChanged(MusiLocalUser.LocalUser.CoinCount);
        this.HandleCrystalCountChanged(MusiLocalUser.LocalUser.CrystalCount);

        // Each subscription here is paired with a removal in HandleCloseFinished.
        MusiLocalUser.OnCrystalCountChanged += this.HandleCrystalCountChanged;
        MusiLocalUser.OnCoinCountChanged += this.HandleCoinCountChanged;
        this.StorePanelTween.Play(true);
        this.Clipper.gameObject.SetActive(true);
        StoreBadge.Play(false);
    }

    private void HandleCrystalCountChanged(int newCrystalCount)
    {
        this.CrystalCounter.text = newCrystalCount.ToString();
    }

    private void HandleCoinCountChanged(int newCoinCount)
    {
        this.CoinCounter.text = newCoinCount.ToString();
    }

    /// <summary>
    /// Shows or hides the charge counter and fills it for the centered item.
    /// </summary>
    /// <param name="visible">Whether the counter is visible.</param>
    /// <param name="centeredItem">The centered item.</param>
    public void SetChargeCounter(bool visible, Item centeredItem)
    {
        // Visibility is applied before the null check, so a null item still shows or hides the
        // counter but leaves its texts unchanged.
        this.ChargeCounterObject.alpha = visible ? 1 : 0;

        if (centeredItem == null)
        {
            return;
        }

        var count = 0;
        string localizationKey = string.Empty;

        // Addons and ammo show the ammo count. Every other item shows the booster count.
        if (centeredItem is AddonAsset || centeredItem is AmmoAsset)
        {
            count = MusiLocalUser.LocalUser.AmmoCount;
            localizationKey = AMMOLOCALIZATIONKEY;
 
        }
        else
        {
            count = MusiLocalUser.LocalUser.BoosterCount;
            localizationKey = BOOSTERLOCALIZATIONKEY;
        }

        this.ChargeCounterText.text = Localization.Get(localizationKey);
        this.ChargeCounterValue.text = count.ToString();
    }

    public void HandleCloseFinished()
    {
        MusiLocalUser.OnCrystalCountChanged -= this.HandleCrystalCountChanged;
        MusiLocalUser.OnCoinCountChanged -= this.HandleCoinCountChanged;
        this.Clipper.gameObject.SetActive(false);
        this.ScrollView.ClearListOfItemsImmediate();
        this.ScrollView.RevertControls();
    }

    /// <summary>
    /// Opens the with category.
    /// </summary>
    /// <param name="category">The category.</param>
    public void OpenWithCategory(StoreCategory category)
    {
        // The tab index is the enum value, so StoreCategory order must match the tab order.
        this.SetActiveTabByIndex((int)category);
    }

    public void SwitchToCategory(StoreCategory category)
    {
        this.ActivateTabByIndex((int)category);
    }

    /// <summary>
    /// Closes the store panel
    /// </summary>
    protected override void HandleClose()
    {
        base.HandleClose();
        this.ScrollView.ClearInvisibleItems();
        this.StorePanelTween.Play(false);
    }
    #endregion Methods

    /// <summary>
    /// In the menu the store screen opens directly. From Loading or Game, flags are set and the
    /// menu scene is loaded. Any other scene throws.
    /// </summary>
    public static void OpenOrSetRedirect(Item item)
    {
        if (movingscript.CurrentLevel == Scene.None)
        {
            throw new InvalidOperationException("At least one scene should be loaded before calling this.");
        }

        if (movingscript.CurrentLevel == Scene.Menu)
        {
			StoreScreen.ItemToCenterOn = item;
			Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.Screens.Store, false), true);
            return;
        }

        if (movingscript.CurrentLevel == Scene.Loading || movingscript.CurrentLevel == Scene.Game)
        {
            MenuManagerExtend.OpenStore = true;
            // A store redirect overrides a pending toplist redirect.
            MenuManagerExtend.OpenToplist = false;
			StoreScreen.ItemToCenterOn = item;
            movingscript.LoadScene(Scene.Menu);
            return;
        }

        throw new InvalidOperationException("At least one scene should be loaded before calling this.");
    }
}
