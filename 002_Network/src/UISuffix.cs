/*
 * Byte-sized flags for asset suffixes, where HD, Retina and VIP combine and None is zero.
 */
using System;

[Flags]
public enum UISuffix : byte
{
	None = 0,
	HD = 1,
	Retina = 2,
	VIP = 4
}
