// Stand-in for the Chartboost SDK (ChartboostSDK): ads cache at once and a shown ad displays and closes at once, through its static events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		public CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString() { return name; }
	}

	public enum CBImpressionError
	{
		Internal,
		NoAdFound
	}

	public enum CBClickError
	{
		Internal
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, CBClickError> didFailToRecordClick;

		static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();

		public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location); }

		public static bool hasRewardedVideo(CBLocation location) { return rewardedVideos.Contains(location); }

		public static void cacheInterstitial(CBLocation location)
		{
			interstitials.Add(location);
			if (didCacheInterstitial != null)
				didCacheInterstitial(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			rewardedVideos.Add(location);
			if (didCacheRewardedVideo != null)
				didCacheRewardedVideo(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!interstitials.Remove(location)) {
				if (didFailToLoadInterstitial != null)
					didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
				return;
			}
			Debug.Log("Chartboost: interstitial shown at " + location);
			if (didDisplayInterstitial != null)
				didDisplayInterstitial(location);
			if (didCloseInterstitial != null)
				didCloseInterstitial(location);
		}

		/// <summary>
		/// A shown video raises no completion or reward event here, while the real SDK reports a
		/// fully watched rewarded video through didCompleteRewardedVideo with the reward amount.
		/// </summary>
		public static void showRewardedVideo(CBLocation location)
		{
			if (!rewardedVideos.Remove(location)) {
				if (didFailToLoadRewardedVideo != null)
					didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
				return;
			}
			Debug.Log("Chartboost: rewarded video shown at " + location);
			if (didDisplayRewardedVideo != null)
				didDisplayRewardedVideo(location);
			if (didCloseRewardedVideo != null)
				didCloseRewardedVideo(location);
		}
	}
}
