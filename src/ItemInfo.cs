/*
 * Plain record of an item's store data, used to build the runtime Item: LoadAssetBundle loads the
 * item's store prefab from an asset bundle, copies this record's values onto the prefab's Item
 * component, runs its Initialize and registers it with AssetManager.Current. GetItem later finds
 * that registered Item by Id. Url and ItemParam can be changed after construction; the other
 * properties are fixed by the constructor.
 */
using System;
using System.Collections;
using UnityEngine;

class ItemInfo
{
    public ItemInfo(int id, string name, string url, int price, bool playerHas, int unlockLevel, AssetCurrency currency, AssetCategory category, int ammoBonus, DateTime saleEnd, bool isHidden, float itemParam, bool canBuyWithAd, int baseItem, string serverId, int salePrice, bool sale)
    {
        Id = id;
        Url = url;
        Price = price;
        PlayerHas = playerHas;
        UnlockLevel = unlockLevel;
        SaleEnd = saleEnd;
        IsHidden = isHidden;
        Currency = currency;
        Category = category;
        ItemParam = itemParam;
        AmmoBonusOnPurchase = ammoBonus;
        CanBuyWithAd = canBuyWithAd;
        BaseItem = baseItem;
        ServerId = serverId;
        SalePrice = salePrice;
        Name = name;
        Sale = sale;
    }

    public string Url { get; set; }
    public float ItemParam { get; set; }

    public int Id { get; private set; }
    public int Price { get; private set; }
    public int SalePrice { get; private set; }
    public bool PlayerHas { get; private set; }
    public int UnlockLevel { get; private set; }
    public DateTime SaleEnd { get; private set; }
    public bool IsHidden { get; private set; }
    public AssetCurrency Currency { get; private set; }
    public AssetCategory Category { get; private set; }
    public int AmmoBonusOnPurchase { get; private set; }
    public bool CanBuyWithAd { get; private set; }
    public int BaseItem { get; private set; }
    public string ServerId { get; private set; }
    public string Name { get; private set; }
    public bool Sale { get; private set; }
    public Item GetItem()
    {
        Item asset = null;
        // Without a current AssetManager this returns null after logging the Id.
        if ( null != AssetManager.Current )
        {
            asset = AssetManager.Current.GetItemById( Id );
        }else
            Utils.Printf( "GetItem returned null: {0} for id: {1}", asset == null, Id );
        return asset;
    }

    public IEnumerator LoadAssetBundle( AssetBundle bundle )
    {
        // The asset name is Url with "StorePrefab.prefab" appended, e.g. Url "ships/red/" gives
        // "ships/red/StorePrefab.prefab"; no separator is inserted.
        AssetBundleRequest progress = bundle.LoadAssetAsync( Url + "StorePrefab.prefab" );
        // Polled once per frame until the asynchronous load completes.
        while ( !progress.isDone )
        {
            yield return null;
        }

        // If the asset isn't a GameObject or has no Item component, the following lines throw
        // NullReferenceException.
        GameObject assetObject = progress.asset as GameObject;
        Item assetInfo = assetObject.GetComponent<Item>();

        assetInfo.StorePrefab = assetObject;
        assetInfo.AssetLink = bundle;

        // Values are copied before Initialize runs because subclass Initialize methods read them,
        // e.g. CrystalAsset checks Currency.
        assetInfo.Id                    = Id;
        assetInfo.Url                   = Url;
        assetInfo.UnlockLevel           = UnlockLevel;
        assetInfo.Price                 = Price;
        assetInfo.PlayerHas             = PlayerHas;
        assetInfo.SaleEnd               = SaleEnd;
        assetInfo.IsHidden              = IsHidden;
        assetInfo.Currency              = Currency;
        assetInfo.Category              = Category;
        assetInfo.ItemParam             = ItemParam;
        assetInfo.AmmoBonusOnPurchase   = AmmoBonusOnPurchase;
        assetInfo.CanBuyWithAd          = CanBuyWithAd;
        assetInfo.BaseItem              = BaseItem;
        assetInfo.ServerId              = ServerId;
        assetInfo.SalePrice             = SalePrice; 
        assetInfo.Sale                  = Sale;

        // Waits for Initialize, marked Important, so the item is added to the manager only once
        // initialized.
        Work initializeWork = Work.Do(assetInfo.Initialize());
        yield return initializeWork.Important();

        AssetManager.Current.Add( assetInfo );
    }
}
