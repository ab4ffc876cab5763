using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MeldeNor.Advertisement
{
	/// <summary>
	/// Shows ads through the AdProvider components on its object and children, one ad at a time.
	/// Interstitial and video ads are forced on the player, so they are dropped after an in-app
	/// purchase; rewarded ads are asked for and always go ahead.
	/// </summary>
	internal class AdManager : MonoBehaviour
	{
		public delegate void AdCallback(AdResult result);

		public class Configurations
		{
			public bool HasPurchasedIAP;
		}

		public static AdManager Current;

		const string ConfigurationFile = "adconfig.txt";
		// How long a timeOut request waits for an ad to become ready.
		const float PrepareTimeOut = 5f;

		public Configurations CurrentConfigurations = new Configurations();

		AdProvider[] _providers = new AdProvider[0];
		bool _busy;
		bool _skipNext;

		public IEnumerable<AdProvider> Providers
		{
			get { return _providers; }
		}

		void Awake()
		{
			Current = this;
			_providers = GetComponentsInChildren<AdProvider>();
			string path = ConfigurationPath;
			if (File.Exists(path)) {
				CurrentConfigurations.HasPurchasedIAP = File.ReadAllText(path).Trim() == "HasPurchasedIAP=1";
			}
		}

		void Start()
		{
			foreach (var provider in _providers) {
				provider.Initialize();
			}
		}

		void OnDestroy()
		{
			if (Current == this)
				Current = null;
		}

		static string ConfigurationPath
		{
			get { return Path.Combine(Application.persistentDataPath, ConfigurationFile); }
		}

		public void SaveConfigurationToDisk()
		{
			File.WriteAllText(ConfigurationPath, "HasPurchasedIAP=" + (CurrentConfigurations.HasPurchasedIAP ? 1 : 0));
		}

		/// <summary>
		/// Caches the type at every provider, so whichever one shows it later has it ready.
		/// </summary>
		public void FetchAd(global::AdType type)
		{
			foreach (var provider in _providers) {
				provider.Fetch(type);
			}
		}

		/// <summary>
		/// Shows the ad with chance percent probability after delay seconds, through provider or else
		/// the first provider that gets one ready. True means cb will hear the outcome; false means
		/// nothing is shown and cb is never called. skipNextAds drops the next forced ad after this
		/// one; timeOut gives up (Failed) when no ad is ready in PrepareTimeOut seconds.
		/// </summary>
		public bool ShowAd(global::AdType type, int chance, AdCallback cb = null, float delay = 0f, bool skipNextAds = false, bool timeOut = false, AdProvider provider = null)
		{
			return Show(type, chance, cb, delay, skipNextAds, timeOut, provider, PageId.Generic);
		}

		/// <summary>
		/// An ad placed on the given pages, always shown when allowed; the pages go to the provider as
		/// its tag.
		/// </summary>
		public bool ShowAd(global::AdType type, PageId pages)
		{
			return Show(type, 100, null, 0f, false, false, null, pages);
		}

		bool Show(global::AdType type, int chance, AdCallback cb, float delay, bool skipNextAds, bool timeOut, AdProvider provider, PageId pages)
		{
			if (_busy || (provider == null && _providers.Length == 0)) {
				return false;
			}
			bool forced = type != global::AdType.Rewarded;
			if (forced && CurrentConfigurations.HasPurchasedIAP) {
				return false;
			}
			if (Random.Range(0, 100) >= chance) {
				return false;
			}
			if (forced && _skipNext) {
				_skipNext = false;
				return false;
			}
			_busy = true;
			Work.Do(ShowE(type, cb, delay, skipNextAds, timeOut, provider, pages.ToString()));
			return true;
		}

		IEnumerator ShowE(global::AdType type, AdCallback cb, float delay, bool skipNextAds, bool timeOut, AdProvider provider, string tag)
		{
			var request = new AdProvider.AdRequest(cb, () => _busy = false);
			if (delay > 0f) {
				yield return Work.Delay(delay);
			}
			float deadline = timeOut ? Time.realtimeSinceStartup + PrepareTimeOut : float.MaxValue;
			foreach (var candidate in provider != null ? new[] { provider } : _providers) {
				Work prepare = candidate.Prepare(type);
				while (!prepare.IsCompleted && Time.realtimeSinceStartup < deadline) {
					yield return null;
				}
				if (!prepare.IsCompleted) {
					prepare.Cancel();
					break;
				}
				if (prepare.Status == WorkStatus.RanToCompletion) {
					Utils.Printf("ADS - showing {0} through {1}", type, candidate.GetType().Name);
					if (skipNextAds && type != global::AdType.Rewarded) {
						_skipNext = true;
					}
					AdProvider.Callback = request;
					candidate.ShowAd(type, tag);
					yield break;
				}
			}
			Utils.Printf("ADS - no {0} ad could be prepared", type);
			request.Process(AdResult.Failed);
		}
	}
}
