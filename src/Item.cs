/*
 * Describes one store item and runs its purchase flow. Buy checks connectivity, unlock level and
 * consumable caps in that order, then branches on Currency. Coin and crystal purchases go to the
 * server through Cache3.BuyItem, and ad purchases show a rewarded ad before making the same server
 * call. Real-money purchases go through the in-app purchase manager and wait for server
 * validation. Outcomes reach the caller's callback as a PurchaseResult. Localized text lives in
 * per-language arrays indexed by Settings.Language.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MeldeNor.Advertisement;
using MeldeNor.Framework;
using MeldeNor.Networking;


using GoogleMobileAds.Api;

public class Item : MonoBehaviour
{
    /// <summary>
    /// A minimum amount of time to show an item on sale. This is mostly a problem for newly assigned items,
    /// which will be on gray area for a few seconds after their Initialization.
    /// </summary>
    const double MinTimeDiffInSale = 0.3;

    public AssetBundle AssetLink;
    public GameObject StorePrefab;

    public int BaseItem;
    public string ServerId;
    public string Url;
    public int Id;
    public int PositionInCategory;
    public int UnlockLevel;
    [SerializeField]
    string[] Names;
    public int Price;
    public int SalePrice;
    /// <summary>
    /// This is modified on ShowConfirmationPopup(), and the first time changed on DispatchCalls.GetInitialData()
    /// </summary>
    public bool PlayerHas;
    public float ItemParam;
    public AssetCategory Category;
    public AssetCurrency Currency;
    public StoreCategory StoreCategory;
    [SerializeField]
    string[] LongDescriptions;
    [SerializeField]
    string[] ShortDescriptions;
    public DateTime SaleEnd;
    public bool Sale;
    public bool IsHidden;
    public int AmmoBonusOnPurchase;
    public bool CanBuyWithAd;
    //Particles and Materials holds the data, to where should they be directed.
    //All the assets that implement something upon select or become center, they should have a reciever script.

    public Behaviour[] RecieverScripts;

    /// <summary>
    /// Uses SalePrice only while ForSale holds, so an expired or nearly expired sale falls back to
    /// Price; HasEnoughMoney checks against this value.
    /// </summary>
    public int CurrentPrice
    {
        get
        {
            if( ForSale == true )
                return SalePrice;
            return Price;
        }
    }

    /// <summary>
    /// Returns true if the item is on sale now.
    /// </summary>
    public bool ForSale
    {
        get
        {
            // MinTimeDiffInSale is added as minutes, so the sale must end more than 18 seconds
            // from now; with SaleEnd ten seconds away the item already counts as not on sale.
            if( SaleEnd > DateTime.Now.AddMinutes( MinTimeDiffInSale ) && Sale == true )
                return true;
            return false;
        }
    }

    public string Name
    {
        get
        {
            // Languages other than the three listed fall back to index 0; the getter indexes
            // without checks, so the array must be long enough for the active language's index.
            switch( Settings.Language )
            {
                case SystemLanguage.Turkish:
                    return Names[0];
                case SystemLanguage.Russian:
                    return Names[1];
                case SystemLanguage.Portuguese:
                    return Names[2];
            }
            return Names[0];
        }
        set
        {
            // Writes are skipped when the array is null or empty; otherwise the value goes to the
            // same index the getter reads.
            if( Names != null && Names.Length>0 )
            {
                switch( Settings.Language )
                {
                    case SystemLanguage.Turkish:
                        Names[0] = value;
                        break;
                    case SystemLanguage.Russian:
                        Names[1] = value;
                        break;
                    case SystemLanguage.Portuguese:
                        Names[2] = value;
                        break;
                    default:
                        Names[0] = value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Same language-to-index mapping and empty-array guard as Name.
    /// </summary>
    public string LongDescription
    {
        get
        {
            switch( Settings.Language )
            {
                case SystemLanguage.Turkish:
                    return LongDescriptions[0];
                case SystemLanguage.Russian:
                    return LongDescriptions[1];
                case SystemLanguage.Portuguese:
                    return LongDescriptions[2];
            }
            return LongDescriptions[0];
        }
        set
        {
            if( LongDescriptions != null && LongDescriptions.Length > 0 )
            {
                switch( Settings.Language )
                {
                    case SystemLanguage.Turkish:
                        LongDescriptions[0] = value;
                        break;
                    case SystemLanguage.Russian:
                        LongDescriptions[1] = value;
                        break;
                    case SystemLanguage.Portuguese:
                        LongDescriptions[2] = value;
                        break;
                    default:
                        LongDescriptions[0] = value;
                        break;
                }
            }
        }
    }

    public string ShortDescription
    {
        get
        {
            switch( Settings.Language )
            {
                case SystemLanguage.Turkish:
                    return ShortDescriptions[0];
                case SystemLanguage.Russian:
                    return ShortDescriptions[1];
                case SystemLanguage.Portuguese:
                    return ShortDescriptions[2];
            }
            return ShortDescriptions[0];          
        }
        set
        {
            if( ShortDescriptions != null && ShortDescriptions.Length > 0 )
            {
                switch( Settings.Language )
                {
                    case SystemLanguage.Turkish:
                        ShortDescriptions[0] = value;
                        break;
                    case SystemLanguage.Russian:
                        ShortDescriptions[1] = value;
                        break;
                    case SystemLanguage.Portuguese:
                        ShortDescriptions[2] = value;
                        break;
                    default:
                        ShortDescriptions[0] = value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Base items need no loading and finish at once; subclasses such as IngameAsset override this
    /// to load bundle content.
    /// </summary>
    public virtual IEnumerator Initialize()
    {
        yield break;
    }

    #region ShopRelated Methods
    /// <summary>
    /// Enables every receiver script when the item becomes centered and disables them when it
    /// leaves. In both cases the Id is dropped from the new-item list, so a centered item stops
    /// counting as new.
    /// </summary>
    public void HandleOnCenterChange( bool centered )
    {
        foreach( Behaviour recieverScript in RecieverScripts )
        {
            recieverScript.enabled = centered;
        }

        if( AssetManager.Current.ContainsIntId( Settings.NewItemArray, Id ) )
        {
            AssetManager.Current.RemoveIntId( Settings.NewItemArray,Id );
        }
    }
    #endregion
    public override string ToString()
    {
        return string.Format( "[Item] [Id: {0}]\t[Name:{1}]\t[Price: {2}]\t[PositionInCategory:{3}]\t[UnlockLevel:{4}]\t[PlayerHas:{5}]", Id, Name, Price, PositionInCategory, UnlockLevel, PlayerHas );
    }

    /// <summary>
    /// Equal levels also unlock: UnlockLevel 5 with the local user at level 5 passes.
    /// </summary>
    public bool IsUnlocked()
    {
        return UnlockLevel <= MusiLocalUser.LocalUser.Level;
    }

    public bool HasEnoughMoney()
    {
        int price = CurrentPrice;
        // Any currency other than Coin is compared against CrystalCount, and the price already
        // reflects an active sale.
        return ( Currency == AssetCurrency.Coin ) ? price <= MusiLocalUser.LocalUser.CoinCount : price <= MusiLocalUser.LocalUser.CrystalCount;
    }

    /// <summary>
    /// The first failing check reports its result and returns, so an offline player gets
    /// NetworkOffline even for a locked item. buyWithAd is forwarded only on the coin and crystal
    /// path.
    /// </summary>
    public virtual void Buy( Action<PurchaseResult> callback,bool buyWithAd=false )
    {
        if( NetworkController.Current.Status != MeldeNor.Networking.NetworkStatus.Online )
        {
            callback( PurchaseResult.NetworkOffline );
            return;
        }

        if( IsUnlocked() == false )
        {
            callback( PurchaseResult.NotUnlocked );
            return;
        }

        if( StoreCategory == StoreCategory.Consumables )
        {
            // Ammo items add ItemParam to AmmoCount, and any other consumable adds it to
            // BoosterCount. With AmmoCount 95, ItemParam 10 and a cap of 100, the total of 105
            // exceeds the cap and the purchase is refused.
            if( ( Category == AssetCategory.Ammo ) ?
                MusiLocalUser.LocalUser.AmmoCount + ( int ) ItemParam > AmmoAsset.MaxAmmoCount :
                MusiLocalUser.LocalUser.BoosterCount + ( int ) ItemParam > BoosterAsset.MaxBoosterCount )
            {
                callback( PurchaseResult.ItemMaxedOut );
                return;
            }
        }

        switch( Currency )
        {
            case AssetCurrency.Ad:

                // The tracker is asked first; PurchaseWithAd records each successful ad purchase
                // through AddDate.
                if( RewardedAdTracker.Current.CanWatchAd() == true )
                {
                    Work.Do( PurchaseWithAd( callback ), true );
                }
                else
                {
                    callback( PurchaseResult.MaxAdWatchReached );
                }
                break;
            case AssetCurrency.Coin:
            case AssetCurrency.Crystal:
                if( HasEnoughMoney() == true )
                {
                    Work.Do( PurchaseWithZalvoraCurrency( callback, buyWithAd ), true );
                }
                else
                {
                    callback( PurchaseResult.NotEnoughtMoney );
                }
                break;
            case AssetCurrency.RealMoney:
                // Returns at once; the result arrives later through the event handlers set up in
                // PurchaseWithIAP.
                PurchaseWithIAP( callback );
                break;
        }
    }

    /// <summary>
    /// Any final work status other than RanToCompletion is reported as NetworkOffline.
    /// </summary>
    IEnumerator PurchaseWithZalvoraCurrency( Action<PurchaseResult> callback,bool buyWithAd )
    {
        Work work=Cache3.BuyItem( this,buyWithAd );
        yield return work;

        if(work.Status!=WorkStatus.RanToCompletion )
        {
            callback( PurchaseResult.NetworkOffline );
        }
        else
        {
            callback( PurchaseResult.Success );
        }
    }

    IEnumerator PurchaseWithAd(Action<PurchaseResult> callback)
    {
        // didFinish and didFail are written by the ad callback and read by the wait loop below.
        bool didOpen = false;
        bool didFail = false;
        bool didFinish = false;

        // Closed by the first ad result or by the not-shown branch, whichever comes.
        Popup LoadingPopup = PopupBinder.CreateLoadingPopup( Localization.Get( "Loading" ), string.Empty );

        bool willShowAd = AdManager.Current.ShowAd( AdType.Rewarded, 100, ( res ) =>
        {
            if( LoadingPopup != null )
            {
                LoadingPopup.Close( "Ad result came back" );
            }
            // Closed ends the wait as a success; Failed, Canceled and CancelFailed end it as a
            // failure; Opened and the click results leave the wait running.
            switch( res )
            {
                case AdResult.Opened:
                    didOpen = true;
                    break;
                case AdResult.Closed:
                    didFinish = true;
                    break;
                case AdResult.Failed:
                    didFinish = true;
                    didFail = true;
                    break;
                case AdResult.AdClicked:
                    break;
                case AdResult.AdClickFailed:
                    break;
                case AdResult.Canceled:
                    didFail = true;
                    didFinish = true;
                    break;
                case AdResult.CancelFailed:
                    didFail = true;
                    didFinish = true;
                    break;
            }
        } );

        // ShowAd returning false means no ad result is expected, so the popup is closed and the
        // failure reported here.
        if( willShowAd == false )
        {
            if( LoadingPopup != null )
            {
                LoadingPopup.Close( "Ad was not shown." );
            }
            callback( PurchaseResult.AdWatchFailed );
            yield break;
        }


        // Polls once per frame until a finishing result arrives.
        while( didFinish == false )
        {
            yield return null;
        }

        if( didFail == true )
        {
            callback( PurchaseResult.AdWatchFailed );
            yield break;            
        }
        else
        {
            // The server purchase runs only after an ad closed without failure, and it is flagged
            // as bought with an ad.
            Work work = Cache3.BuyItem( this, true );
            yield return work;
            if( work.Status != WorkStatus.RanToCompletion )
            {
                callback( PurchaseResult.NetworkOffline );
            }
            else
            {
                // The watch is stored as a Unix timestamp only on success, so failed ads and
                // failed server calls are not recorded.
                RewardedAdTracker.Current.AddDate( Utils.DateTimeToUnixTimestamp( DateTime.Now ) );
                callback( PurchaseResult.Success );
            }
        }
    }

    /// <summary>
    /// Turns each literal backslash followed by n into a real newline, so a description sent as one
    /// line with that escape shows as two lines.
    /// </summary>
    public void SetDescriptions()
    {
        if(ShortDescriptions!=null && ShortDescriptions.Length>0)
        {
            for( int i = 0; i < ShortDescriptions.Length; i++ )
            {
                ShortDescriptions[i] = ShortDescriptions[i].Replace( "\\n", "\n" );
            }
        }
        if(LongDescriptions!=null && LongDescriptions.Length>0)
        {
            for( int i = 0; i < LongDescriptions.Length; i++ )
            {
                LongDescriptions[i] = LongDescriptions[i].Replace( "\\n", "\n" );
            }
        }
    }

    /// <summary>
    /// Only CrystalAsset items can be bought with real money; anything else logs a critical
    /// analytics error and reports UnhandledError.
    /// </summary>
    void PurchaseWithIAP( Action<PurchaseResult> callback )
    {
        CrystalAsset asset = this as CrystalAsset;
        
        if(null==asset)
        {
            GA.API.Error.NewErrorEvent( GA_Error.SeverityType.critical, "User tapped to buy crystals but there was no CrystalAsset selected.");
            callback( PurchaseResult.UnhandledError );
            return;
        }
        
        // Declared as null first so each lambda can refer to itself and unsubscribe on its first
        // call.
        WebService.ValidationHandler iapValidationFinishedCallback = null;
        Action<UM_PurchaseResult> purchaseFlowFinishedCallback = null;

        // Server validation is the only path that reports Success for a real-money purchase.
        iapValidationFinishedCallback = ( result, receipt ) =>
        {
            WebService.OnIAPValidationFinished -= iapValidationFinishedCallback;
            if( result.valid )
            {
                callback( PurchaseResult.Success );
            }
        };

        purchaseFlowFinishedCallback = purchaseResult =>
        {
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= purchaseFlowFinishedCallback;
            if( purchaseResult.isSuccess )
            {
                // PURCHASED keeps the validation handler attached to await the server; REFUNDED
                // and any other state detach it and report IAPError.
                switch( purchaseResult.Google_PurchaseInfo.state )
                {
                    case GooglePurchaseState.PURCHASED:
                        // Purchase was successful, do not take further action. We await server side confirmation.
                        break;
                    case GooglePurchaseState.REFUNDED:
                        WebService.OnIAPValidationFinished -= iapValidationFinishedCallback;
                        callback( PurchaseResult.IAPError );
                        break;
                    default:
                        WebService.OnIAPValidationFinished -= iapValidationFinishedCallback;
                        callback( PurchaseResult.IAPError );
                        break;
                }
            }
            else
            {
                callback( PurchaseResult.IAPError );
            }
        };

        // Both handlers are attached before Purchase is called, so they are in place before the
        // purchase flow can raise a result.
        WebService.OnIAPValidationFinished += iapValidationFinishedCallback;
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += purchaseFlowFinishedCallback;

        SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase( asset.AssetIAPId );
    }
}
