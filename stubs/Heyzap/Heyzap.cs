// Stand-in for the Heyzap SDK: fetch makes an ad available at once, show runs it to the end at once, states go to the display listener.
using System;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void start(string publisherId, int options)
		{
			Debug.Log("Heyzap: started");
		}
	}

	public static class HZInterstitialAd
	{
		static readonly HZAdUnit unit = new HZAdUnit("interstitial", false);

		public static void setDisplayListener(Action<string, string> listener) { unit.Listener = listener; }
		public static void fetch() { unit.Fetch(); }
		public static bool isAvailable() { return unit.Available; }
		public static void show() { unit.Show(); }
	}

	public static class HZVideoAd
	{
		static readonly HZAdUnit unit = new HZAdUnit("video", false);

		public static void setDisplayListener(Action<string, string> listener) { unit.Listener = listener; }
		public static void fetch() { unit.Fetch(); }
		public static bool isAvailable() { return unit.Available; }
		public static void show() { unit.Show(); }
	}

	public static class HZIncentivizedAd
	{
		static readonly HZAdUnit unit = new HZAdUnit("incentivized", true);

		public static void setDisplayListener(Action<string, string> listener) { unit.Listener = listener; }
		public static void fetch() { unit.Fetch(); }
		public static bool isAvailable() { return unit.Available; }
		public static void show() { unit.Show(); }
	}

	// One ad format: its availability and listener. The listener is read again before each state,
	// since a handler may replace it.
	internal class HZAdUnit
	{
		const string Tag = "default";

		readonly string kind;
		readonly bool incentivized;
		public Action<string, string> Listener;
		public bool Available;

		public HZAdUnit(string kind, bool incentivized)
		{
			this.kind = kind;
			this.incentivized = incentivized;
		}

		void Report(string state)
		{
			if (Listener != null)
				Listener(state, Tag);
		}

		public void Fetch()
		{
			Available = true;
			Report("available");
		}

		public void Show()
		{
			if (!Available) {
				Report("failed");
				return;
			}
			Available = false;
			Debug.Log("Heyzap: " + kind + " ad shown");
			Report("show");
			if (incentivized)
				Report("incentivized_result_complete");
			Report("hide");
		}
	}
}
