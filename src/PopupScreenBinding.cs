/*
 * Loads popup prefabs from Resources, instantiates each under the first UIRoot in the list, and
 * passes the new screen its data through its init method. The static Current points at the last
 * instance to run Awake and is cleared on OnDestroy, so other code reaches popups through that one
 * live instance.
 */
using UnityEngine;
using System.Collections.Generic;

class PopupScreenBinding : MonoBehaviour
{
    private const string SingleItemPopupUrl = "Prefabs/Shared/SingleItemPopupScreen";
    private const string FacebookPopupUrl = "Prefabs/Menu/FacebookPopup/FacebookPopup"; 
    private const string DonatePopupUrl = "Prefabs/Ingame/DonatePopupScreen"; 
    private const string ChristmasPopupUrl = 	"Prefabs/Menu/ChristmasPopup/ChristmasPopup"; 
    public static PopupScreenBinding Current; 

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }
	
    public void Create(List<Item> items, bool isItUnlockScreen, PopupScreenType currencyType, string description = null)
    {
        // Only a one-item list builds a popup; any other count, including zero, creates nothing.
        if(items.Count == 1)
        {
            var prefab = Resources.Load<GameObject>(SingleItemPopupUrl);
            // UIRoot.list[0] is the parent, so at least one UIRoot must exist before any of these
            // calls.
            var screen = Utils.InstantiateScript<SingleItemPopupScreen>(prefab.GetComponent<SingleItemPopupScreen>(), default(Vector3), default(Quaternion), null, UIRoot.list[0].transform, default(Vector3));
            screen.Initialize(items[0], isItUnlockScreen, currencyType, description);
        }
    }

    public void CreateFBPopup()
    {
        var prefab = Resources.Load<GameObject>(FacebookPopupUrl);
		var screen = Utils.InstantiateScript<PopupFacebookLike>(prefab.GetComponent<PopupFacebookLike>(), default(Vector3), default(Quaternion), "FBPopup", UIRoot.list[0].transform, default(Vector3));
		screen.Initialize();
    }

    public void CreateDonatePopup(Item item) 
    {
        // A non-CrystalAsset item becomes null here, and that null is what reaches Init.
        var crystalItem = item as CrystalAsset; 
        var prefab = Resources.Load<GameObject>(DonatePopupUrl); 
		var screen = Utils.InstantiateScript<DonatingPopupScreen>(prefab.GetComponent<DonatingPopupScreen>(), default(Vector3), default(Quaternion), "DonatePopup", UIRoot.list[0].transform, default(Vector3));
        screen.Init(crystalItem); 
    }

	public void CreateChristmasPopup(bool gift) 
	{
		var prefab = Resources.Load<GameObject>(ChristmasPopupUrl); 
		var screen = Utils.InstantiateScript<ChristmasPopup>(prefab.GetComponent<ChristmasPopup>(), default(Vector3), default(Quaternion), "ChristmasPopup", UIRoot.list[0].transform, default(Vector3));
		screen.Init(gift); 
	}
}
