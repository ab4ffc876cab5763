namespace MeldeNor.Advertisement
{
	/// <summary>
	/// Lets MeldeNor.Advertisement.AdType.X name the global AdType. Unqualified AdType outside this
	/// namespace still finds the global enum, which wins over imported names.
	/// </summary>
	internal static class AdType
	{
		public const global::AdType Interstitial = global::AdType.Interstitial;
		public const global::AdType Rewarded = global::AdType.Rewarded;
	}
}
