// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the parties of the VAT return pivot
// (emitter, writer, tax debtor, address, declaration period); only the members that part 029 sets.
using System;

namespace SageEdiTvaLib
{
	/// <summary>The software that produces the return</summary>
	public class EdiTVAEmetteur
	{
		public string NomApplication { get; set; }
		public string CodeApplication { get; set; }
		public string VersionApplication { get; set; }
		public string Nom { get; set; }
		public string Code { get; set; }
		public string EMail { get; set; }
	}

	public class EdiTVAAdresse
	{
		public short Numero { get; set; }
		public string Voie { get; set; }
		public string Complement { get; set; }
		public string CodePostal { get; set; }
		public string Ville { get; set; }
		public string Pays { get; set; }
		public string CodePays { get; set; }
	}

	/// <summary>Who writes and sends the return (the debtor itself or a third party)</summary>
	public class EdiTVARedacteur
	{
		private EdiTVAAdresse _adresse = new EdiTVAAdresse();
		public EdiTVAAdresse Adresse { get { return _adresse; } }
		public string Nom { get; set; }
		public string SIRET { get; set; }
		public string Telephone { get; set; }
		public string EMail { get; set; }
	}

	/// <summary>The company liable to VAT and its signatory</summary>
	public class EdiTVARedevable
	{
		private EdiTVAAdresse _adresse = new EdiTVAAdresse();
		public EdiTVAAdresse Adresse { get { return _adresse; } }
		public string NomSociete { get; set; }
		public string Representant { get; set; }
		public string Fonction { get; set; }
		public string Telephone { get; set; }
		public string EMail { get; set; }
		public string FRP { get; set; }
		public string SIRET { get; set; }
		public string TVAIntracom { get; set; }
	}

	/// <summary>The period the return covers</summary>
	public class EdiTVADeclaration
	{
		public DateTime Debut { get; set; }
		public DateTime Fin { get; set; }
	}

	/// <summary>Identification part: debtor, period, payments, transfer or end of business</summary>
	public class EdiTVAIdentif
	{
		private EdiTVARedevable _redevable = new EdiTVARedevable();
		private EdiTVADeclaration _declaration = new EdiTVADeclaration();
		private EdiTVAPaiements _paiements = new EdiTVAPaiements();
		public EdiTVARedevable Redevable { get { return _redevable; } }
		public EdiTVADeclaration Declaration { get { return _declaration; } }
		public EdiTVAPaiements Paiements { get { return _paiements; } }
		/// <summary>1 when the business is transferred or ends</summary>
		public int Cession { get; set; }
	}
}
