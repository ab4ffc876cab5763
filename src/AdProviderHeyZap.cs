/*
 * Connects the Heyzap SDK to the AdProvider base for interstitial, video and rewarded ads. Each
 * type has its own static display listener that receives state strings. PrepareAdInner installs
 * the listener, then either completes PrepareWork at once when an ad is available or fetches one.
 * In that case the listener's "available" or "fetch_failed" state finishes the work. The same
 * listener turns show, hide, click and audio states into Callback results and sound toggles.
 * "hide" ends in CleanUp, which removes all three listeners.
 */
using System;
using System.Collections;
using Heyzap;

internal class AdProviderHeyZap : AdProvider
{
	const string APIKEY = "YOUR_HEYZAP_PUBLISHER_ID";

	public AdProviderHeyZap() : base()
	{
	}

	public override void CleanUp()
	{
		base.CleanUp();
		// Clearing every listener stops later state strings from reaching this instance until
		// PrepareAdInner installs one again.
		HZIncentivizedAd.setDisplayListener(null);
		HZVideoAd.setDisplayListener(null);
		HZInterstitialAd.setDisplayListener(null);
	}

	public override void CloseAd(string tag) { }

	public override void Initialize()
	{
		base.Initialize();
		HeyzapAds.start(APIKEY, 0);
	}

	protected override IEnumerator PrepareAdInner(AdType type)
	{
		switch (type)
		{
			case AdType.Interstitial:
				// The listener is set before fetch so that the "available" state produced by the
				// fetch reaches PrepareWork.
				HZInterstitialAd.setDisplayListener(DisplayListenerListener);
				if (!HZInterstitialAd.isAvailable())
				{
					HZInterstitialAd.fetch();
					// If the current work is cancelled, the listener is detached so a late
					// "available" or "fetch_failed" is not delivered here.
					Work.Factory.Current.OnCancel((sender, e) => HZInterstitialAd.setDisplayListener(null));
				}
				else
				{
					PrepareWork.MarkComplete(true);
				}
				break;
			case AdType.Video:
				HZVideoAd.setDisplayListener(DisplayListenerListener);
				if (!HZVideoAd.isAvailable())
				{
					HZVideoAd.fetch();
					Work.Factory.Current.OnCancel((sender, e) => HZVideoAd.setDisplayListener(null));
				}
				else
				{
					PrepareWork.MarkComplete(true);
				}
				break;
			case AdType.Rewarded:
				HZIncentivizedAd.setDisplayListener(IncentivizedDisplayListenerListener);
				if (!HZIncentivizedAd.isAvailable())
				{
					HZIncentivizedAd.fetch();
					Work.Factory.Current.OnCancel((sender, e) => HZIncentivizedAd.setDisplayListener(null));
				}
				else
				{
					PrepareWork.MarkComplete(true);
				}
				break;
		}
		// Nothing is awaited here. Completion comes through the listener, or already happened in
		// the available branch.
		yield break;
	}

	/// <summary>
	/// Fetches without installing a listener, so results only reach a listener already set by
	/// PrepareAdInner.
	/// </summary>
	protected override void FetchInner(AdType type)
	{
		switch (type)
		{
			case AdType.None:
				break;
			case AdType.Interstitial:
				HZInterstitialAd.fetch();
				break;
			case AdType.Video:
				HZVideoAd.fetch();
				break;
			case AdType.Rewarded:
				HZIncentivizedAd.fetch();
				break;
		}
	}

	/// <summary>
	/// Every state is checked by its own if, and strings that match none are only logged. Only the
	/// prepare states check PrepareWork for null. For example, "show" mutes sound and reports
	/// Opened.
	/// </summary>
	void DisplayListenerListener(string adstate, string tag)
	{
		Utils.Printf("ADS - HeyZap Listener returned\tState: {0}", adstate);

		if (adstate.Equals("available") && PrepareWork != null)
		{
			PrepareWork.MarkComplete(true);
		}
		if (adstate.Equals("fetch_failed"))
		{
			GA.API.Error.NewEvent(GA_Error.SeverityType.info, "AdFramework - HeyZap - Fetch failed event");
			if (PrepareWork != null)
			{
				PrepareWork.MarkHalted("Fetch failed");
			}
		}
		if (adstate.Equals("hide"))
		{
			Utils.Printf("callback is null: {0}", Callback == null);
			AdExtensions.EnableSound();
			// Sound is restored before Closed is reported, and CleanUp runs last so no further
			// states arrive for this ad.
			Callback.Process(AdResult.Closed);
			CleanUp();
		}
		if (adstate.Equals("show"))
		{
			AdExtensions.DisableSound();
			Callback.Process(AdResult.Opened);
		}
		if (adstate.Equals("failed"))
		{
			GA.API.Error.NewEvent(GA_Error.SeverityType.info, "AdFramework - HeyZap - Failed event");
			Callback.Process(AdResult.Failed);
		}
		if (adstate.Equals("click"))
		{
			Callback.Process(AdResult.AdClicked);
		}
		if (adstate.Equals("audio_starting"))
		{
			// The audio states toggle sound in step with the ad's own audio, just as show and hide
			// do.
			Callback.Process(AdResult.AudioStarting);
			AdExtensions.DisableSound();
		}
		if (adstate.Equals("audio_finished"))
		{
			Callback.Process(AdResult.AudioFinished);
			AdExtensions.EnableSound();
		}
	}

	/// <summary>
	/// For rewarded ads sound is muted here before the shared handling. "show" therefore mutes
	/// twice, and every other state behaves the same as for the other types.
	/// </summary>
	void IncentivizedDisplayListenerListener(string adstate, string tag)
	{
		if (adstate.Equals("show"))
		{
			AdExtensions.DisableSound();
		}
		DisplayListenerListener(adstate, tag);
	}

	public override void ShowAd(AdType type, string tag)
	{
		switch (type)
		{
			case AdType.Interstitial:
				// Shows without checking availability. Any failure reaches Callback as the
				// "failed" state through the listener.
				HZInterstitialAd.show();
				break;
			case AdType.Video:
				HZVideoAd.show();
				break;
			case AdType.Rewarded:
				HZIncentivizedAd.show();
				break;
		}
	}
}
