/*
 * On click, logs a design event, finds the crystal asset with Id 30 among the current items, and
 * opens the store screen or sets its redirect to that asset.
 */
using System;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;

public class WatchRewardedAdButton : MonoBehaviour
{
	public void OnClick()
	{
		GameAnalytics.NewDesignEvent("mainmenu:button:WatchAd");

        CrystalAsset[] choices = AssetManager.Current.Items.Where(i => { return i is CrystalAsset; })
											  .Select(i => { return i as CrystalAsset; })
											  .ToArray();

        CrystalAsset purchaseAsset = Array.Find(choices, (a) => { return a.Id == 30; });

        StoreScreen.OpenOrSetRedirect(purchaseAsset);
	}
}
