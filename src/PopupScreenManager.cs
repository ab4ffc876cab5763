/*
 * Decides whether to show store, reward, like, donation or seasonal popups at fixed points of the
 * game flow and hands the chosen items to PopupScreenBinding.Current. Candidate items come from
 * AssetManager.Current.Items and are filtered by network status, player level, currency balance
 * and ownership. One candidate is then picked: the cheapest, the most expensive, or one at random.
 * Chance-based offers go through Roll, which also checks a cooldown; the booster, music-info and
 * main-menu paths record the round and set noPopupUntil when they show something. Item popups
 * share the popupItems list, filling it just before a Create call and clearing it afterwards.
 */
using System;
using System.Collections.Generic;
using LinqHack;
using MusicEngine;
using MeldeNor.Advertisement;
using MeldeNor.Networking;
using UnityEngine;
using Random = System.Random;

internal class PopupScreenManager : MonoBehaviour
{
    /// <summary>
    /// Length of the cooldown that shown offers set through noPopupUntil.
    /// </summary>
    public int WaitUntilNextPopupInMinutes = 3;
    public static PopupScreenManager Current;

    /// <summary>
    /// Percent chances for Roll. A value of 30 succeeds when the 0–99 draw is below 30; 0 never
    /// succeeds, and 100 or more always does, cooldown permitting.
    /// </summary>
    public int LikeChance;
    public int BoosterChance;
    public int MainMenuChance;
    public int MusicInfoChance;
    /// <summary>
    /// Ammo counts as low below this many uses of the active addon.
    /// </summary>
    public int LowAmmoMultiplier;

    /// <summary>
    /// Delay passed to Work.Delay before the runway popup is created.
    /// </summary>
    public float RunWayDisplayOffset;
    /// <summary>
    /// Round of the last offer shown; Roll refuses another in the same or an earlier round.
    /// </summary>
    private int lastRoundWithAds;
    /// <summary>
    /// Rolled offers are blocked until this time. MinValue means no time cooldown.
    /// </summary>
    private DateTime noPopupUntil = DateTime.MinValue;

    /// <summary>
    /// Shared buffer for PopupScreenBinding.Current.Create; each builder fills it, creates the
    /// popup and clears it.
    /// </summary>
    private readonly List<Item> popupItems = new List<Item>();
    private readonly Random RGenerator = new Random();
    /// <summary>
    /// Items already offered by the music-info and main-menu popups; those filters skip them for
    /// the lifetime of this component.
    /// </summary>
    private List<Item> shownPromotedItems = new List<Item>();

    /// <summary>
    /// Run when the runway or donation flow ends without scheduling a popup.
    /// </summary>
    public List<EventDelegate> OnFinished = new List<EventDelegate>();

    private List<Item> ItemList
    {
        get { return AssetManager.Current.Items; }
    }

    private void Awake()
    {
        PopupScreenManager.Current = this;
    }

    private void OnDestroy()
    {
        PopupScreenManager.Current = null;
    }


    /// <summary>
    /// Pausing clears only the time cooldown; the round check in Roll still applies after resuming.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            noPopupUntil = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Promotes the most expensive item that unlocks exactly at the player's level and is neither
    /// owned nor hidden, as a GoToStore popup. Nothing happens offline, before items load, or when
    /// no such item exists.
    /// </summary>
    public void CreateUnlockScreen()
    {
        if (NetworkController.Current.Status == NetworkStatus.Online)
        {
            if (AssetManager.Current.ItemsLoaded)
            {
                var locUs = MusiLocalUser.LocalUser;
                int userLvl = MusiLocalUser.LocalUser.Level;
                var unlockItems = AssetManager.Current.Items.Where((arg) => arg.UnlockLevel == userLvl && !arg.PlayerHas && !arg.IsHidden);
                if (unlockItems != null && (unlockItems.ToArray().Length > 0))
                {
                    int iToProm = 0;
                    // The strict comparison keeps the first of several equal prices. For example,
                    // prices 50, 80, 80 select index 1.
                    for (int i = 1; i < unlockItems.ToArray().Length; i++)
                    {
                        if (unlockItems.ToArray()[i].Price > unlockItems.ToArray()[iToProm].Price)
                        {
                            iToProm = i;
                        }
                    }
                    popupItems.Add(unlockItems.ToArray()[iToProm]);
                    PopupScreenBinding.Current.Create(popupItems, true, PopupScreenType.GoToStore);
                    popupItems.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Requires online status and a completed tutorial quest. Low ammo takes priority; otherwise a
    /// rolled booster offer needs finished first startup, no boosters held and an affordable
    /// booster.
    /// </summary>
    public void CreatePopupAtRunway()
    {
        if (NetworkController.Current.Status == NetworkStatus.Online)
        {
            if (Settings.Tutorial.TutorialQuest)
            {
                MusiLocalUser locUs = MusiLocalUser.LocalUser;
                // Example: LowAmmoMultiplier 3 and an addon using 2 charges per use make any count
                // below 6 low. With no active addon, ammo is never low.
                bool LowAmmo = AssetManager.ActiveAddon != null ? locUs.AmmoCount < LowAmmoMultiplier*AssetManager.ActiveAddon.ChargesConsumedPerUse : false;
                if (LowAmmo && AssetManager.ActiveAddon != null && AssetManager.Current.ItemsLoaded)
                {
                    var ammoItems = ItemList.Where((arg) => arg.Category == AssetCategory.Ammo && arg.CanBuyWithAd);
                    if (ammoItems != null && (ammoItems.ToArray().Length > 0))
                    {
                        int iToProm = 0;
                        for (int i = 1; i < ammoItems.ToArray().Length; i++)
                        {
                            if (ammoItems.ToArray()[i].Price < ammoItems.ToArray()[iToProm].Price)
                            {
                                iToProm = i;
                            }
                        }

                        popupItems.Add(ammoItems.ToArray()[iToProm]);
                        // The ad popup is chosen when the cheapest ammo costs more coins than the
                        // player has; otherwise the ammo is offered for purchase. This branch
                        // skips Roll and sets no cooldown.
                        Work.Do(StartRewardPopupScreen(ammoItems.ToArray()[iToProm].Price > locUs.CoinCount), true);
                    }
                    else
                    {
                        // Every branch that schedules no popup runs OnFinished at once so the
                        // caller's flow continues.
                        EventDelegate.Execute(OnFinished);
                    }
                }
                else if (Roll(BoosterChance) && AssetManager.Current.ItemsLoaded && !Settings.Tutorial.FirstStartup && MusiLocalUser.LocalUser.BoosterCount <= 0)
                {
                    // Only boosters the player can pay for are candidates; the cheapest is offered
                    // and the cooldown starts.
                    var boosterItems = ItemList.Where((arg) => arg.Category == AssetCategory.Booster && HaveEnoughMoney(arg));
                    if (boosterItems != null && (boosterItems.ToArray().Length > 0))
                    {
                        int iToProm = 0;
                        for (int i = 1; i < boosterItems.ToArray().Length; i++)
                        {
                            if (boosterItems.ToArray()[i].Price < boosterItems.ToArray()[iToProm].Price)
                            {
                                iToProm = i;
                            }
                        }

                        popupItems.Add(boosterItems.ToArray()[iToProm]);
                        Work.Do(StartRewardPopupScreen(false), true);
                        lastRoundWithAds = RoundCounter.Current.ActualRound;
                        noPopupUntil = DateTime.Now.AddMinutes(WaitUntilNextPopupInMinutes);
                    }
                    else
                    {
                        EventDelegate.Execute(OnFinished);
                    }
                }
                else
                {
                    EventDelegate.Execute(OnFinished);
                }
            }
            else EventDelegate.Execute(OnFinished);
        }
        else EventDelegate.Execute(OnFinished);
    }

    /// <summary>
    /// popupItems stays filled during the delay and is cleared only at the end, so any builder
    /// running meanwhile works on the same list. If the player went offline during the wait, the ad
    /// popup is skipped but the list is still cleared.
    /// </summary>
    private System.Collections.IEnumerator StartRewardPopupScreen(bool watchAd)
    {
        yield return Work.Delay(RunWayDisplayOffset);
        if (watchAd)
        {
            if (NetworkController.Current.Status == NetworkStatus.Online)
            {
                PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.WatchAd);
            }
        }
        else
        {
            PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.BuyOnScreen);
        }

        popupItems.Clear();
    }

    /// <summary>
    /// Tries three candidate sets in order and shows at most one random pick, only after a
    /// successful Roll, once items are loaded, and while online.
    /// </summary>
    public void CreatePopupAtMusicInfo()
    {
        if (Roll(MusicInfoChance) && AssetManager.Current.ItemsLoaded && NetworkController.Current.Status == NetworkStatus.Online)
        {
            MusiLocalUser locUs = MusiLocalUser.LocalUser;
            int userLvl = MusiLocalUser.LocalUser.Level;

            // First choice: for-sale items not yet offered, unlocked, affordable and not owned.
            // The pick is remembered in shownPromotedItems.
            var interestingItems = ItemList.Where((arg) => arg.ForSale && !Contains(shownPromotedItems, arg) && arg.UnlockLevel <= userLvl && HaveEnoughMoney(arg) && !arg.PlayerHas);

            bool IAPs = AdManager.Current.CurrentConfigurations.HasPurchasedIAP;
            if (interestingItems != null && (interestingItems.ToArray().Length > 0))
            {
                // Next(0, n) returns 0 to n-1, so every candidate is equally likely.
                int iToProm = RGenerator.Next(0, interestingItems.ToArray().Length);
                shownPromotedItems.Add(interestingItems.ToArray()[iToProm]);
                popupItems.Add(interestingItems.ToArray()[iToProm]);
                PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.BuyOnScreen);
                lastRoundWithAds = RoundCounter.Current.ActualRound;
                noPopupUntil = DateTime.Now.AddMinutes(WaitUntilNextPopupInMinutes);
                popupItems.Clear();
            }
            else if (AssetManager.ActiveAddon == null && !IAPs)
            {
                // Second choice, used only with no active addon and no in-app purchase: a random
                // affordable, unowned, visible addon whose base item is -1 or owned. If none
                // qualifies, nothing is shown.
                var addonItems = ItemList.Where((arg) => arg.Category == AssetCategory.Addon && HaveEnoughMoney(arg) && ReachableAddon(arg) && !arg.PlayerHas && !arg.IsHidden);
                if (addonItems != null && (addonItems.ToArray().Length > 0))
                {
                    int iToProm = RGenerator.Next(0, addonItems.ToArray().Length);
                    popupItems.Add(addonItems.ToArray()[iToProm]);
                    PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.BuyOnScreen);
                    lastRoundWithAds = RoundCounter.Current.ActualRound;
                    noPopupUntil = DateTime.Now.AddMinutes(WaitUntilNextPopupInMinutes);
                    popupItems.Clear();
                }
            }
            else
            {
                // The third choice applies when an addon is active; players with an in-app
                // purchase get nothing here.
                if (IAPs) return;

                // Displayable admits only addons and ships, so candidates are unlocked,
                // affordable, unowned, visible ships or reachable addons.
                Func<Item, bool> selector = (Item arg) => arg.UnlockLevel <= userLvl && Displayable(arg) && (ReachableAddon(arg) || arg.Category != AssetCategory.Addon) && HaveEnoughMoney(arg) && !arg.PlayerHas && !arg.IsHidden && !(arg.Category == AssetCategory.Crystal);
                var items = ItemList.Where(selector);
                if (items != null && (items.ToArray().Length > 0))
                {
                    int iToProm = RGenerator.Next(0, items.ToArray().Length);
                    popupItems.Add(items.ToArray()[iToProm]);
                    PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.BuyOnScreen);
                    lastRoundWithAds = RoundCounter.Current.ActualRound;
                    noPopupUntil = DateTime.Now.AddMinutes(WaitUntilNextPopupInMinutes);
                    popupItems.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Until the like screen has been shown, only the like popup is considered. It rolls LikeChance
    /// without the cooldown and needs level 5 or above, online status and no like yet. After that,
    /// a MainMenuChance roll with the cooldown promotes an item under the music-info first-choice
    /// rules.
    /// </summary>
    public void CreatePopupAtMainMenu()
    {
        if (Settings.LikeScreenShown == false)
        {
            bool canShow = NetworkController.Current.Status == NetworkStatus.Online;
            bool displayFacebookPopup = Roll(LikeChance, true);

            Utils.Printf("Facebook popup: show chance:{0}, online:{1}, already liked:{2}, cancelled:{3}, level:{4}", displayFacebookPopup, canShow, MusiLocalUser.LocalUser.Liked, Settings.LikeScreenShown, MusiLocalUser.LocalUser.Level);

            if (displayFacebookPopup && (MusiLocalUser.LocalUser.Liked == false) && canShow && MusiLocalUser.LocalUser.Level >= 5)
            {
                PopupScreenBinding.Current.CreateFBPopup();
            }
        }
        else if (Roll(MainMenuChance, false) && AssetManager.Current.ItemsLoaded && NetworkController.Current.Status == NetworkStatus.Online)
        {
            var interestingItems = ItemList.Where((arg) =>
                                                  arg.ForSale == true &&
                                                  !Contains(shownPromotedItems, arg) &&
                                                  HaveEnoughMoney(arg) &&
                                                  !arg.PlayerHas &&
                                                  arg.UnlockLevel <= MusiLocalUser.LocalUser.Level);

            if (interestingItems != null && (interestingItems.ToArray().Length > 0))
            {
                int iToProm = RGenerator.Next(0, interestingItems.ToArray().Length);
                shownPromotedItems.Add(interestingItems.ToArray()[iToProm]);
                popupItems.Add(interestingItems.ToArray()[iToProm]);
                PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.BuyOnScreen);
                lastRoundWithAds = RoundCounter.Current.ActualRound;
                noPopupUntil = DateTime.Now.AddMinutes(WaitUntilNextPopupInMinutes);
                popupItems.Clear();
            }
        }
    }

    /// <summary>
    /// Offers the first visible crystal item whose ItemParam is CrystalType.Basic as a
    /// real-currency popup with a localized description. This needs loaded items, online status and
    /// no in-app purchase; every other case runs OnFinished.
    /// </summary>
    public void CreateDonatingPopup()
    {
        if (AssetManager.Current.ItemsLoaded && NetworkController.Current.Status == NetworkStatus.Online && !AdManager.Current.CurrentConfigurations.HasPurchasedIAP)
        {
            var itemList = ItemList.Where
                (
                    (arg) => arg.Category == AssetCategory.Crystal && (CrystalType)arg.ItemParam == CrystalType.Basic && !arg.IsHidden
                );
            if (itemList != null && (itemList.ToArray().Length > 0))
            {
                // Cleared before adding so the popup holds exactly this one item.
                popupItems.Clear();
                popupItems.Add(itemList.ToArray()[0]);
                PopupScreenBinding.Current.Create(popupItems, false, PopupScreenType.RealCurrency, Localization.Get("*DonateDescription*"));
                popupItems.Clear();
            }
            else EventDelegate.Execute(OnFinished);
        }
        else EventDelegate.Execute(OnFinished);
    }

    /// <summary>
    /// Returns whether a seasonal reward applies now. Three fixed timestamps bound a main window
    /// and a later grace window, and Settings.LastSpecialPopupDate limits repeats.
    /// </summary>
    public bool CreateChristmasPopup()
    {
        var startDate = Utils.UnixTimeStampToDateTime(1450569600); //20th Dec
        var endDate = Utils.UnixTimeStampToDateTime(1450915200); //24th Dec
        var endDate2 = Utils.UnixTimeStampToDateTime(1451174400); //27th Dec - taking a 3 day buffer

        // At least three days since the last reward, as long as the main window has not ended.
        bool periodicLogin = Settings.LastSpecialPopupDate.AddDays(3) <= DateTime.Now && DateTime.Now < endDate; //// periodic login bonus
        // Inside the main window, one reward on any calendar day that has not had one yet.
        bool someOneDayLogin = startDate < DateTime.Now && DateTime.Now < endDate && Settings.LastSpecialPopupDate.Date != DateTime.Now.Date; //// even if they skip a day, they get to have one free item every available day.
        // In the grace window, one reward if the last one came before the main window ended.
        bool specialChritstmasLogin = endDate <= DateTime.Now && DateTime.Now < endDate2 && Settings.LastSpecialPopupDate < endDate;


        bool youGetAItem = (periodicLogin || someOneDayLogin || specialChritstmasLogin) && Settings.Tutorial.TutorialQuest;

        if (youGetAItem)
        {
            if (specialChritstmasLogin)
            {
                // The grace popup needs item 52 owned; that item then becomes the active ship,
                // with the current addon id or -1 kept in the setup. Otherwise the method returns
                // false without updating the date, so the check repeats on the next call.
                if (AssetManager.Current.GetItemById(52).PlayerHas)
                {
                    PopupScreenBinding.Current.CreateChristmasPopup(true);
                    WebService.ModifyActiveSetup(52, AssetManager.ActiveAddon == null ? -1 : AssetManager.ActiveAddon.Id);
                    ShipAsset christmasShip = AssetManager.Current.GetItemById(52) as ShipAsset;
                    if (christmasShip != null)
                        AssetManager.ActiveShip = christmasShip;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                PopupScreenBinding.Current.CreateChristmasPopup(false);
            }
            // Recording the time blocks the daily and grace conditions until they become true
            // again.
            Settings.LastSpecialPopupDate = DateTime.Now;
        }

        return youGetAItem;
    }

    /// <summary>
    /// Reachable means an addon unlocked by the player's level whose base item is -1 or owned.
    /// </summary>
    private bool ReachableAddon(Item item)
    {
        if (item.Category != AssetCategory.Addon || item.UnlockLevel > MusiLocalUser.LocalUser.Level)
        {
            return false;
        }
        var ai = (item as AddonAsset);

        if (ai.BaseItem == -1 || AssetManager.Current.GetItemById(ai.BaseItem).PlayerHas)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Linear search by ==, used to skip items already offered.
    /// </summary>
    private bool Contains(List<Item> items, Item target)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == target)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only addons and ships qualify for the third music-info choice.
    /// </summary>
    private bool Displayable(Item item)
    {
        switch (item.Category)
        {
            case AssetCategory.Addon: return true;
            case AssetCategory.Ship: return true;
        }

        return false;
    }

    /// <summary>
    /// Compares price with the balance of the matching currency; any other currency counts as
    /// unaffordable.
    /// </summary>
    private bool HaveEnoughMoney(Item item)
    {
        switch (item.Currency)
        {
            case AssetCurrency.Coin:
                {
                    return item.Price <= MusiLocalUser.LocalUser.CoinCount;
                }
            case AssetCurrency.Crystal:
                {
                    return item.Price <= MusiLocalUser.LocalUser.CrystalCount;
                }
        }
        return false;
    }

    /// <summary>
    /// Unless skipAdCheck is set, the roll fails in the same round as the last offer or before
    /// noPopupUntil. Otherwise chance is compared with a uniform 0–99 draw, so chance 25 succeeds
    /// for draws 0–24.
    /// </summary>
    private bool Roll(int chance, bool skipAdCheck = false)
    {
        if (skipAdCheck == false)
        {
            if (lastRoundWithAds >= RoundCounter.Current.ActualRound)
            {
                return false;
            }
            if (DateTime.Now < noPopupUntil)
            {
                return false;
            }
        }
        int r = RGenerator.Next(0, 100);
        bool popup = chance > r;
        return popup;
    }

    /// <summary>
    /// Returns IsDisplayable for crystal assets and false for anything else.
    /// </summary>
    private bool isItReachableCrystalAsset(Item item)
    {
        var asset = item as CrystalAsset;
        if (asset == null) return false;
        return asset.IsDisplayable;
    }
}
