using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security;
using System.Linq;
using LinqHack;
using MeldeNor;
using MeldeNor.Advertisement;
using MeldeNor.IAP;
using MeldeNor.VirtualEconomy;

class StoreScrollViewManager : MonoBehaviour
{

    // Localization keys
    private const string MaxValueKey = "*StoreMaxValue*";
    private const string ItemMaxPopupTitle = "*ItemMaxPopupTitle*";
    private const string ItemMaxPopupMessage = "*ItemMaxPopupMessage*";
    private const string LevelLockedKey = "*StoreLevelLocked*";
    private const string WatchAdKey = "*StoreBuyWithAdButton*";
    private const string BuyButtonMaxAdWatchReachedText = "*StoreMaximumAdWatchReached*";

    private const string MaxAdWatchReachedPopupTitle = "*MaxAdWatchReachedPopupTitle*";
    private const string MaxAdWatchReachedPopupMessage = "*MaxAdWatchReachedPopupMessage*";

    private const string StoreAdWatchFailedTitle = "*StoreAdWatchFailedTitle*";
    private const string StoreAdWatchFailedMessage = "*StoreAdWatchFailedMessage*";

    private const string IAPERRORTITLEKEY = "*IAP_ERROR*";
	private const string IAPERRORMESSAGEKEY = "*IAP_ERROR_MESSAGE*";
   
    /// <summary>
    /// The view we're using.
    /// </summary>
    public UIScrollView View;
    /// <summary>
    /// The grid that is used to position/move the items.
    /// </summary>
    public UIGrid Grid;
    /// <summary>
    /// The item used to anchor the respositioning of the grid.
    /// Without this, each time we add an item to the grid, it'll shake very jarringly.
    /// </summary>
    public UIAnchor GridAnchor;
    /// <summary>
    /// Contains references to all instantiated items for easy reference (and clean-up).
    /// </summary>
    public GameObject[] ListOfGameObjects;
    /// <summary>
    /// The prefab we use.
    /// </summary>
    public GameObject Prefab;
    /// <summary>
    /// If there are no items available in a category, this obj gets displayed.
    /// </summary>
    public GameObject NoItemsNoticePrefab;

    /// <summary>
    /// Used to center on the item the player wants to view and possibly buy.
    /// </summary>
    public UICenterOnChild Centerer;

    /// <summary>
    /// Shows what to do with the item.
    /// </summary>
    public StoreItemInteractionButton BuyButton, UpgradeButton, EquipButton;
    /// <summary>
    /// Stores the current button for transitioning purposes.
    /// </summary>
    public StoreItemInteractionButton CurrentButton;

    /// <summary>
    /// Holds all items of the current category.
    /// </summary>
    public List<Item> CurrentItems;
    /// <summary>
    /// Holds all items currently in the game.
    /// </summary>
    public List<Item> AllItems;

    /// <summary>
    /// Current category whose items are displayed.
    /// </summary>
    private StoreCategory currentCategory;

    /// <summary>
    /// The container that will be tweened in.
    /// </summary>
    public UIWidget TweenInContainer;
    /// <summary>
    /// The container that will be tweened out.
    /// </summary>
    public UIWidget TweenOutContainer;

    /// <summary>
    /// Blinking arrow for aesthetics.
    /// </summary>
    public TweenAlpha UpgradeArrow;

    /// <summary>
    /// Reference to the Title label.
    /// </summary>
    public UILabel MiddleLabel, RightLabel, LeftLabel;

    /// <summary>
    /// Tween for the left label
    /// </summary>
    public TweenAlpha LeftLabelTween, MiddleLabelTween, RightLabelTween;

    /// <summary>
    /// Padlock graphic.
    /// </summary>
    public UITexture LockedSprite;
    public UILabel LockedSpriteLabel;

    /// <summary>
    /// Convenience reference.
    /// </summary>
    public StoreDisplayItem CenteredItem;

    /// <summary>
    /// Singleton.
    /// </summary>
    public static StoreScrollViewManager Current;

    /// <summary>
    /// Reference to the menu.
    /// </summary>
    public StoreScreen Store;

    /// <summary>
    /// Used for determining the distance of grid items to the center.
    /// </summary>
    public GameObject DistanceObj;

    /// <summary>
    /// Need to disable drag when there's no items.
    /// </summary>
    public BoxCollider ScrollviewDragCollider;


    /// <summary>
    /// Visible when an item is new or on sale.
    /// </summary>
    public TweenAlpha NewOrSaleItemBadge; 
    public UILabel NewOrSaleItemLabel, SaleItemPercentageLabel;

    bool ShouldTweenTopLabels;

    

    public StoreCategory CurrentCategory
    {
        get
        {
            return currentCategory;
        }
        set
        {
            currentCategory = value;
            // Every assignment rebuilds the list, even when the category is unchanged.
            Work.Do(CreateList(), true);
        }
    }


    /// <summary>
    /// Inits the singleton, subscribes to events, and populates AllItems.
    /// </summary>
    void Awake()
    {


        Centerer.onCenter += HandleOnCentered;
        Current = this;
        GetItems();
    }
    
    bool AnchorsInited;
    IEnumerator Start()
    {
        // The centerer stays off for the first frame and the grid anchor gets one frame to place
        // the grid. After that the anchor is turned off, so later grid changes don't move the
        // grid.
        Centerer.enabled = false;
        yield return null;
        GridAnchor.enabled = false;
        Centerer.enabled = true;
    }


    public void HideButtons()
    {
        CurrentButton = null;

        EquipButton.Hide();
        BuyButton.Hide();
        UpgradeButton.Hide();
    }


    public void ShowButton(StoreItemInteractionButton.StoreItemInteractionType type)
    {
        //Select button
        StoreItemInteractionButton btn;
        switch (type)
        {
            // Unknown interaction types fall back to the buy button.
            default:
            case StoreItemInteractionButton.StoreItemInteractionType.Buy:
                btn = BuyButton;
                btn.Label.text = Localization.Get("Buy");
                break;
            case StoreItemInteractionButton.StoreItemInteractionType.Equip:
                btn = EquipButton;
                btn.Label.text = Localization.Get("Equip");
                btn.Background.enabled = true;
                btn.Equipped.enabled = false;
                break;
            case StoreItemInteractionButton.StoreItemInteractionType.Upgrade:
                btn = UpgradeButton;
                break;
        }
        
        // We're already at that button
        if (CurrentButton == btn)
            return;

        // Hide current button
        if (CurrentButton != null)
            CurrentButton.Hide(delegate() { btn.Show(); });
        else
            btn.Show();
    }


    void OnDestroy()
    {
        Current = null;
    }


    /// <summary>
    /// Fetches all items from the asset manager.
    /// </summary>
    void GetItems()
    {
        AllItems = AssetManager.Current.Items;
    }


    /// <summary>
    /// Manage visuals etc. when the player has scrolled to a new item.
    /// </summary>
    void HandleOnCentered(GameObject centeredOn)
    {
        //Skip all of this if we're currently in the tween out stage
        if (CurrentItems == null || CurrentItems.Count == 0)
            return;

        // The notice prefab has no StoreDisplayItem. The guard above keeps this from running while
        // the list is empty.
        StoreDisplayItem centeredItem = Centerer.centeredObject.GetComponentInChildren<StoreDisplayItem>();
        
        bool newItemSet = CenteredItem == null;
        // Computed before CenteredItem is reassigned below. On the first centering it is true as
        // well, unless the new item is also null.
        bool centeredChanged = CenteredItem != centeredItem;
        if(newItemSet)
        {
            CenteredItem = centeredItem;
            // First centering after a rebuild: every other item is put into its uncentered state
            // once. Later calls only toggle the old and new centered items.
            foreach (GameObject go in ListOfGameObjects)
            {
                StoreDisplayItem itemDisplay = go.GetComponentInChildren<StoreDisplayItem>();
                if (itemDisplay != CenteredItem)
                    itemDisplay.DisplayedItemGameObject.GetComponent<Item>().HandleOnCenterChange(false);
            }
        }
        if(CenteredItem != centeredItem)
        {
            CenteredItem.DisplayedItemGameObject.GetComponent<Item>().HandleOnCenterChange(false);
            CenteredItem = centeredItem;
        }
        
        // Labels fade in again only when the centered item changes. Refreshes after a purchase or
        // equip on the same item leave them as they are.
        ShouldTweenTopLabels = newItemSet || centeredChanged;
        CenteredItem.DisplayedItemGameObject.GetComponent<Item>().HandleOnCenterChange(true);
        
        PrepareInfoAndButtons();
    }

    void PrepareInfoAndButtons()
    {
        int currentPlayerLevel = ProgressionData.GetLevelForXP(MusiLocalUser.LocalUser.XP);

        MiddleLabel.text = CenteredItem.DisplayedItem.Name;
        LeftLabel.text = string.Empty;
        RightLabel.text = string.Empty;
        UpgradeArrow.Play(false);
        bool isLocked = false;
        BuyButton.Label.text = CenteredItem.DisplayedItem.ForSale? CenteredItem.DisplayedItem.SalePrice.ToString() : CenteredItem.DisplayedItem.Price.ToString();
        BuyButton.SetCurrencyIndicatorOnButton(CenteredItem.DisplayedItem.Currency);

        ShowCurrencyCounter(CenteredItem.DisplayedItem);


        // Set fields for charge counter.
        bool shouldCountAmmo = CenteredItem.DisplayedItem.Category == AssetCategory.Ammo 
                               || CenteredItem.DisplayedItem.Category == AssetCategory.Addon 
                               || CenteredItem.DisplayedItem.Category == AssetCategory.Booster;

        Store.SetChargeCounter(shouldCountAmmo, CenteredItem.DisplayedItem);

        // handle coins and and buttons 
        if (CurrentCategory == StoreCategory.Addon)
            ShowAddonInfo(ref isLocked, currentPlayerLevel);
        else if (CurrentCategory == StoreCategory.Crystal)
            ShowCrystalInfo();
        else if(CurrentCategory == StoreCategory.Ship)
            ShowShipInfo(currentPlayerLevel, ref isLocked);
        else
            ShowConsumableInfo();

        // Watch ad -> coins
        if (CenteredItem.DisplayedItem.Currency == AssetCurrency.Ad)
        {
            // Runs after the category handlers, so ad items always end up with either the watch-ad
            // label or the max-reached lock text.
            bool canWatchAd = RewardedAdTracker.Current.CanWatchAd();
            if (canWatchAd)
            {
                ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Buy);
                BuyButton.Label.text = Localization.Get(WatchAdKey);
            }
            else
            {
                HideButtons();
                isLocked = true;
                LockedSpriteLabel.text = Utils.Localize(BuyButtonMaxAdWatchReachedText);
            }
        }

        // Fix top labels tweening
        if (ShouldTweenTopLabels)
        {
            LeftLabelTween.tweenFactor = 0;
            MiddleLabelTween.tweenFactor = 0;
            RightLabelTween.tweenFactor = 0;
            
            LeftLabelTween.PlayForward();         
            MiddleLabelTween.PlayForward();
            RightLabelTween.PlayForward();
        }

        // 'New' & sale icon
        bool itemIsOnSale = CenteredItem.DisplayedItem.ForSale;
        // The badge shows for items in the new-item list, or for items on sale that the player
        // doesn't own. For items that are both, "Sale" wins.
        if (AssetManager.Current.ContainsIntId(Settings.NewItemArray, CenteredItem.DisplayedItem.Id) || itemIsOnSale && !CenteredItem.DisplayedItem.PlayerHas)
        {
            NewOrSaleItemBadge.Play(true);
            if (itemIsOnSale && !CenteredItem.DisplayedItem.PlayerHas)
            {
                NewOrSaleItemLabel.text = Localization.Get("*Sale*");
                var item = CenteredItem.DisplayedItem;
                // Example: Price 300 and SalePrice 199 give 33.67, and Convert.ToInt32 rounds this
                // to 34, so the badge shows "-34%". Exact halves round to even, so 12.5 shows as
                // 12.
                var salePercentage = (1 - ((float)item.SalePrice / (float)item.Price)) * 100;
                string percentageText = "-" + Convert.ToInt32(salePercentage) + "%";
                SaleItemPercentageLabel.text = percentageText;
            }
            else
            {
                NewOrSaleItemLabel.text = Localization.Get("*New*");
                SaleItemPercentageLabel.text = string.Empty;
            }                
        }
        else
        {
            NewOrSaleItemBadge.Play(false);
        }

        // Show locked sprite.
        LockedSprite.gameObject.SetActive(isLocked);
    }

    private void ShowCurrencyCounter(Item item)
    {
        bool usesCrystals = item.Currency == AssetCurrency.Crystal || item.Currency == AssetCurrency.RealMoney || item is CrystalAsset;

        Store.CrystalObject.SetActive(usesCrystals);
        // The coin counter is always the opposite of the crystal counter. Exactly one of them is
        // active.
        Store.CoinObject.SetActive(!Store.CrystalObject.activeSelf);
    }

    private void ShowConsumableInfo()
    {
        Item displayedItem = CenteredItem.DisplayedItem;
        LeftLabel.text = displayedItem.ShortDescription;
        ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Buy);
        BuyButton.Label.text = displayedItem.Price.ToString();
        bool isMaxed = false;
        // Any item that isn't an AmmoAsset is checked against the booster cap. The regular Price
        // is shown here, not SalePrice.
        if (displayedItem is AmmoAsset)
        {
            isMaxed = MusiLocalUser.LocalUser.AmmoCount >= AmmoAsset.MaxAmmoCount;
        }
        else
        {
            isMaxed = MusiLocalUser.LocalUser.BoosterCount >= BoosterAsset.MaxBoosterCount;
        }
        if (isMaxed)
        {
            BuyButton.Label.text = Localization.Get(MaxValueKey);
        }
    }
    
    private void ShowShipInfo(int level, ref bool isLocked)
    {
        //SHIP INFO
        ShipAsset centeredShip = AssetManager.Current.GetItemById(CenteredItem.DisplayedItem.Id) as ShipAsset;
        bool hasShip = centeredShip.PlayerHas;
        if(hasShip)
        {
            ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Equip);

            // ShowButton has just reset the equip visuals. They are switched to the equipped look
            // only for the active ship.
            if(AssetManager.ActiveShip.Id == centeredShip.Id)
            {
                EquipButton.Label.text = Localization.Get("Equipped");
                EquipButton.Background.enabled = false;
                EquipButton.Equipped.enabled = true;
            }
        }
        else if(centeredShip.UnlockLevel < 0) // can only be bought via iap
            return;
        else if(centeredShip.UnlockLevel <= level) // can buy
        {
            ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Buy);
            BuyButton.Label.text = centeredShip.ForSale ? centeredShip.SalePrice.ToString() : centeredShip.Price.ToString();
        }
        else // locked
        {
            HideButtons();
            isLocked = true;
            LockedSpriteLabel.text = string.Format(Localization.Get(LevelLockedKey), centeredShip.UnlockLevel);
        }
    }

    private void ShowCrystalInfo()
    {
        CrystalAsset crystalAsset = CenteredItem.DisplayedItem as CrystalAsset;

        MiddleLabel.text = crystalAsset.Name;
        LeftLabel.text = string.Empty;
        RightLabel.text = string.Empty;

        ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Buy);
        BuyButton.Label.text = crystalAsset.DisplayedPrice;
    }
    
    private void ShowAddonInfo(ref bool isLocked, int level)
    {
        bool hasAddon = false;
        AddonAsset centeredAddon = AssetManager.Current.GetItemById(CenteredItem.DisplayedItem.Id) as AddonAsset;

        if(centeredAddon != null)
        {
            hasAddon = centeredAddon.PlayerHas;

            // The next tier is the item whose BaseItem is this addon's Id.
            AddonAsset activeAddon = AssetManager.ActiveAddon;

            //find the next tier if the player already has 
            Item nextAddonTier = AssetManager.Current.Items.FirstOrDefault(item => item is AddonAsset && item.BaseItem == centeredAddon.Id);

            // Owned with an unlocked next tier: the active addon gets an upgrade button priced at
            // the next tier, and an inactive one gets equip. Owned with no next tier, or one above
            // the player's level, takes the maxed branch.
            if(hasAddon)
            {
                //player had maxxed the item 
                if(nextAddonTier != null && nextAddonTier.UnlockLevel <= level)
                {
                    LeftLabel.text = centeredAddon.ShortDescription;
                    MiddleLabel.text = centeredAddon.Name;
                    RightLabel.text = string.Format(Localization.Get("*AmmoConsumed*"), centeredAddon.ChargesConsumedPerUse);

                    if(activeAddon != null && centeredAddon.Id == activeAddon.Id)
                    {
                        UpgradeButton.Label.text = nextAddonTier.Price.ToString();
                        UpgradeButton.SetCurrencyIndicatorOnButton(nextAddonTier.Currency);
                        UpgradeArrow.Play(true);
                        AddonAsset nextAddon = nextAddonTier as AddonAsset;
                        LeftLabel.text = nextAddonTier.ShortDescription;
                        if(nextAddon != null)
                            RightLabel.text = string.Format(Localization.Get("*AmmoConsumed*"), nextAddon.ChargesConsumedPerUse);

                        isLocked = nextAddonTier.UnlockLevel > level;
                        if(isLocked)
                        {
                            LockedSpriteLabel.text = string.Format(Localization.Get(LevelLockedKey), nextAddonTier.UnlockLevel);
                            HideButtons();
                        }
                        else
                            ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Upgrade);                
                    }
                    else
                    {
                        ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Equip);
                    }
                }
                else //player's maxxed
                {
                    LeftLabel.text = centeredAddon.ShortDescription;
                    RightLabel.text = string.Format(Localization.Get("*AmmoConsumed*"), centeredAddon.ChargesConsumedPerUse);
                    MiddleLabel.text = centeredAddon.Name;
                    UpgradeArrow.Play(false);
                    isLocked = false;
                    ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Equip);
                    if(activeAddon != null && centeredAddon.Id == activeAddon.Id)
                    {
                        EquipButton.Label.text = Localization.Get("Equipped"); 
                        EquipButton.Background.enabled = false;      
                        EquipButton.Equipped.enabled = true;
                    }
                }
            }
            else //player doesn't have it -> buy button, even if locked -> shows in the chain of buying
            {
                if(CenteredItem.DisplayedItem.UnlockLevel <= level)
                    ShowButton(StoreItemInteractionButton.StoreItemInteractionType.Buy);                               
                else
                {
                    HideButtons();
                    isLocked = true;
                    LockedSpriteLabel.text = string.Format(Localization.Get(LevelLockedKey), CenteredItem.DisplayedItem.UnlockLevel);
                }
                // The price is written even when the button is hidden by the level lock.
                BuyButton.Label.text = centeredAddon.Price.ToString();
                MiddleLabel.text = centeredAddon.Name;
                LeftLabel.text = centeredAddon.ShortDescription;
                RightLabel.text = string.Format(Localization.Get("*AmmoConsumed*"), centeredAddon.ChargesConsumedPerUse);
                UpgradeArrow.Play(false);
            }
        }
    }
          
    /// <summary>
    /// Prepare list for next gen by clearing out invisible items.
    /// </summary>
    public void ClearInvisibleItems()
    {
        // can't do shit.
        if(ListOfGameObjects == null || ListOfGameObjects.Length == 0)
            return;

        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            GameObject item = ListOfGameObjects[i];
            UIWidget widg = item.GetComponent<UIWidget>();
            // isVisible is read right after the widget is toggled. Items outside the clip area are
            // destroyed at once instead of being tweened out.
            widg.enabled = false;
            widg.enabled = true;            
            if (!widg.isVisible)
            {
                ListOfGameObjects[i] = null;
                Destroy(item);
            }                
        }

        ListOfGameObjects = ListOfGameObjects.Where(arg => arg != null).ToArray();
      
    }


    /// <summary>
    /// Populates the grid with the available items.
    /// </summary>
    IEnumerator CreateList()
    {
        // Input stays blocked until HandleTweenIn. The only early release is the return below for
        // when AllItems is null.
        MenuManager.Current.BlockInput(true);

        // On the first build this waits a frame, matching the frame Start keeps the anchor
        // enabled.
        if (!AnchorsInited)
        {
            yield return null;
            AnchorsInited = true;
        }


        // Menu is initting
        if (AllItems == null)
        {
            MenuManager.Current.BlockInput(false);
            yield break;
        }

        // Factor 1 and then reverse fades the top labels out. PrepareInfoAndButtons fades them
        // back in from 0.
        LeftLabelTween.tweenFactor = 1;
        RightLabelTween.tweenFactor = 1;
        MiddleLabelTween.tweenFactor = 1;
        LeftLabelTween.PlayReverse();
        RightLabelTween.PlayReverse();
        MiddleLabelTween.PlayReverse();

        HideButtons();
        Store.SetChargeCounter(false, null);
        ClearListOfItems();
        // The tween-out has already taken the old objects, and ListOfGameObjects is null here when
        // there were any.
        yield return null;

        //Only continue if we actually have any results
        CurrentItems = AllItems.Where(x => (x.StoreCategory == CurrentCategory && (x.PlayerHas || !x.IsHidden || x.ForSale))).ToList();
        if (currentCategory == StoreCategory.Addon)
        {
            CurrentItems = FilterOutAddons(CurrentItems);
        }
        else if (currentCategory == StoreCategory.Crystal)
        {
            CurrentItems = FilterOutIAPPackages(CurrentItems);

            // These values overwrite PositionInCategory on the shared Item objects. They decide
            // the order in the sort below: Id 63 first, then Id 31, then all others by price.
            foreach (var item in CurrentItems)
            {
                //Prioritize the packages ordering.
                if (item.Id == 31)
                {
                    item.PositionInCategory = 1;
                }
                else if (item.Id == 63)
                {
                    item.PositionInCategory = 0;
                }
                else
                {
                    item.PositionInCategory = 2;
                }
            }
        }


        if (CurrentItems == null || CurrentItems.Count == 0) // no items -> notice prefab & move out view
        {
            // A one-element array with the notice keeps the tween and anchor code, which index the
            // first and last entries, working with no items.
            ListOfGameObjects = new GameObject[1];
            ListOfGameObjects[0] = NGUITools.AddChild(Grid.gameObject, NoItemsNoticePrefab);
            ListOfGameObjects[0].SetActive(true);

            // The final true registers each handler as one-shot. It runs once when the fade-out
            // ends, and then the middle label fades in again with the error text.
            EventDelegate.Add(LeftLabelTween.onFinished, () => { LeftLabel.text = string.Empty; }, true);
            EventDelegate.Add(MiddleLabelTween.onFinished, () => { MiddleLabel.text = Localization.Get("Error"); MiddleLabelTween.PlayForward(); }, true);
            EventDelegate.Add(RightLabelTween.onFinished, () => { RightLabel.text = string.Empty; }, true);

            // Disallow drag, so we don't mess up.
            ScrollviewDragCollider.enabled = false;
            
            // The notice is pushed 2000 units to the right, the same shift CreateItemsInList
            // applies.
            Grid.transform.localPosition += new Vector3(2000, 0, 0);
        }
        // More than one item -> add items
        else
        {
            ListOfGameObjects = new GameObject[CurrentItems.Count];

            SortListByPositionAndPrice();

            CreateItemsInList();

            // Can drag
            ScrollviewDragCollider.enabled = true;
        }

        Grid.Reposition();
        GridAnchor.ForceUpdate();

        //Reset position
        View.transform.localPosition = Vector3.zero;
        View.panel.clipOffset = Vector2.zero;
        View.UpdatePosition();
        
        this.PlayTweenIn();
    }

    void CreateItemsInList()
    {
        // Reposition far away
        var far = Grid.transform.localPosition;
        // Items are built 2000 units off to the right, so nothing flashes at the centre before the
        // tween-in.
        far.x += 2000;
        Grid.transform.localPosition = far;

        for (int i = 0; i < CurrentItems.Count; i++)
        {
            //Create container
            Transform t = NGUITools.AddChild(Grid.gameObject, Prefab).transform;
            ListOfGameObjects[i] = t.gameObject;
            t.parent = Grid.transform;
            t.gameObject.SetActive(true);
                
            //Create item inside
            GameObject go = GameObject.Instantiate(CurrentItems[i].StorePrefab);
            StoreDisplayItem sdi = t.GetComponent<StoreDisplayItem>();
            sdi.DisplayedItem = CurrentItems[i];
            sdi.DisplayedItemGameObject = go;

            //Make the item set itself up
            Item itm = sdi.DisplayedItemGameObject.GetComponentInChildren<Item>();
            if(itm != null)
            {
                // Every new item starts uncentered. HandleOnCentered later marks only the centered
                // one.
                itm.HandleOnCenterChange(false);
            }
            //Make the scaler set the itself up
            ScrollViewDistanceScale scale = t.GetComponent<ScrollViewDistanceScale>();
            if(scale != null)
            {
                scale.ScrollView = View;
                
                scale.enabled = true;
            }
            //Parent & scale
            go.transform.parent = sdi.ParentContainer.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
        }
    }
    
    void UpdateScalers()
    {
        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            ScrollViewDistanceScale curscale = ListOfGameObjects[i].GetComponentInChildren<ScrollViewDistanceScale>();
            if (curscale != null)
                curscale.Update();
        }
    }

    /// <summary>
    /// After a few frames for the contents to refresh, tweens it in.
    /// </summary>
    public void PlayTweenIn()
    {    
        // Prepare container for tween, set size so the preparation works consistently no matter how many items there are.
        TweenInContainer.gameObject.SetActive(true);
        View.enabled = false;
        // The container is stretched from the first item to the last. SetAnchor(null) below then
        // detaches it, so it keeps that size while the items are reparented into it. Needs at
        // least one entry; the no-items notice provides that.
        TweenInContainer.SetAnchor(ListOfGameObjects[0], 0, 0, 0, 0);
        TweenInContainer.rightAnchor.target = ListOfGameObjects[ListOfGameObjects.Length-1].transform;
        TweenInContainer.rightAnchor.absolute = 0;
        TweenInContainer.rightAnchor.relative = 1;
        TweenInContainer.pivot = UIWidget.Pivot.Left;
        TweenInContainer.ResetAnchors();
        TweenInContainer.UpdateAnchors();
        
        TweenInContainer.SetAnchor((Transform)null);
        
        
        // Add to tween container
        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            GameObject go = ListOfGameObjects[i];
            go.transform.parent = TweenInContainer.transform;
        }

        // Get & Set tween start pos.
        TweenPosition tweenIn = TweenInContainer.GetComponent<TweenPosition>();
        Vector2 currentSize = new Vector2(GetComponent<UIWidget>().width, GetComponent<UIWidget>().height);
        UIWidget originalWidget = Prefab.GetComponent<UIWidget>();
        // The tween starts one full widget width to the right, so the items slide in from
        // off-screen.
        tweenIn.from = new Vector3(currentSize.x, Grid.transform.localPosition.y, 0);
        

        //the item on the left side of center shouldn't be clipped
        float centeringOffset = GetCenteringOffset();
        // Lands the first item's centre in the middle of this widget, minus the centering offset.
        // Example: width 1000, prefab width 200, offset 0 gives x = 500 - 100 = 400. With the
        // target at index 2 and cellWidth 250, x = 400 - 500 = -100.
        tweenIn.to = new Vector3((currentSize.x / 2) - ((originalWidget.width / 2f) + centeringOffset), Grid.transform.localPosition.y, 0);


        //if the out tween will happen in parallel, sync the tween timing.
        TweenPosition tweenOut = TweenOutContainer.GetComponent<TweenPosition>();
        float tweenOutDist = Mathf.Abs(tweenOut.from.x - tweenOut.to.x);
        float dist = Mathf.Abs(tweenIn.from.x - tweenIn.to.x);

        //no actice outtween
        if (!TweenOutContainer.gameObject.activeSelf) 
        {
            // Both branches copy the tween-out duration, so in and out slides take the same time.
            // When the outgoing container is still at or past the right edge, the new items start
            // from where it currently is.
            tweenIn.duration = tweenOut.duration;
        }
        else if (TweenOutContainer.transform.localPosition.x >= currentSize.x)
        {
            tweenIn.transform.localPosition = TweenOutContainer.transform.localPosition;
            tweenIn.from = tweenIn.transform.localPosition;
            tweenIn.duration = tweenOut.duration;
        }
        
        // Do it.    
        Utils.ActuallyResetToBeginning(tweenIn, true);
        EventDelegate.Add(tweenIn.onFinished, HandleTweenIn, true);
        tweenIn.Play(true);

        // Scalers are updated right after reparenting so item scale matches the new positions on
        // the first tweened frame.
        UpdateScalers();
    }


    /// <summary>
    /// Ugly and inconvenient, but necessary to look pretty AND functional.
    /// Moves the correct item to the center, THEN adds the clipping.
    /// Otherwise the items slide off the panel for a quick moment.
    /// </summary>
    private float GetCenteringOffset()
    {
        float offset = 0;

        if (CurrentItems == null || CurrentItems.Count == 0) return offset;



        // Initted through the store category screen.
        if (StoreScreen.ItemToCenterOn != null)
        {
            // A requested item from another category gives 0. It does not fall back to the active
            // ship or addon. A requested item that is not found in this category does fall through
            // to that search.
            if (StoreScreen.ItemToCenterOn.StoreCategory != currentCategory)
                return offset;            

            for (int i = 0; i < ListOfGameObjects.Length; i++)
            {
                StoreDisplayItem sdi = ListOfGameObjects[i].GetComponentInChildren<StoreDisplayItem>();
                if (sdi.DisplayedItem.Id == StoreScreen.ItemToCenterOn.Id)
                {
                    // Offset is the target's index times cellWidth. Example: index 3 with
                    // cellWidth 300 gives 900.
                    return i * Grid.cellWidth;
                }
            }
        }

        // Only ship and addon lists centre on the equipped item. Other categories start at the
        // first item.
        if(currentCategory == StoreCategory.Ship || currentCategory == StoreCategory.Addon)
        {
            for (int i = 0; i < ListOfGameObjects.Length; i++)
            {
                StoreDisplayItem sdi = ListOfGameObjects[i].GetComponentInChildren<StoreDisplayItem>();
                if ((AssetManager.ActiveShip != null && sdi.DisplayedItem.Id == AssetManager.ActiveShip.Id) || (AssetManager.ActiveAddon != null && sdi.DisplayedItem.Id == AssetManager.ActiveAddon.Id))
                {
                    offset = i * Grid.cellWidth;
                    break;
                }
            }
        }

        return offset;
    }

    void HandleTweenIn()
    {
        MenuManager.Current.BlockInput(false);
        
        // Move items back into scrollview container, and reset positions
        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            ListOfGameObjects[i].transform.parent = Grid.transform;
            
        }

        TweenInContainer.gameObject.SetActive(false);
        View.transform.localPosition = Vector3.zero;
        View.panel.clipOffset = Vector2.zero;      
        Grid.Reposition();
        GridAnchor.ForceUpdate();
        

        View.ResetPosition();
        View.UpdatePosition();

        
        // Enable drag
        View.enabled = true;

        // Centering offset to make item appear on the view
        View.transform.localPosition = new Vector3(-GetCenteringOffset(), View.transform.localPosition.y, View.transform.localPosition.z);

        // Cleared only after GetCenteringOffset has read it on the line above. If these two lines
        // were swapped, the requested item would be lost and the view would fall back to the
        // active ship or addon.
        StoreScreen.ItemToCenterOn = null;

        // The panel is updated so the shifted position is applied before Recenter. Recenter then
        // snaps to the item nearest the new centre and fires HandleOnCentered.
        View.panel.Update();
        Centerer.Recenter();
    }


    /// <summary>
    /// Prepares the contents via tween, then after a few frames the actual items are destroyed.
    /// </summary>
    public void PlayTweenOut()
    {
        // Requires a non-empty ListOfGameObjects, because both ends are indexed. The array is set
        // to null once the tween starts. The old objects then exist only as children of
        // TweenOutContainer until onFinished destroys them.
        View.enabled = false;
        TweenOutContainer.gameObject.SetActive(true);

        TweenOutContainer.SetAnchor(ListOfGameObjects[0], 0, 0, 0, 0);
        TweenOutContainer.leftAnchor.target = ListOfGameObjects[0].transform;
        TweenOutContainer.leftAnchor.absolute = 0;
        // The left edge is anchored at the middle of the first item rather than its left edge.
        TweenOutContainer.leftAnchor.relative = 0.5f;
        TweenOutContainer.rightAnchor.target = ListOfGameObjects[ListOfGameObjects.Length-1].transform;
        TweenOutContainer.rightAnchor.absolute = 0;
        TweenOutContainer.rightAnchor.relative = 1;
        TweenOutContainer.ResetAnchors();
        TweenOutContainer.UpdateAnchors();

        TweenOutContainer.SetAnchor((Transform)null);

        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            ListOfGameObjects[i].transform.parent = TweenOutContainer.transform;
        }       

        // The world position is saved before the view is reset and restored afterwards. The
        // outgoing items therefore stay where the player saw them instead of jumping with the
        // view.
        Vector3 tempWorld = TweenOutContainer.transform.position;

        // Temp disallow any dragging.
        View.DisableSpring();
        
        View.transform.localPosition = Vector3.zero;
        View.panel.clipOffset = Vector2.zero;      
        View.ResetPosition();
        View.UpdatePosition();
        
        TweenOutContainer.transform.position = tempWorld;
        
        // Slides to local x 0 while keeping the current height.
        Vector3 to = new Vector3(0, TweenOutContainer.transform.localPosition.y, 0);

        TweenPosition twPos = TweenOutContainer.GetComponent<TweenPosition>();
        twPos.from = TweenOutContainer.transform.localPosition;
        twPos.to = to;
        Utils.ActuallyResetToBeginning(twPos, false);
        twPos.Play(true);


        // Reset so we don't call it when the new list is built.
        ListOfGameObjects = null;


        // Reset all items once fully out.
        EventDelegate.Add(twPos.onFinished, () => {
            // Destroy items
            Utils.DestroyChildren(twPos.transform);
            TweenOutContainer.gameObject.SetActive(false);
        }, true);
        

    }
    /// <summary>
    /// Useful when starting class.
    /// </summary>
    public void ClearListOfItemsImmediate()
    {
        // can't do shit.
        if(ListOfGameObjects == null || ListOfGameObjects.Length == 0)
            return;

        for (int i = 0; i < ListOfGameObjects.Length; i++)
        {
            GameObject item = ListOfGameObjects[i];
            Destroy(item);         
        }

        ListOfGameObjects = null;
        CenteredItem = null;
    }

    public void RevertControls()
    {
        LeftLabel.text = string.Empty;
        MiddleLabel.text = string.Empty;
        RightLabel.text = string.Empty;
        
        HideButtons();
        Store.SetChargeCounter(false, null);
    }

    /// <summary>
    /// Checks to make sure the item list is populated, then prepares items for cleanup.
    /// </summary>
    void ClearListOfItems()
    {
        // can't do shit.
        if(ListOfGameObjects == null || ListOfGameObjects.Length == 0)
        {
            CenteredItem = null;
            return;
        }
        
        // Released in HandleTweenIn once the new list has tweened in.
        MenuManager.Current.BlockInput(true);
        
        ClearInvisibleItems();
        TweenOutContainer.gameObject.SetActive(true);
        ListOfGameObjects = ListOfGameObjects.Where(arg => arg != null).ToArray();
   


        PlayTweenOut();
        
        CenteredItem = null;
    }

    /// <summary>
    /// Fairly inconsistent sorting, but for our purposes it's fine.
    /// </summary>
    void SortListByPositionAndPrice()
    {
        // List.Sort is unstable. Items with equal position and price come out in no guaranteed
        // order.
        CurrentItems.Sort((x, y) => {
            if (x.PositionInCategory != y.PositionInCategory) 
            {
                return x.PositionInCategory.CompareTo(y.PositionInCategory);
            }
            return x.Price.CompareTo(y.Price);
        });
    }

    /// <summary>
    /// Reduces the given list to the addon tiers that should be displayed.
    /// </summary>
    /// <param name="listOfItems">The list with addons.</param>
    /// <returns>The addon tiers to display.</returns>
    List<Item> FilterOutAddons(List<Item> listOfItems)
    {
        // A null input gives null back, and CreateList then shows the no-items notice.
        if (listOfItems == null)
            return null;

        //remove everything that isn't an addon from the original item list
        listOfItems.RemoveAll(item => !(item is AddonAsset));
        
        //create a List for each addon of different addon tier
        Item[] baseAddonTiers = listOfItems.Where(addon => addon as AddonAsset != null && addon.BaseItem == -1).ToArray();
        
        // RemoveAll above has already changed the caller's list in place. This only rebinds the
        // local name, so the result must be taken from the return value.
        listOfItems = new List<Item>();

        // For each found base addon, add only one to the final list of
        for (int i = 0; i < baseAddonTiers.Length; i++)
        {
            // Items whose BaseItem is -1 start a tier chain. Each chain contributes exactly one
            // entry, or none if GetAllTiersForAddon returns an empty list. A single-tier chain
            // keeps its only tier because of the Count == 1 check below.
            List<AddonAsset> tiers = AssetManager.Current.GetAllTiersForAddon(baseAddonTiers[i] as AddonAsset);

            bool haveReachedNonOwnedAddons = false;
            int tierIndex;

            // Walks tier pairs and nulls each tier whose successor is owned. It stops at the first
            // successor that isn't owned, and tierIndex then points at that successor. Example:
            // with four tiers and t0 and t1 owned, t0 is nulled, the loop breaks with tierIndex 2,
            // and t1 is what remains. With none owned, only t0 remains.
            for (tierIndex = 0; tierIndex < tiers.Count - 1; tierIndex++)
            {
                if(tiers[tierIndex + 1].PlayerHas)
                {
                    haveReachedNonOwnedAddons = true;
                    tiers[tierIndex] = null;
                }
                else
                {
                    tierIndex += 1;
                    haveReachedNonOwnedAddons = false;
                    break;
                }
                    
            }

            // there only was one Item to start with
            if(tiers.Count == 1)
                haveReachedNonOwnedAddons = true;

            // Runs only when the walk stopped at an unowned successor. That tier and every later
            // one are nulled. When every successor is owned, the loop ends with the flag true and
            // the last tier stays. With all four owned, only t3 is shown.
            if(!haveReachedNonOwnedAddons)
            {
                for(; tierIndex < tiers.Count; tierIndex++)
                {
                    tiers[tierIndex] = null;
                }
            }

            //add each addon where it is not null
            for(int j = 0; j < tiers.Count; j++)
            {
                if (tiers[j] != null)
                    listOfItems.Add(tiers[j]);
            }

        }    
        return listOfItems;
    }

    List<Item> FilterOutIAPPackages(List<Item> inputList)
    {
        List<Item> listWithoutIAPPackages = null;

        if(inputList != null)
        {
            listWithoutIAPPackages = new List<Item>();
            foreach(Item item in inputList)
            {
                CrystalAsset curCrystalAsset = item as CrystalAsset;
                if(curCrystalAsset != null && curCrystalAsset.IsDisplayable)
                {
                    listWithoutIAPPackages.Add(curCrystalAsset);
                }
            }
        }

        return listWithoutIAPPackages;
    }

    /// <summary>
    /// Buys the item that the Centerer thinks is selected.
    /// </summary>
    public void Purchase()
    {
        Item selected = CenteredItem.DisplayedItem;

        // Whether this is an upgrade is decided by which button is showing, not by the item
        // itself.
        bool isUpgradePurchase = CurrentButton == UpgradeButton;

        // Actually get the item we need for upgrading. Addons only.
        if (isUpgradePurchase)
        {
            var tmp = AssetManager.Current.FindNextAddonFor(selected);
            // An upgrade buys the next tier, not the centered item. Throws when there is no
            // further tier.
            if (null != tmp) selected = tmp;
            else throw new Exception("This addon has no more tiers to unlock, yet the user tried to upgrade it.");
        }

        // Input is released after any result. On success this happens after the purchase handlers
        // have run. Results not listed below show no popup.
        MenuManager.Current.BlockInput(true);
        selected.Buy(result =>
        {
            switch (result)
            {
                case PurchaseResult.NetworkOffline:
                    PopupBinder.Create("Error", "NoInternet", true);
                    break;
                case PurchaseResult.MaxAdWatchReached:
                    PopupBinder.Create(MaxAdWatchReachedPopupTitle, MaxAdWatchReachedPopupMessage, true);
                    break;
                case PurchaseResult.ItemMaxedOut:
                    PopupBinder.Create(ItemMaxPopupTitle, ItemMaxPopupMessage, true);
                    break;
                case PurchaseResult.NotUnlocked:
                    PopupBinder.Create("Error", "NotUnlocked", true);
                    break;
                case PurchaseResult.NotEnoughtMoney:
                    NoMoneyPopup(selected.Currency);
                    break;
                case PurchaseResult.AdWatchFailed:
                    PopupBinder.Create(StoreAdWatchFailedTitle, StoreAdWatchFailedMessage, true);
                    break;
                case PurchaseResult.IAPError:
                    PopupBinder.Create(IAPERRORTITLEKEY, IAPERRORMESSAGEKEY, true);
                    break;
                case PurchaseResult.Success:
                {
                    if (isUpgradePurchase)
                    {
                        HandleUpgradePurchase();
                    }
                    else
                    {
                        HandlePurchase();
                    }
                    PlayAudio.Current.Play(Sound.ItemPurchaseSound);
                    break;
                }
            }

            MenuManager.Current.BlockInput(false);
        });
        
    }

    /// <summary>
    /// Handles the end of a succesful addon purchase.
    /// </summary>
    void HandleUpgradePurchase()
    {
        //Some defines
        Transform holder = Centerer.centeredObject.transform;
        AddonAsset newAddon = AssetManager.Current.FindNextAddonFor(CenteredItem.DisplayedItem);
        
        int index = -1;
        // CenteredItem's item is matched by reference. If it is not found, CurrentItems is left
        // unchanged, but the display is still replaced.
        for (int i = 0; i < CurrentItems.Count; i++)
        {
            if (CurrentItems[i] == CenteredItem.DisplayedItem)
            {
                index = i;
                break;
            }
        }

        //We're doing no error correction. if this doesn't work, something is wrong
        Destroy(CenteredItem.DisplayedItemGameObject);

        LockedSprite.gameObject.SetActive(false);
        
        //Update the local lists with the new addon
        if (index != -1)
            CurrentItems[index] = newAddon;
        
        //Instantiate a new item
        GameObject go = GameObject.Instantiate(newAddon.StorePrefab);
        // The same StoreDisplayItem container is reused, so the grid position and centering don't
        // change.
        CenteredItem.DisplayedItem = newAddon;
        CenteredItem.DisplayedItemGameObject = go;
        go.transform.parent = CenteredItem.ParentContainer.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        PlayAudio.Current.Play(Sound.ItemPurchaseSound);

        //Provide a frame of leeway for the new mesh to process.
        Work.Do(FinishUpgrade(), true);
    }

    IEnumerator FinishUpgrade()
    {
        // Equip runs one frame later, after the new store prefab has been set up.
        yield return null;
        
        Equip();
        yield break;
    }

    /// <summary>
    /// "Equips" the centered item. Only works on ships and addons.
    /// Updates the UI buttons.
    /// </summary>
    public void Equip()
    {
        //What we do here depends on what we're working with.
        AddonAsset addon = CenteredItem.DisplayedItem as AddonAsset;
        ShipAsset ship = CenteredItem.DisplayedItem as ShipAsset;

        // The instance is looked up again by Id rather than taking the displayed object.
        if (addon != null)
            AssetManager.ActiveAddon = AssetManager.Current.GetItemById(addon.Id) as AddonAsset;
        else if (ship != null)
            AssetManager.ActiveShip = AssetManager.Current.GetItemById(ship.Id) as ShipAsset;

        // -1 is sent as the addon Id when no addon is active. ActiveShip must not be null at this
        // point.
        var newAddonId = AssetManager.ActiveAddon == null ? -1 : AssetManager.ActiveAddon.Id;

        LockedSprite.gameObject.SetActive(false);

        // HandleOnCentered afterwards rebuilds labels and buttons for the new equipped state.
        WebService.ModifyActiveSetup(AssetManager.ActiveShip.Id, newAddonId);
        HandleOnCentered(Centerer.centeredObject);
        
    }

    void HandlePurchase()
    {
        // Handle these items as equips
        if (CenteredItem.DisplayedItem is AddonAsset || CenteredItem.DisplayedItem is ShipAsset)
            Equip();
        else
        {
            // IAP was purchased
            if (CenteredItem.DisplayedItem.Currency == AssetCurrency.RealMoney)
            {
                // Only items other than addons and ships reach this point. A real-money purchase
                // marks the player as having bought an IAP in the ad configuration.
                AdManager.Current.CurrentConfigurations.HasPurchasedIAP = true;
            }
        }

        PlayAudio.Current.Play(Sound.ItemPurchaseSound);
        HandleOnCentered(Centerer.centeredObject);
    }

    /// <summary>
    /// Shows the correct popup for the respective currency.
    /// </summary>
    void NoMoneyPopup(AssetCurrency currency)
    {
        Work.Do(NoMoneyPopupE(currency), true);
    }

    /// <summary>
    /// Asks back what the player wants to do with his / her credit card
    /// </summary>
    IEnumerator NoMoneyPopupE(AssetCurrency currency)
    {
        string title; 
        string message;
        string[] buttons;
        if (currency == AssetCurrency.Coin)
        {
            title = Localization.Get("NotEnoughCoins");
            message = Localization.Get("NotEnoughCoinsMessage");
            buttons = new string[] { Localization.Get("Ok") };
        }
        else
        {
            title = Localization.Get("*NotEnoughCrystals*");
            message = Localization.Get("*BuyCrystals*");
            buttons = new string[] { Localization.Get("Ok"), Localization.Get("No") };
        }
        // Coins get a single OK popup. Every other currency gets a two-button dialogue, but only
        // Crystal acts on "Ok" by switching to the crystal category.
        if (buttons.Length == 1)
        {
            PopupBinder.Create(title, message, true);
        }
        else
        {
            EventHandler yesHandler = delegate (System.Object sender, EventArgs e) 
            {
                if (currency == AssetCurrency.Crystal)
                {
                    Store.SwitchToCategory(StoreCategory.Crystal);
                }
            };
            Popup popup = PopupBinder.CreateDialogue(title, message, "Ok", "No", yesHandler, null, true);
        }
        yield break;
    }
}
