using System.Drawing.Design;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Editor of a color property: the framework's color picker.
	/// </summary>
	public class VallaraColorEditor : ColorEditor
	{
	}
}
