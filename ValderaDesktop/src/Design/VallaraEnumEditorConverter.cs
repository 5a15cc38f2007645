using System.ComponentModel;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Converter paired with VallaraEnumEditor.
	/// </summary>
	public class VallaraEnumEditorConverter : TypeConverter
	{
	}
}
