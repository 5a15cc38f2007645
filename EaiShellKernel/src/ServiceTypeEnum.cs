namespace Eai.Shell.Kernel
{
	/// <summary>
	/// The declaration services of the portal. Same members and values as the portal's
	/// Eai.Shell.Model.SagePortal.ServiceTypeEnum, so a value converts by number or by name; stored
	/// by number (notification e-mails), so new members go at the end.
	/// </summary>
	public enum ServiceTypeEnum
	{
		EdiTva,
		EdiTdfc,
		EdiDucs,
		EdiDads,
		EdiBank,
		EdiAffacturage,
		EdiDue,
		EdiDna,
		EdiIjss,
		EdiIjssInscription,
		Dadsu_Assur,
		EdiRibToIban,
		EdiFacturage,
		EdiDadsInscription,
		EdiEfacture,
		EdiPaiement,
		EdiAttestationEmployeur,
		EdiDsij,
		EdiCnamInscription,
		EdiRequete,
		EdiDsn,
	}
}
