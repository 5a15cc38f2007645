using System.ComponentModel;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Converter of a text property edited in a drop-down whose text may also be typed.
	/// </summary>
	public class VallaraEditableDropDownConverter : StringConverter
	{
	}
}
