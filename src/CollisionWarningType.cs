/*
 * Flags enum: DistanceAndTime has both bits set, so warnings combine with bitwise or.
 */
using System;

[Flags]
public enum CollisionWarningType
{
	None = 0,
	Distance = 1,
	Time = 2,
	DistanceAndTime = Distance | Time
}
