/*
 * Connects the AerServ ad SDK to the AdProvider base class. Initialize starts the SDK with the
 * site id, and PrepareAdInner reports success at once for the supported types. ShowAd loads the
 * placement for the requested type, and the SDK reports back through the static
 * aerServEventCallBack. That callback splits the event's argument string, passes a matching
 * AdResult to the shared static AdProvider.Callback when one is set, and logs a description. Any
 * exception raised while handling an event is caught and logged instead of reaching the SDK.
 */
using System;
using System.Collections;
using UnityEngine;

internal class AdProviderAerServ : AdProvider
{
    private const string REWARDED_PLC = "YOUR_AERSERV_REWARDED_PLACEMENT_ID";
    private const string INTERSTITIAL_PLC = "YOUR_AERSERV_INTERSTITIAL_PLACEMENT_ID";
    private const string VIDEO_PLC = "YOUR_AERSERV_VIDEO_PLACEMENT_ID";
    private const string SITE_ID = "YOUR_AERSERV_SITE_ID";

    /// <summary>
    /// ShowAd sets this to the placement it most recently requested; it starts as the rewarded
    /// placement.
    /// </summary>
    private string loaded_plc = REWARDED_PLC;

    public override void CleanUp()
	{
		base.CleanUp();
	}

	public override void CloseAd(string tag)
	{
	
	}

	public override void Initialize()
	{
		base.Initialize();
        // The SDK is started with the site id only after the base class has initialized.
        AerServ.SDK.InitSdk(SITE_ID);
	}

    protected override void FetchInner(AdType type)
    {
        switch (type)
        {
            case AdType.Interstitial:
                break;
            case AdType.Rewarded:
                break;
            case AdType.Video:
                break;
            case AdType.None:
            default:
                break;

        }
    }
	/// <summary>
	/// No SDK call happens here: each supported type completes PrepareWork with true immediately,
	/// and the actual load happens later in ShowAd. None or any other type halts the work with an
	/// error message.
	/// </summary>
	protected override IEnumerator PrepareAdInner(AdType type)
	{
		switch (type)
		{
			case AdType.Interstitial:
                PrepareWork.MarkComplete( true );
                break;

			case AdType.Video:
                PrepareWork.MarkComplete( true );
                break;

			case AdType.Rewarded:
                PrepareWork.MarkComplete( true );
                break;

			default:
				yield return Work.Halt("AerServ: Unsupported ad type");
				break;
		}
		yield break;
	}

	/// <summary>
	/// LoadInterstitial is used for all three types, each with its own placement id. A type of None
	/// matches no case, so nothing is loaded and no event will follow.
	/// </summary>
	public override void ShowAd(AdType type, string tag)
	{
		switch (type)
		{
			case AdType.Interstitial:       
                loaded_plc = INTERSTITIAL_PLC; 
                AerServ.SDK.LoadInterstitial(INTERSTITIAL_PLC, aerServEventCallBack, null);
				break;

			case AdType.Rewarded:
                loaded_plc = REWARDED_PLC; 
                AerServ.SDK.LoadInterstitial(REWARDED_PLC, aerServEventCallBack, null);
				break;

			case AdType.Video:
                loaded_plc = VIDEO_PLC;
                AerServ.SDK.LoadInterstitial(VIDEO_PLC, aerServEventCallBack, null);
				break;
    	}
	}
    /// <summary>
    /// The attribute lets native code call this method through the OnAerServEvent delegate type.
    /// That is why the method is static and reaches the provider only through the static
    /// AdProvider.Callback.
    /// </summary>
    [MonoPInvokeCallback(typeof(AerServ.OnAerServEvent))]
    static void aerServEventCallBack(int eventType, string args)
    {
        try
        {
            // Fields are separated by '|', so "timeout|3" becomes ["timeout","3"]. A null args
            // leaves strings null, and any case that indexes it then throws into the catch block.
            var strings = args == null ? null : args.Split('|');
            string eventString = string.Empty;
            // Events map to results as follows: loaded to Opened, completed to Closed, clicked to
            // AdClicked and dismissed to Canceled.
            switch (eventType)
            {
                case 0://AD_FAILED:
                    // Field 0 holds the failure message, and the code in field 1 is added only
                    // when it is present.
                    eventString += "AD_FAILED invoked! message: " + strings[0];
                    if (strings.Length > 1) { eventString += "\n, code: " + strings[1]; }
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.Failed);
                    }
                    break;

                case 1://AD_LOADED:
                    eventString += "AD_LOADED invoked!";
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.Opened);
                    }
                    break;

                case 2://AD_COMPLETED:
                    eventString += "AD_COMPLETED invoked!";
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.Closed);
                    }
                    break;

                case 3://AD_CLICKED:
                    eventString += "AD_CLICKED invoked!";
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.AdClicked);
                    }
                    break;

                case 4://AD_DISMISSED:
                    eventString += "AD_DISMISSED invoked!";
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.Canceled);
                    }
                    break;

                // This event is only logged. Code 6 and unknown codes fall to the default case and
                // log an empty description.
                case 5://PRELOAD_READY:
                    eventString += "PRELOAD_READY invoked!";
                    break;

                // Only logged; needs at least four fields, and fewer throws and is caught below.
                case 7://VC_READY:
                    eventString += "VC_READY invoked! Name: " + strings[0] + ", Amount: " + strings[1] + ", Buyer name: " + strings[2] + ", Buyer price: " + strings[3];
                    break;

                // This reports Closed, the same result as AD_COMPLETED. Like VC_READY, it needs
                // four fields.
                case 8://VC_REWARDED:
                    eventString += "VC_REWARDED invoked! Name: " + strings[0] + ", Amount: " + strings[1] + ", Buyer name: " + strings[2] + ", Buyer price: " + strings[3];
                    if (AdProvider.Callback != null)
                    {
                        AdProvider.Callback.Process(AdResult.Closed);
                    }
                    break;

                default:
                    break;
            }
            // The log line comes after the switch, so an event whose handling throws is logged
            // only by the catch block.
            Utils.Printf("AerServ : {0} ", eventString);
        }
        catch (Exception e)
        {
            Utils.Printf("AerServ EXCEPTION : {0}", e.ToString());
        }
    }
}
