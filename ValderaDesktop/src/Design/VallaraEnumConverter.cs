using System.ComponentModel;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Converter of an enum property shown in the property grid; a derived converter may offer
	/// a null value under its own label.
	/// </summary>
	public class VallaraEnumConverter : TypeConverter
	{
		public virtual bool SupportsNullValue
		{
			get { return false; }
		}

		public virtual string LabelForNullValue
		{
			get { return null; }
		}
	}
}
