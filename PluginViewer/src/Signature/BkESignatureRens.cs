namespace PluginViewer.Signature
{
	/// <summary>
	/// Signature summary of one block (or one SEPA document) of a file: number of payments,
	/// account, currency, total, smallest and largest amount.
	/// </summary>
	public class BkESignatureRens
	{
		public string NombreVirement { get; set; }
		public string Compte { get; set; }
		public string Device { get; set; }
		public string MontantTotal { get; set; }
		public string MontantInferieur { get; set; }
		public string MontantSuperieur { get; set; }
		public BkESignatureFichier Parent { get; set; }
	}
}
