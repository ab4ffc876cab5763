namespace MeldeNor.Networking
{
	/// <summary>
	/// Statuses are compared by order, so values rise with connectivity and Online is the highest.
	/// </summary>
	public enum NetworkStatus
	{
		NotYetKnown,
		Offline,
		NoInternet,
		ServerOffline,
		Blocked,
		DataConnected,
		WifiConnected,
		DataAndWifiConnected,
		LocalUserLoginStarted,
		Online
	}

	/// <summary>
	/// The older name of the statuses that Settings still uses.
	/// </summary>
	public static class NetworkConnectionStatus
	{
		public const NetworkStatus LocalUserLoginStarted = NetworkStatus.LocalUserLoginStarted;
	}
}
