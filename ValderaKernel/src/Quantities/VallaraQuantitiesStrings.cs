/*
 * Makes the resource-string base class instantiable without adding any members.
 */
namespace Valdera.Kernel.Quantities
{
	internal sealed class VallaraQuantitiesStrings : VallaraQuantitiesStringsBase
	{
		#region Constructor...

		public VallaraQuantitiesStrings(): base()
		{
		}

		#endregion
	}
}
