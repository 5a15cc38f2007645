/*
 * Obsolete converter that makes the grid offer the enum's standard values while also accepting
 * typed values outside that list.
 */
using System;
using System.ComponentModel;

namespace Valdera.Desktop.Design
{
	[System.Obsolete("Use VallaraNullEnumConverter instead.")]
	public sealed class VallaraNullEnumEditorConverter : VallaraEnumEditorConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}
	}
}
