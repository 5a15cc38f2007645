// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the payments of the VAT return (transfer,
// cheque, cash, or direct debits on a French RIB or an IBAN); only the members that the VAT form tool
// (Tools.FormTvaAx.Desktop) and the declarations service (Eai.Services.Declarations.Desktop) call.
namespace SageEdiTvaLib
{
	public enum EdiTVAPaiementMode
	{
		EdiTVAPaiementVirement,
		EdiTVAPaiementCheque,
		EdiTVAPaiementEspece,
		EdiTVAPaiementPrelevement,
		/// <summary>The direct debit under the name that the VAT form tool's version of the library gives it</summary>
		ediTVAPaiementModePrelevement = EdiTVAPaiementPrelevement,
	}

	public interface IEdiTVAPaiement3
	{
		EdiTVAPaiementMode Mode { get; set; }
		EdiTVAPrelevements Prelevements { get; }
	}

	public interface IEdiTVAPaiement4 : IEdiTVAPaiement3
	{
		/// <summary>Number of transfers of a payment by transfer</summary>
		short NbVirement { get; set; }
	}

	public interface IEdiTVAPrelevement2
	{
		double Montant { get; set; }
		EdiTVARib Rib { get; }
	}

	public interface IEdiTVAPrelevement3 : IEdiTVAPrelevement2
	{
	}

	public interface IEdiTVARib3
	{
		string Banque { get; set; }
		string Guichet { get; set; }
		string Compte { get; set; }
		string Cle { get; set; }
		string Complement { get; set; }
		string Titulaire { get; set; }
		string IBAN { get; set; }
		string BIC { get; set; }
	}

	public class EdiTVARib : IEdiTVARib3
	{
		public string Banque { get; set; }
		public string Guichet { get; set; }
		public string Compte { get; set; }
		public string Cle { get; set; }
		public string Complement { get; set; }
		public string Titulaire { get; set; }
		public string IBAN { get; set; }
		public string BIC { get; set; }
	}

	/// <summary>The account that a refund claim (3519) credits and who signs the claim</summary>
	public interface IEdiTVARemboursement4
	{
		EdiTVARib Rib { get; }
		string Nom { get; set; }
		string Qualite { get; set; }
		string Ville { get; set; }
		string Titre { get; set; }
		int ModaliteACrediter { get; set; }
		int ModaliteEcheanceFuture { get; set; }
	}

	public class EdiTVAPaiements : EdiTVACollection<EdiTVAPaiement>
	{
		/// <summary>1 when the amount due is paid by offsetting a credit</summary>
		public int PaiementImputation { get; set; }

		public EdiTVAPaiement AddNew()
		{
			return Add(new EdiTVAPaiement());
		}
	}

	public class EdiTVAPrelevements : EdiTVACollection<EdiTVAPrelevement>
	{
		public EdiTVAPrelevement AddNew()
		{
			return Add(new EdiTVAPrelevement());
		}
	}

	public class EdiTVAPaiement : IEdiTVAPaiement4
	{
		private EdiTVAPrelevements _prelevements = new EdiTVAPrelevements();
		internal EdiTVAPaiement() { }
		public EdiTVAPaiementMode Mode { get; set; }
		public short NbVirement { get; set; }
		public EdiTVAPrelevements Prelevements { get { return _prelevements; } }
	}

	public class EdiTVAPrelevement : IEdiTVAPrelevement3
	{
		private EdiTVARib _rib = new EdiTVARib();
		internal EdiTVAPrelevement() { }
		public double Montant { get; set; }
		public EdiTVARib Rib { get { return _rib; } }
	}
}
