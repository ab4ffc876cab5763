// Stand-in for the AerServ SDK: LoadInterstitial loads and plays the ad at once, reporting AD_LOADED then AD_COMPLETED.
using UnityEngine;

namespace AerServ
{
	public delegate void OnAerServEvent(int eventType, string args);

	public static class SDK
	{
		// Event codes as AdProviderAerServ reads them.
		const int AdFailed = 0;
		const int AdLoaded = 1;
		const int AdCompleted = 2;

		static string siteId;

		public static void InitSdk(string siteId)
		{
			SDK.siteId = siteId;
			Debug.Log("AerServ: initialized");
		}

		public static void LoadInterstitial(string placement, OnAerServEvent callback, string[] keywords)
		{
			if (callback == null)
				return;
			if (siteId == null) {
				callback(AdFailed, "SDK not initialized|1");
				return;
			}
			Debug.Log("AerServ: ad shown for placement " + placement);
			callback(AdLoaded, placement);
			callback(AdCompleted, placement);
		}
	}
}
