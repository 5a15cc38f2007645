/*
 * Serializable three-valued setting: No is negative, Ignore is zero, Yes is positive.
 */
using System;

namespace Valdera.Kernel.Core
{
	[Serializable]
	public enum PrinoraTriState
	{
		No = -1,
		Ignore = 0,
		Yes = 1,
	}
}
