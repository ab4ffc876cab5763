using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LinqHack;
using MeldeNor.Networking;

/// <summary>
/// Loads store items from the bundled store pack and keeps the active ship, active addon and
/// new-item ids in Settings.
/// </summary>
public class AssetManager : MonoBehaviour
{
	public string[] urls;
	
	#region Singleton methods

	public static AssetManager Current;

	#endregion

	public GameObject _DefaultShip;
	
	public bool ItemLoadFailed;
	public bool ItemsLoaded;
	
	private int ItemCount;
	
	public List<Item> Items = new List<Item>();

    public List<string> array;

	#region Active item properties

	private static ShipAsset _activeShip;
	public static ShipAsset ActiveShip
	{
		get
		{
			return _activeShip;
		}
		set
		{
			// Null is ignored, so the previous ship stays. An unowned ship is replaced by item Id
			// 0, which must exist as a ShipAsset.
			if(value != null) //must have a ship so leave it if there is no valid it
			{
				if(!value.PlayerHas) //if they don't have the one we want to use then give them the default
				{
					value = Current.GetItemById(0) as ShipAsset;
				}

				_activeShip = value;
				Settings.ActiveShipStringId = value.ServerId;
			}
		}
	}

	private static AddonAsset _activeAddon;
	public static AddonAsset ActiveAddon
	{
		get
		{
			if(_activeAddon == null)
			{
				return null;
			}
			
			return _activeAddon;
		}
		set
		{
			// Value must not be null. An unowned addon is ignored and the previous active addon
			// stays.
			if(!value.PlayerHas) //if they don't have the one we want to use then revert back to null
			{
				return;
			}

			_activeAddon = value;
			Settings.ActiveAddonStringId = value.ServerId;
		}
	}

	#endregion

	#region Unity methods

	void Start()
	{
		Current = this;

		NetworkController.SubsribeMethod(NetworkStatus.Online, StartLoadingItems, true);
	}

	void StartLoadingItems()
	{
		Work.Do(LoadAssetBundle(), true);
	}
	
	void OnDestroy()
	{
		Current = null;
	}

	#endregion

	#region Asset loading

	/// <summary>
	/// The item list and the bundle read start together. The bundle is awaited only after the item
	/// list succeeds and two seconds pass.
	/// </summary>
	private IEnumerator LoadAssetBundle()
	{
        var itemsWork = Cache3.GetItems();
		
		Debug.Log("-----Unity Android");
        // Reads store_pack from inside the APK.
        var www = new WWW("jar:file://" + Application.dataPath + "!/assets/store_pack");
		
		yield return itemsWork;
		yield return Work.Delay(2.0f);

		if (itemsWork.Status != WorkStatus.RanToCompletion)
		{
			ItemLoadFailed = true;
			yield break;
		}

		var items = itemsWork.Result;
		// ItemCount must be set before items load, because Add uses it to detect the last item.
		ItemCount = items.Length;
		
		while (!www.isDone)
		{
			yield return null;
		}
		if(!string.IsNullOrEmpty(www.error))
		{
			ItemLoadFailed = true;
			yield break;
		}

		var storeBundle = www.assetBundle;

		for (var i = 0; i < items.Length; ++i)
		{
			Work.Do(items[i].LoadAssetBundle(storeBundle), true).ContinueWith
				(
					arg =>
					{
						if (arg.Status != WorkStatus.RanToCompletion)
						{
							ItemLoadFailed = true;
						}
					}
				);
		}
		
		// Only Add grows Items. Any single failed item load ends the wait.
		while (Items.Count < ItemCount && !ItemLoadFailed)
		{
			yield return null;
		}
		
		if(!ItemLoadFailed)
		{
			ItemsLoaded = true;
			

			ActiveShip = this.GetItemByServerId(Settings.ActiveShipStringId) as ShipAsset;
			if(!string.IsNullOrEmpty(Settings.ActiveAddonStringId))
			{
				var storedAddon = this.GetItemByServerId(Settings.ActiveAddonStringId) as AddonAsset;
				if(storedAddon != null)
				{
					ActiveAddon = storedAddon;
				}
			}
			
			MainMenu.Current.AfterItemsLoaded();
			// Only items that are on sale, visible or owned take part in new-item tracking.
			CheckNewItems(ItemsToIntIdArray(items.Where(arg => arg.Sale || !arg.IsHidden || arg.PlayerHas).ToArray()));
		}
		
		// Unloading store bundle here will destroy AssetBundle information in loaded Items. Be careful calling this!
		storeBundle.Unload(false);
	}

	int[] ItemsToIntIdArray(ItemInfo[] itemArray)
	{
		int[] intIds = new int[itemArray.Length];
		for (int i = 0; i < itemArray.Length; i++) {
			intIds[i] = itemArray[i].Id;
		}
		return intIds;
	}

	/// <summary>
	/// Ids missing from LastLoadItems are appended to NewItemArray. On the first run NewItemArray
	/// becomes {-1} and nothing counts as new. Example: last {1,2}, now {1,2,5}, new {-1} becomes
	/// {-1,5}.
	/// </summary>
	void CheckNewItems(int[] intIds)
	{
		if (Settings.LastLoadItems != null && Settings.LastLoadItems.Length > 0) {
			for (int i = 0; i < intIds.Length; i++)
			{
				if (!ContainsIntId(Settings.LastLoadItems, intIds[i])) { // item is new 
					if (Settings.NewItemArray == null || Settings.NewItemArray.Length == 0) {
						int[] newItemArray = { intIds[i] };
						Settings.NewItemArray = newItemArray;
					} else {
						int[] currentNewItemsArray = new int[Settings.NewItemArray.Length + 1]; // make temp array with one empty slot to hold additional new item id number 
						Settings.NewItemArray.CopyTo(currentNewItemsArray, 0); // copy the current new items array into temp array
						currentNewItemsArray[currentNewItemsArray.Length - 1] = intIds[i]; // the append new item id to the end of temp array
						Settings.NewItemArray = currentNewItemsArray; // write down the temp array into existing new item array
					}
				}
			}
		} else {
			Settings.NewItemArray = new int[]{ -1 }; // this is the first time the player run so don't care about new item, just initialize the array
		}
		Settings.LastLoadItems = intIds; // update last item id array
	}

	/// <summary>
	/// Linear search. Container must not be null.
	/// </summary>
	public bool ContainsIntId(int[] container, int target)
	{
		for (int i = 0; i < container.Length; ++i) {
			if (container[i] == target) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes the result to Settings.NewItemArray and removes every occurrence. An empty result is
	/// stored as {-1}, e.g. {5} minus 5 gives {-1}.
	/// </summary>
	public void RemoveIntId(int[] container, int target)
	{
		List <int> temp = new List<int> ();
		for (int i = 0; i < container.Length; ++i) {
			if (container[i] != target) {
				temp.Add (container[i]);
			}
		}

		if(temp.Count > 0) {
			Settings.NewItemArray = temp.ToArray();
		}
		else {
			Settings.NewItemArray = new int[]{-1};
		}
	}

	#endregion
	
	#region External methods
	
	/// <summary>
	/// When the count reaches ItemCount, the active ship and addon are resolved and descriptions
	/// are set. The array list must be non-null.
	/// </summary>
	public void Add(Item newItem)
	{
		Items.Add(newItem);
        array.Add(newItem.Name);

		if(ItemCount == Items.Count)
		{
			ItemsLoaded = true;
			foreach(var item in Items)
			{
				if(item is ShipAsset && item.ServerId == Settings.ActiveShipStringId)
				{
					ActiveShip = (item as ShipAsset);
				}
				else if(item is AddonAsset && item.ServerId == Settings.ActiveAddonStringId)
				{
					ActiveAddon = (item as AddonAsset);
				}
				item.SetDescriptions();
			}
			
			if(ActiveShip == null)
			{
				ActiveShip = GetItemById(0) as ShipAsset;
			}
		}
	}

	public Item GetItemById(int itemId)
	{
		return GetItemById(itemId, Items);
	}
	
	public static Item GetItemById(int itemId, List<Item> items)
	{
		return items.FirstOrDefault(a => a.Id == itemId);
	}
	
	public Item GetItemByServerId(string itemId)
	{
		return GetItemByServerId(itemId, Items);
	}
	
	public static Item GetItemByServerId(string itemId, List<Item> items)
	{
		return items.FirstOrDefault(a => a.ServerId == itemId);
	}

	/// <summary>
	/// Finds the next addon for item, accounting for tiers of addons. So for pilot speed up it will check if you have the first, fail, but it will find the one after that
	/// </summary>
	/// <returns>The addon if it is the case of tiered addons, or null if it there is no next addon</returns>
	/// <param name="item">Item.</param>
	public AddonAsset FindNextAddonFor(Item item)
	{
		var itemAddon = item as AddonAsset;
		if(null != itemAddon)
		{
			// The next tier is the first addon whose BaseItem equals this addon's Id.
			var nextAddon = Items.FirstOrDefault(it => it is AddonAsset && it.BaseItem == itemAddon.Id) as AddonAsset;
			return nextAddon;
		}
		return null;
	}

	/// <summary>
	/// Follows BaseItem links from the base addon. The result starts with the base. Links must not
	/// form a cycle, or this never ends.
	/// </summary>
	public List<AddonAsset> GetAllTiersForAddon(AddonAsset baseAddon)
	{
		var found = true;
		var addon = baseAddon;
		var items = new List<AddonAsset>{ baseAddon };
		while (found)
		{
			found = false;
			foreach (var item in Items)
			{
				var itemAddon = item as AddonAsset;
				if (itemAddon != null && itemAddon.BaseItem == addon.Id)
				{
					found = true;
					items.Add(itemAddon);
					addon = itemAddon;
					break;
				}
			}
		}

		return items;
	}

	/// <summary>
	/// The server receives the passed ids even when a setter ignores an unowned item. The ship must
	/// not be null.
	/// </summary>
	public static void ModifyActiveSetup(AddonAsset addon, ShipAsset ship)
	{
		ActiveShip = ship;
		ActiveAddon = addon;
		
		WebService.ModifyActiveSetup(ship.Id, addon.Id);
	}

	#endregion

}
