using System;
using System.ComponentModel.Design;
using Valdera.Kernel.Core;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Marked obsolete in favour of the VallaraNullEnumConverter converter.
	/// </summary>
	[System.Obsolete("Cet éditeur n'est plus utile, il faut utiliser le Converter VallaraNullEnumConverter.")]
	public class VallaraNullEnumEditor : VallaraEnumEditor
	{
		public VallaraNullEnumEditor() : base()
		{
			AddNullValue = true;
		}
	}
}
