namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
	/// <summary>
	/// Names of the unit codes (UN/ECE recommendation 20) of the invoice lines, one resource a code
	/// (EdiFactUnitCode.resx).
	/// </summary>
	internal class EdiFactUnitCode
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
					resourceMan = new global::System.Resources.ResourceManager("Eai.Services.Facturage.AnalyseInvoiceAll.EdiFactUnitCode", typeof(EdiFactUnitCode).Assembly);
				return resourceMan;
			}
		}
	}
}
