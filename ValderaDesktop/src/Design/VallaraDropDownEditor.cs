using System.Drawing.Design;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Editor of a text property shown with a drop-down in the property grid.
	/// </summary>
	public class VallaraDropDownEditor : UITypeEditor
	{
	}
}
