/*
 * On click, asks the ad manager to show an interstitial or video ad, depending on the inspector
 * choice, through a forced ChartBoost or HeyZap provider, and logs the result.
 */
using System;
using MeldeNor.Advertisement;
using UnityEngine;
using LinqHack;

class testad : MonoBehaviour
{
	[SerializeField]
	TestAdType Type;

	void OnClick()
	{
		// Takes the first registered provider of each concrete type so ShowAd is tied to that
		// provider.
		var chartboost = LinqUtils.First(AdManager.Current.Providers, arg => arg is AdProviderChartBoost) as AdProviderChartBoost;
		var heyzap = LinqUtils.First(AdManager.Current.Providers, arg => arg is AdProviderHeyZap) as AdProviderHeyZap;

		switch (Type)
		{
			case TestAdType.CBInterstitial:
				AdManager.Current.ShowAd(AdType.Interstitial, 100, Callback, 0f, false, false, chartboost);
				break;
			case TestAdType.HZInterstitial:
				AdManager.Current.ShowAd(AdType.Interstitial, 100, Callback, 0f, false, false, heyzap);
				break;
			case TestAdType.HZVideo:
				AdManager.Current.ShowAd(AdType.Video, 100, Callback, 0f, false, false, heyzap);
				break;
		}
	}

	void Callback(AdResult res)
	{
		Utils.Printf("Test callback result: {0}", res);
	}

	enum TestAdType
	{
		CBInterstitial,
		HZInterstitial,
		HZVideo
	}
}
