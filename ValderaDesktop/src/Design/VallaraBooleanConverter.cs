using System.ComponentModel;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Converter of a boolean property kept as text: offers "true" and "false" and still takes
	/// any other text (an expression such as "=x").
	/// </summary>
	public class VallaraBooleanConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new string[] { "true", "false" });
		}
	}
}
