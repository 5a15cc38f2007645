using Valdera.Kernel.Core;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Lets the enum value be null, shown in the grid as VallaraDesignStringsBase.NullEnum.
	/// </summary>
	public class VallaraNullEnumConverter : VallaraEnumConverter
	{
		public override bool SupportsNullValue
		{
			get { return true; }
		}

		public override string LabelForNullValue
		{
			get { return VallaraDesignStringsBase.NullEnum; }
		}
	}
}
