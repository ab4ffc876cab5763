/*
 * Bit flags for the requested ad kinds; None (zero) means no kind is set.
 */
using System;

[Flags]
enum AdType
{
	None = 0,
	Interstitial = 1 << 0,
	Video = 1 << 1,
	Rewarded = 1 << 2
}
