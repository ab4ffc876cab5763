/*
 * Connects the Chartboost SDK to the AdProvider base for interstitial and rewarded ads, using only
 * the default location. Initialize adds the Chartboost component. PrepareAdInner completes
 * PrepareWork at once if an ad is already cached. Otherwise it subscribes to the SDK's static
 * cache and load-failure events, and those handlers later complete or halt PrepareWork. ShowAd
 * subscribes the display, click and close handlers only when an ad is cached. A close then reports
 * AdClosed and calls CleanUp, which detaches all of them.
 */
using System.Collections;
using ChartboostSDK;

internal class AdProviderChartBoost : AdProvider
{
	public AdProviderChartBoost() : base()
	{
	}
	/// <summary>
	/// Chartboost events are static, so handlers stay attached across ads until removed here.
	/// Removing a delegate that was never added does nothing in C#, so this is fine after any mix
	/// of prepare and show calls.
	/// </summary>
	public override void CleanUp() { base.CleanUp(); Chartboost.didFailToRecordClick -= HandledidFailToRecordClick; Chartboost.didCacheRewardedVideo -= HandledidCacheRewardedVideo; Chartboost.didClickRewardedVideo -= HandledidClickRewardedVideo; Chartboost.didFailToLoadRewardedVideo -= HandledidFailToLoadRewardedVideo; Chartboost.didCloseRewardedVideo -= HandledidCloseRewardedVideo; Chartboost.didDisplayRewardedVideo -= HandledidDisplayRewardedVideo; Chartboost.didCacheInterstitial -= HandledidCacheInterstitial; Chartboost.didFailToLoadInterstitial -= HandledidFailToLoadInterstitial; Chartboost.didClickInterstitial -= HandledidClickInterstitial; Chartboost.didCloseInterstitial -= HandledidCloseInterstitial; Chartboost.didDisplayInterstitial -= HandledidDisplayInterstitial; }
	public override void CloseAd(string tag) { }
	/// <summary>
	/// Checking first means repeated Initialize calls don't stack extra Chartboost components on
	/// the same GameObject.
	/// </summary>
	public override void Initialize() { base.Initialize(); if (gameObject.GetComponent<Chartboost>() == null) { gameObject.AddComponent<Chartboost>(); } }
	/// <summary>
	/// Fires for any rewarded video that gets cached, including one requested by FetchInner, once
	/// this handler is attached.
	/// </summary>
	void HandledidCacheRewardedVideo(CBLocation obj) { PrepareWork.MarkComplete(true); }
	void HandledidFailToLoadRewardedVideo(CBLocation arg1, CBImpressionError arg2)
	{
		PrepareWork.MarkHalted("Rewarded video load failed");
	}
	void HandledidCacheInterstitial(CBLocation obj) { PrepareWork.MarkComplete(true); }
	void HandledidFailToLoadInterstitial(CBLocation arg1, CBImpressionError arg2)
	{
		PrepareWork.MarkHalted("Interstitial load failed");
	}
	/// <summary>
	/// Requests caching without attaching any handler, so the result only reaches handlers already
	/// attached by PrepareAdInner. Video and None request nothing.
	/// </summary>
	protected override void FetchInner(AdType type)
	{
		switch (type)
		{
			case AdType.None:
				break;
			case AdType.Interstitial:
				Chartboost.cacheInterstitial(CBLocation.Default);
				break;
			case AdType.Video:
				break;
			case AdType.Rewarded:
				Chartboost.cacheRewardedVideo(CBLocation.Default);
				break;
			default:
				break;
		}
	}
	protected override IEnumerator PrepareAdInner(AdType type)
	{
		switch (type)
		{
			case AdType.Interstitial:
				// An ad that is already cached completes the work without subscribing, so no cache
				// event is awaited.
				if (Chartboost.hasInterstitial(CBLocation.Default))
				{
					PrepareWork.MarkComplete(true);
					yield break;
				}
				// Handlers are attached before cacheInterstitial so that a result raised during
				// that call is not missed.
				Chartboost.didCacheInterstitial += HandledidCacheInterstitial;
				Chartboost.didFailToLoadInterstitial += HandledidFailToLoadInterstitial;
				Chartboost.cacheInterstitial(CBLocation.Default);
				break;
			case AdType.Rewarded:
				if (Chartboost.hasRewardedVideo(CBLocation.Default))
				{
					PrepareWork.MarkComplete(true);
					yield break;
				}
				Chartboost.didCacheRewardedVideo += HandledidCacheRewardedVideo;
				Chartboost.didFailToLoadRewardedVideo += HandledidFailToLoadRewardedVideo;
				Chartboost.cacheRewardedVideo(CBLocation.Default);
				break;
			default:
				// Video, None and any other type end the preparation as halted with this message.
				yield return Work.Halt("ChartBoost: Unsupported ad type");
				yield break;
		}
		// The coroutine ends as soon as the request is made. The outcome arrives later through the
		// cache or failure handler.
		yield break;
	}
	public override void ShowAd(AdType type, string tag)
	{
		switch (type)
		{
			case AdType.Interstitial:
				// When nothing is cached, ShowAd returns without subscribing or reporting any
				// result to Callback.
				if (Chartboost.hasInterstitial(CBLocation.Default))
				{
					Chartboost.didClickInterstitial += HandledidClickInterstitial;
					Chartboost.didCloseInterstitial += HandledidCloseInterstitial;
					// The click-failure handler is shared by both ad types.
					Chartboost.didFailToRecordClick += HandledidFailToRecordClick;
					Chartboost.didDisplayInterstitial += HandledidDisplayInterstitial;
					Chartboost.showInterstitial(CBLocation.Default);
					return;
				}
				break;
			case AdType.Rewarded:
				if (Chartboost.hasRewardedVideo(CBLocation.Default))
				{
					Chartboost.didClickRewardedVideo += HandledidClickRewardedVideo;
					Chartboost.didCloseRewardedVideo += HandledidCloseRewardedVideo;
					Chartboost.didFailToRecordClick += HandledidFailToRecordClick;
					Chartboost.didDisplayRewardedVideo += HandledidDisplayRewardedVideo;
					Chartboost.showRewardedVideo(CBLocation.Default);
					return;
				}
				break;
		}
	}

	void HandledidDisplayRewardedVideo(CBLocation obj)
	{
		AdOpened();
	}
	void HandledidDisplayInterstitial(CBLocation obj)
	{
		AdOpened();
	}
	void HandledidCloseRewardedVideo(CBLocation obj)
	{
		// AdClosed runs before CleanUp, so the close is reported while the handlers are still
		// attached.
		AdClosed();
		CleanUp();
	}
	void HandledidClickRewardedVideo(CBLocation obj)
	{
		Callback.Process(AdResult.AdClicked);
	}
	void HandledidFailToRecordClick(CBLocation arg1, CBClickError arg2)
	{
		Callback.Process(AdResult.AdClickFailed);
	}
	void HandledidCloseInterstitial(CBLocation obj)
	{
		AdClosed();
		CleanUp();
	}
	void HandledidClickInterstitial(CBLocation obj)
	{
		// NGUI input is re-enabled on an interstitial click before the click is reported. The
		// rewarded click handler does not do this.
		NGUIInputManager.EnableInput();
		Callback.Process(AdResult.AdClicked);
	}
}
