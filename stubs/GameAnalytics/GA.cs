// Stand-in for GameAnalytics (the old GA.API and the newer GameAnalyticsSDK): each event is one Debug.Log line.
using UnityEngine;

public static class GA
{
	public static readonly GA_API API = new GA_API();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_Error Error = new GA_Error();
}

public class GA_Design
{
	public void NewEvent(string eventName, float eventValue)
	{
		Debug.Log("GA design: " + eventName + " = " + eventValue);
	}
}

public class GA_Error
{
	public enum SeverityType
	{
		critical,
		error,
		warning,
		info,
		debug
	}

	public void NewEvent(SeverityType severity, string message)
	{
		Debug.Log("GA error [" + severity + "]: " + message);
	}

	public void NewErrorEvent(SeverityType severity, string message)
	{
		NewEvent(severity, message);
	}
}

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName)
		{
			Debug.Log("GA design: " + eventName);
		}
	}
}
