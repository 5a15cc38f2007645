// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the parties of the VAT return pivot
// (emitter, writer, tax debtor and its representative, address, declaration period); only the
// members that the VAT form tool (Tools.FormTvaAx.Desktop) and the declarations service
// (Eai.Services.Declarations.Desktop) use.
using System;

namespace SageEdiTvaLib
{
	public interface IEdiEmetteur2
	{
		string NomApplication { get; set; }
		string CodeApplication { get; set; }
		string VersionApplication { get; set; }
		string Nom { get; set; }
		string Code { get; set; }
		string EMail { get; set; }
		string SMS { get; set; }
	}

	/// <summary>The software that produces the return</summary>
	public class EdiTVAEmetteur : IEdiEmetteur2
	{
		public string NomApplication { get; set; }
		public string CodeApplication { get; set; }
		public string VersionApplication { get; set; }
		public string Nom { get; set; }
		public string Code { get; set; }
		public string EMail { get; set; }
		public string SMS { get; set; }
	}

	public interface IEdiTVAAdresse
	{
		short Numero { get; set; }
		string Voie { get; set; }
		string Complement { get; set; }
		string CodePostal { get; set; }
		string Ville { get; set; }
		string Pays { get; set; }
		string CodePays { get; set; }
		string BureauDistributeur { get; set; }
		string CodeEtendu { get; set; }
		string CodeInsee { get; set; }
		string Entree { get; set; }
		string Lieudit { get; set; }
	}

	public class EdiTVAAdresse : IEdiTVAAdresse
	{
		public short Numero { get; set; }
		public string Voie { get; set; }
		public string Complement { get; set; }
		public string CodePostal { get; set; }
		public string Ville { get; set; }
		public string Pays { get; set; }
		public string CodePays { get; set; }
		public string BureauDistributeur { get; set; }
		public string CodeEtendu { get; set; }
		public string CodeInsee { get; set; }
		public string Entree { get; set; }
		public string Lieudit { get; set; }
	}

	public interface IEdiTVARedacteur
	{
		EdiTVAAdresse Adresse { get; }
		string Nom { get; set; }
		string SIRET { get; set; }
		string Telephone { get; set; }
		string EMail { get; set; }
		string SMS { get; set; }
	}

	/// <summary>Who writes and sends the return (the debtor itself or a third party)</summary>
	public class EdiTVARedacteur : IEdiTVARedacteur
	{
		private EdiTVAAdresse _adresse = new EdiTVAAdresse();
		public EdiTVAAdresse Adresse { get { return _adresse; } }
		public string Nom { get; set; }
		public string SIRET { get; set; }
		public string Telephone { get; set; }
		public string EMail { get; set; }
		public string SMS { get; set; }
	}

	public interface IEdiTVARedevable2
	{
		EdiTVAAdresse Adresse { get; }
		string NomSociete { get; set; }
		string Representant { get; set; }
		string Fonction { get; set; }
		string Telephone { get; set; }
		string EMail { get; set; }
		string FRP { get; set; }
		string SIRET { get; set; }
		string TVAIntracom { get; set; }
		string OCFI { get; set; }
		DateTime DateRedressement { get; set; }
	}

	/// <summary>The company liable to VAT and its signatory</summary>
	public class EdiTVARedevable : IEdiTVARedevable2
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
		/// <summary>The tax office (OCFI code) the company reports to</summary>
		public string OCFI { get; set; }
		/// <summary>Date of the court-ordered recovery procedure, if any</summary>
		public DateTime DateRedressement { get; set; }
	}

	public interface IEdiTVARepresentant
	{
		EdiTVAAdresse Adresse { get; }
		string Nom { get; set; }
		string FormeJuridique { get; set; }
		string Qualite { get; set; }
		string Telephone { get; set; }
		string EMail { get; set; }
	}

	/// <summary>The tax representative of a company not established in France</summary>
	public class EdiTVARepresentant : IEdiTVARepresentant
	{
		private EdiTVAAdresse _adresse = new EdiTVAAdresse();
		public EdiTVAAdresse Adresse { get { return _adresse; } }
		public string Nom { get; set; }
		public string FormeJuridique { get; set; }
		public string Qualite { get; set; }
		public string Telephone { get; set; }
		public string EMail { get; set; }
	}

	public interface IEdiTVADeclaration
	{
		DateTime Debut { get; set; }
		DateTime Fin { get; set; }
	}

	/// <summary>The period the return covers</summary>
	public class EdiTVADeclaration : IEdiTVADeclaration
	{
		public DateTime Debut { get; set; }
		public DateTime Fin { get; set; }
	}

	public interface IEdiTVAIdentif8
	{
		EdiTVARedevable Redevable { get; }
		EdiTVARepresentant Representant { get; }
		EdiTVADeclaration Declaration { get; }
		EdiTVAPaiements Paiements { get; }
		int SocieteFrancaise { get; set; }
	}

	/// <summary>Identification part: debtor, its representative, period, payments, transfer or end of business</summary>
	public class EdiTVAIdentif : IEdiTVAIdentif8
	{
		private EdiTVARedevable _redevable = new EdiTVARedevable();
		private EdiTVARepresentant _representant = new EdiTVARepresentant();
		private EdiTVADeclaration _declaration = new EdiTVADeclaration();
		private EdiTVAPaiements _paiements = new EdiTVAPaiements();
		public EdiTVARedevable Redevable { get { return _redevable; } }
		public EdiTVARepresentant Representant { get { return _representant; } }
		public EdiTVADeclaration Declaration { get { return _declaration; } }
		public EdiTVAPaiements Paiements { get { return _paiements; } }
		/// <summary>1 when the business is transferred or ends</summary>
		public int Cession { get; set; }
		/// <summary>1 when the company is established in France (no tax representative)</summary>
		public int SocieteFrancaise { get; set; }
	}
}
