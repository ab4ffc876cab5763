/*
 * Registers crystal in-app purchases once the network reports online, validates completed
 * purchases with the web service, and keeps receipts that fail validation so they can be resent.
 * Start subscribes RegisterService to the online status. RegisterService launches two works. The
 * first waits for AssetManager items, builds the SKU map, hooks the purchase event and initializes
 * the purchase manager. The second waits on the first by name and then revalidates each stored
 * receipt. Failed receipts are kept in player preferences as a dictionary of JSON strings, keyed
 * by a running index that is stored alongside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LinqHack;
using MeldeNor.Networking;
using MeldeNor.Advertisement;
using UnityEngine;

/// <summary>
/// Handles the registering of in app purchases in the game
/// </summary>
class IAPRegister : MonoBehaviour
{
    /// <summary>
    /// The name of the work that registers the iap service
    /// </summary>
    private const string RegisterWorkName = "IAPRegister";

    /// <summary>
    /// Current instance of this object
    /// </summary>
    public static IAPRegister Current;

    #region Fields (1)

    /// <summary>
    /// Maps each crystal asset's IAP id to that asset. It is filled once items load and is read by
    /// MapSKU.
    /// </summary>
    private Dictionary<string,CrystalAsset> _skus = new Dictionary<string, CrystalAsset>();

    #endregion Fields

    #region Methods (8)

    /// <summary>
    /// Writes the current instance
    /// </summary>
    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        // Clears the static handle so it does not keep pointing at this destroyed component.
        IAPRegister.Current = null;
    }

    /// <summary>
    /// Subscribes to a method which is called uppon online
    /// </summary>
    void Start()
    {
        NetworkController.SubsribeMethod(NetworkStatus.Online, RegisterService, true);
    }

    private void RegisterService()
    {
        // Both works start together; RestorePurchases orders itself after registration by waiting
        // on the registration work's name.
        Work.Do(this.RegisterIAPService(), true);
        Work.Do(this.RestorePurchases(), true);
    }

    /// <summary>
    /// Registers the iap service
    /// </summary>
    /// <returns></returns>
    private IEnumerator RegisterIAPService()
    {
        // Names the running work so RestorePurchases can look it up and wait on it.
        Work.Factory.Current.Name = RegisterWorkName;

        var manager = UM_InAppPurchaseManager.instance;

        if (null == AssetManager.Current)
        {
            throw new AssertException("Assetmanager is not present");
        }

        // Polls once per frame until asset items finish loading, because the SKU map is built from
        // them.
        while (!AssetManager.Current.ItemsLoaded)
        {
            yield return null;
        }

        //Adding all items which are crystals to the sku list
        //Swords, shots, coins and ammo are unlocked with coins in game
  
        foreach (var currentCrystal in AssetManager.Current.Items.Where(i=>i is CrystalAsset).Select(i=>i as CrystalAsset).ToArray())
        {
            // Add throws ArgumentException on a duplicate IAP id, which stops this coroutine
            // before the event is hooked and Init is called.
            _skus.Add(currentCrystal.AssetIAPId, currentCrystal);
        }

        //Register events
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= this.HandleOnTransactionComplete;
        // Removing the handler before adding it keeps a single subscription even if registration
        // runs again.
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += this.HandleOnTransactionComplete;

        //Init initial query

        manager.Init();

    }

    /// <summary>
    /// Called when [transaction complete].
    /// </summary>
    /// <param name="response">The response.</param>
    private void HandleOnTransactionComplete(UM_PurchaseResult response)
    {
        // Only a Google purchase state of PURCHASED is sent for validation; other results are
        // ignored here.
        if (response.Google_PurchaseInfo.state == GooglePurchaseState.PURCHASED)
        {
            WebService.OnIAPValidationFinished -= HandleOnValidationComplete;
            WebService.OnIAPValidationFinished += HandleOnValidationComplete;

            WebService.ValidateCrystalPurchase(response);
        }
    }

    /// <summary>
    /// Receives the web service verdict. An invalid result is stored so RestorePurchases can resend
    /// it later.
    /// </summary>
    private void HandleOnValidationComplete(CrystalPurchaseResult result, UM_PurchaseResult receipt_data)
    {
        if (result.valid)
        {
            // The confirmation sound and popup appear only in the menu scene.
            if (movingscript.CurrentLevel == Scene.Menu)
            {
                PlayAudio.Current.Play(Sound.GotCoin);
                PopupBinder.Create("*PurchaseCompleteTitle*", "*PurchaseCompleteMessage*", true, false);
            }
        }
        else
        {
            SaveFailedPurchase(receipt_data);
        }
    }

    public CrystalAsset MapSKU(string SKU)
    {
        // Throws KeyNotFoundException for an id that is not in the map, including any call made
        // before registration has filled it.
        return _skus[SKU];
    }

    private IEnumerator RestorePurchases()
    {
        yield return Work.Factory.Get(RegisterWorkName);

        var purchases = GetFailedPurchases();
        // The array is sized to the stored count. Entries without a receipt leave trailing null
        // slots, which the second loop skips.
        string[] receipts = new string[purchases.Count];

        Utils.Printf(" Length of the stored purchases is : {0}", purchases.Count);

        if (purchases.Count == 0) yield break;

        int i = 0;

        foreach (var key in purchases.Keys)
        {
            string receipt = null;
            if (purchases[key] != null)
            {
                Utils.Printf("Type: {0}", purchases[key].GetType().FullName);
                receipt = purchases[key].ToString();
            }

            // The same entry is looked up again with the key's string form; when both lookups find
            // a value, the second receipt replaces the first.
            if (purchases[key.ToString()] != null)
            {
                Utils.Printf("Type: {0}", purchases[key.ToString()].GetType().FullName);
                receipt = purchases[key.ToString()].ToString();
            }

            if (receipt == null)
            {
                Utils.Printf("No receipt stored for key: {0}", key);
                continue;
            }
            else
            {
                receipts[i++] = receipt;
            }
        }

        for (int currentReceipt = 0; currentReceipt < receipts.Length; currentReceipt++)
        {
            var receipt = receipts[currentReceipt];

            // Receipts that are null or do not decode to a JSON object are skipped.
            var data = receipt == null ? null : MiniJSON.jsonDecode(receipt) as Hashtable;

            if (data == null)
            {
                continue;
            }

            foreach (string key in data.Keys)
            {
                Utils.Printf("{0}: {1}", key, data[key]);
            }

            // Rebuilds a purchase result from only the fields SaveFailedPurchase stored: product
            // id, Google receipt JSON and signature.
            var result = new UM_PurchaseResult();

            result.product = new UM_InAppProduct();
            result.IOS_PurchaseInfo = new IOSStoreKitResponse();
            result.Google_PurchaseInfo = new GooglePurchaseTemplate();

            result.product.id = SafeConvert.ToString(data["item_id"]);
            result.Google_PurchaseInfo.originalJson = SafeConvert.ToString(data["receipt"]);
            result.Google_PurchaseInfo.signature = SafeConvert.ToString(data["signature"]);

            var work = WebService.ValidateCrystalPurchase(result);

            yield return work;

            // Once any receipt's validation work runs to completion, the whole stored dictionary
            // and the index are reset, not just that receipt's entry.
            if (work.Status == WorkStatus.RanToCompletion)
            {
                P31Prefs.setDictionary("Bin23", new Hashtable());
                P31Prefs.setInt("Bin22", 0);
            }
        }
    }

    public Hashtable GetFailedPurchases()
    {
        // Copies each stored entry into a fresh Hashtable, which SaveFailedPurchase then extends
        // and writes back.
        var storedPurchases = P31Prefs.getDictionary("Bin23", new Hashtable());

        Hashtable purchases = new Hashtable();

        foreach (var key in storedPurchases.Keys)
        {
            purchases[key] = storedPurchases[key];
        }

        return purchases;
    }

    public void SaveFailedPurchase(UM_PurchaseResult receipt)
    {
        var purchases = GetFailedPurchases();
        // Bin22 holds the next free index and reads as 0 when absent.
        var currentIndex = P31Prefs.getInt("Bin22", 0);

        Utils.Printf("Stored count indexer before save: {0}", currentIndex);
        Utils.Printf("prefs Stored count before save: {0}", purchases.Count);
        Utils.Printf("Has key: {0}", P31Prefs.hasKey("Bin23"));

        Hashtable objToSave = new Hashtable();
        objToSave.Add("item_id", receipt.product.id);
        objToSave.Add("receipt", receipt.Google_PurchaseInfo.originalJson);
        objToSave.Add("signature", receipt.Google_PurchaseInfo.signature);

        var serializedObject = MiniJSON.jsonEncode(objToSave);

        // Stores the receipt under the current index as a string, then advances it. With index 2,
        // the receipt goes to key "2" and Bin22 becomes 3.
        purchases[currentIndex++.ToString()] = serializedObject;

        P31Prefs.setInt("Bin22", currentIndex);
        P31Prefs.setDictionary("Bin23", purchases);

        // The dictionary is read back only to log how many entries were stored.
        var storedPurchases = P31Prefs.getDictionary("Bin23", new Hashtable());

        Utils.Printf("local Stored count after save: {0}", purchases.Count);
        Utils.Printf("prefs Stored count after save: {0}", storedPurchases.Count);

        P31Prefs.synchronize();
    }
    #endregion Methods
}
