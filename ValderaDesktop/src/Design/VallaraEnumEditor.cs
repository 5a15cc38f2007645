using System.Drawing.Design;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Editor of an enum property; AddNullValue adds a null entry to the values offered.
	/// </summary>
	public class VallaraEnumEditor : UITypeEditor
	{
		private bool _addNullValue;

		public VallaraEnumEditor()
		{
		}

		protected bool AddNullValue
		{
			get { return _addNullValue; }
			set { _addNullValue = value; }
		}
	}
}
