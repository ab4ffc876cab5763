namespace MeldeNor.Advertisement
{
	/// <summary>
	/// The pages an ad is placed on, combined as flags.
	/// </summary>
	[System.Flags]
	internal enum PageId
	{
		Generic = 1 << 0,
		ApplicationLoading = 1 << 1
	}
}
