// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the payments of the VAT return (direct
// debits on a French RIB); only the members that part 029 calls.
using System.Collections.Generic;

namespace SageEdiTvaLib
{
	public enum EdiTVAPaiementMode
	{
		ediTVAPaiementModePrelevement,
	}

	public interface IEdiTVAPaiement3
	{
		EdiTVAPaiementMode Mode { get; set; }
		EdiTVAPrelevements Prelevements { get; }
	}

	public interface IEdiTVAPrelevement2
	{
		double Montant { get; set; }
		EdiTVARib Rib { get; }
	}

	public class EdiTVARib
	{
		public string Banque { get; set; }
		public string Guichet { get; set; }
		public string Compte { get; set; }
		public string Cle { get; set; }
	}

	public class EdiTVAPaiements : List<IEdiTVAPaiement3>
	{
		/// <summary>1 when the amount due is paid by offsetting a credit</summary>
		public int PaiementImputation { get; set; }

		public IEdiTVAPaiement3 AddNew()
		{
			EdiTVAPaiement paiement = new EdiTVAPaiement();
			Add(paiement);
			return paiement;
		}
	}

	public class EdiTVAPrelevements : List<IEdiTVAPrelevement2>
	{
		public IEdiTVAPrelevement2 AddNew()
		{
			EdiTVAPrelevement prelevement = new EdiTVAPrelevement();
			Add(prelevement);
			return prelevement;
		}
	}

	internal class EdiTVAPaiement : IEdiTVAPaiement3
	{
		private EdiTVAPrelevements _prelevements = new EdiTVAPrelevements();
		public EdiTVAPaiementMode Mode { get; set; }
		public EdiTVAPrelevements Prelevements { get { return _prelevements; } }
	}

	internal class EdiTVAPrelevement : IEdiTVAPrelevement2
	{
		private EdiTVARib _rib = new EdiTVARib();
		public double Montant { get; set; }
		public EdiTVARib Rib { get { return _rib; } }
	}
}
