using System;

/// <summary>
/// Int32 bits, as EnumUtils.Add and Has expect.
/// </summary>
[Flags]
internal enum SubworkFlags
{
	None = 0,
	// a fault or halt of the subwork reaches its parent
	Important = 1,
	// the subwork is canceled together with its parent
	Dependent = 2
}
