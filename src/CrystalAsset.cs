/*
 * Crystal pack item for the store: Count comes from ItemParam, and the displayed price and
 * visibility come from the in-app purchase manager. Initialize sets the Crystal category; packs
 * paid for with ads are displayable at once, while others start InitCrystalPack in the background,
 * which waits for the purchase manager, looks the product up by AssetIAPId and sets IsDisplayable
 * and DisplayedPrice.
 */
using System.Collections;
using UnityEngine;

class CrystalAsset : Item
{

	public string AssetAndriodIAPId;
	public string AssetiOSIAPId;
	public bool IsDisplayable;
	public string DisplayedPrice = string.Empty;

	public int Count
	{
		get { return (int)ItemParam; }
	}

    public string AssetIAPId
    {
        // Returns the Android id on every platform.
        get { return AssetAndriodIAPId; }
    }

    public override IEnumerator Initialize()
    {
        Work w = Work.Do( base.Initialize() );
        yield return w;

        StoreCategory = StoreCategory.Crystal;
        if ( Currency == AssetCurrency.Ad )
        {
            IsDisplayable = true;
        }
        else
        {
            // Not yielded: Initialize finishes before the product lookup, so IsDisplayable and
            // DisplayedPrice keep their earlier values until InitCrystalPack completes.
            Work.Do( InitCrystalPack() );
        }
    }

    private IEnumerator InitCrystalPack()
    {
        Utils.Printf( "InitCrystalPack<{0}> - after Inited", AssetIAPId );
        // Polls once per frame with no time limit.
        while ( !SA_Singleton<UM_InAppPurchaseManager>.instance.IsInited )
        {
            yield return null;
        }
        Utils.Printf( "InitCrystalPack<{0}> - after Inited", AssetIAPId );

        try
        {
            UM_InAppProduct product = SA_Singleton<UM_InAppPurchaseManager>.instance.GetProductById( AssetIAPId );
			Utils.Printf("CRYSTALASSET: Asset's iap id : {0}", AssetIAPId);
			Utils.Printf("CRYSTALASSET: product is null {0}", product == null);
			Utils.Printf("CRYSTALASSET: product actualprice is null {0}", product == null || string.IsNullOrEmpty(product.ActualPrice));
			Utils.Printf("CRYSTALASSET: product actualprice is null {0}", product == null || string.IsNullOrEmpty(product.LocalizedPrice));
            // Availability is judged by ActualPrice, but the label shows LocalizedPrice.
            if ( product != null && !string.IsNullOrEmpty( product.ActualPrice ) )
            {
				Utils.Printf("CRYSTALASSET: Product {0} is displayable", Name);
                DisplayedPrice =  product.LocalizedPrice;
                IsDisplayable = true;
            }
            else
            {
				Utils.Printf("CRYSTALASSET: Product {0} is not displayable", Name);
                IsDisplayable = false;
                DisplayedPrice = Localization.Get( "*NotAvailable*" );
            }
        }
        catch ( System.Exception e )
        {
            // On an exception IsDisplayable and DisplayedPrice are left as they were.
            Utils.Printf( "Exception in InitCrystalPack: {0}", e.Message );
        }
    }

}
