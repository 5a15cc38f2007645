/*
 * Keeps a fixed set of six payment slots for a VAT declaration and moves them to and from the
 * pivot document. The constructor creates the slots and then Init fills them from the document's
 * payments, taking the document collections as 1-based. A direct-debit payment with several debits
 * spreads over several consecutive slots. CreateEdiPayments does the reverse: it empties the
 * document's payment list and rebuilds it from the slots, grouping every direct-debit slot under
 * one document payment. Callers reach the slots by a 1-based index through Paiement.
 */
using System;
using SageEdiTvaLib;
using Janus.Windows.GridEX.EditControls;
using Janus.Windows.GridEX;
using Janus.Windows.UI;
using System.Windows.Forms;

namespace Eai.Services.Declarations.Desktop 
{
    public class EdiTvaPaiements
    {
		#region Constantes

		private const int NBMAX_VIREMENT = 9; //Pour la TVA, en principe le nombre maxi de virements est à 99
		private const int NBMAX_PAIEMENT = 6;
		private const int TRANSFERT_NONE  = 0;

		#endregion

		#region Membres prives

		/// <summary>
		/// Holds exactly NBMAX_PAIEMENT slots, filled in document order by Init; empty slots stay
		/// as fresh EdiTvaPaiement objects.
		/// </summary>
		EdiTvaPaiement[] _paiments;

		#endregion

		#region Constructeur

		public EdiTvaPaiements(IEdiTVAPivot12 pivot)
		{
			// The slots must exist before Init runs, because Init sets fields on existing objects
			// rather than creating them.
			_paiments = new EdiTvaPaiement[NBMAX_PAIEMENT];

			//Initialisation du tableau des paiements
			for(int i=0; i<NBMAX_PAIEMENT; i++)
			{	
				_paiments[i] = new EdiTvaPaiement();
			}

			//Chargement des informations depuis le document
			Init(pivot);
		}

		#endregion

		#region Methodes publiques

		/// <summary>
		/// Retourne un paiement
		/// </summary>
		/// <param name="indice">indice du paiement</param>
		/// <returns></returns>
		public EdiTvaPaiement Paiement(int indice)
		{
			// The index is 1-based, so 1 to 6 maps to _paiments[0] to _paiments[5]. Any other
			// value is reported through EdiTvaErrManager as BadPaymentId.
			if (indice < 1 || indice > NBMAX_PAIEMENT)
			{
				EdiTvaErrManager.FailOSErr(EdiTvaResourceErr.BadPaymentId); //Error: bad payement index
			}
			return _paiments[indice-1];
		}

		/// <summary>
		/// Replaces each slot with a new object instead of resetting fields, so no earlier mode,
		/// amount or bank details carry over.
		/// </summary>
		internal void Clear()
		{
			for (int i=0; i<NBMAX_PAIEMENT; i++)
				_paiments[i] = new EdiTvaPaiement();
		}

		internal bool Contains(EdiTvaModePaiement mode)
		{
			for (int i=0; i<NBMAX_PAIEMENT; i++)
			{
				if (_paiments[i].ModePaiement == mode) 
					return true;
			}
			return false;
		}

		internal int Count()
		{
			// Returns the fixed capacity, not the number of slots actually in use.
			return NBMAX_PAIEMENT;
		}

		#endregion

		#region Proprietes publiques

		/// <summary>
		/// Montant total des paiements
		/// </summary>
		public double Total
		{
			get
			{
				double total = 0.0;
				// Sums all six slots, unused ones included. Init sets Montant only on direct-debit
				// slots.
				for(int i=0; i<NBMAX_PAIEMENT; i++)
					total += _paiments[i].Montant;
				return total;
			}
		}

		/// <summary>
		/// Donne l'indice (1 à 6) du virement.
		/// Renvoie 0 si pas de virement
		/// </summary>
		public int IndiceVirement
		{
			get
			{
				for (int i=0; i<NBMAX_PAIEMENT; i++)
				{
					// Gives the first transfer slot as a 1-based index. For example, with a cheque
					// in slot 0 and a transfer in slot 1, the result is 2.
					if (_paiments[i].ModePaiement == EdiTvaModePaiement.Virement) return i+1;
				}
				return 0;
			}
		}

		public bool HasVirement
		{
			get { return (IndiceVirement > 0) ? true : false;}
		}

		#endregion

		#region Accesseurs internes

		internal int NbMaxVirements
		{
			get { return NBMAX_VIREMENT;}
		}

		#endregion

		#region Methodes privees

		private void Init(IEdiTVAPivot12 pivot)
		{
			int indice = 0;
			EdiTvaPaiement paiement;
			IEdiTVAPaiement4 paiement2;
			IEdiTVAPrelevement3 prelevement;

			//Paiements
			for(int i=1; i<=pivot.Identif.Paiements.Count; i++)
			{
				paiement2 = pivot.Identif.Paiements[i];

				// A document payment mode not listed here leaves the slots and indice unchanged.
				switch (paiement2.Mode)
				{
					case EdiTVAPaiementMode.EdiTVAPaiementVirement:
					{
						paiement = _paiments[indice];
						paiement.ModePaiement = EdiTvaModePaiement.Virement;
						paiement.NbVirements = paiement2.NbVirement;
						indice++;
						break;
					}
					case EdiTVAPaiementMode.EdiTVAPaiementCheque:
					{
						paiement = _paiments[indice];
						paiement.ModePaiement = EdiTvaModePaiement.Cheque;
						indice++;
						break;
					}
					case EdiTVAPaiementMode.EdiTVAPaiementEspece:
					{
						paiement = _paiments[indice];
						paiement.ModePaiement = EdiTvaModePaiement.Espece;
						indice++;
						break;
					}
					case EdiTVAPaiementMode.EdiTVAPaiementPrelevement:
					{
						// Each debit takes its own slot, so one document payment with three debits
						// fills three consecutive slots.
						for(int j=1; j<=paiement2.Prelevements.Count; j++)
						{
							paiement = _paiments[indice];
							prelevement = paiement2.Prelevements[j];

							paiement.ModePaiement = EdiTvaModePaiement.Prelevement;
							paiement.RibBanque = prelevement.Rib.Banque;
							paiement.RibGuichet = prelevement.Rib.Guichet;
							paiement.RibCompte = prelevement.Rib.Compte;
							paiement.RibCle = prelevement.Rib.Cle;
							paiement.RibIban = prelevement.Rib.IBAN;
							paiement.RibCodeBic = prelevement.Rib.BIC;

							paiement.Montant = prelevement.Montant;
							indice++;
						}
						break;
					}
				}
			}
		}

		//-----------------------------------------------------------------------

		//La declaration desktop doit remplir le document avec les paiements en MEMOIRE

		internal void CreateEdiPayments(IEdiTVAPivot12 pivot)
		{
			IEdiTVAPaiement4 nouveau = null;
			IEdiTVAPaiement4 premier = null; //Premier element de type prelevement
			IEdiTVAPrelevement3 prelevement = null;

			//Effacement des paiements existants 
			for (int i=pivot.Identif.Paiements.Count;i>0;i--)
			{	
				pivot.Identif.Paiements.Delete(i);
			}
	
			//Recreation des paiements
			for(int i = 0; i<NBMAX_PAIEMENT; i++)
			{	
				// A slot whose mode matches none of these cases adds nothing to the document.
				switch (_paiments[i].ModePaiement)
				{
					case EdiTvaModePaiement.Cheque:
					{
						nouveau = pivot.Identif.Paiements.AddNew();
						nouveau.Mode = EdiTVAPaiementMode.EdiTVAPaiementCheque;
						break;
					}
					case EdiTvaModePaiement.Espece:
					{
						nouveau = pivot.Identif.Paiements.AddNew();
						nouveau.Mode = EdiTVAPaiementMode.EdiTVAPaiementEspece;
						break;
					}
					case EdiTvaModePaiement.Virement:
					{
						nouveau = pivot.Identif.Paiements.AddNew();
						nouveau.Mode = EdiTVAPaiementMode.EdiTVAPaiementVirement;
                        // Convert.ToInt16 throws OverflowException when NbVirements is outside the
                        // Int16 range.
                        nouveau.NbVirement = System.Convert.ToInt16(_paiments[i].NbVirements);
						break;
					}
					case EdiTvaModePaiement.Prelevement:
					{
						//Un seul paiement prelevement par declaration TVA
						if (premier == null)
						{
							premier = pivot.Identif.Paiements.AddNew();
							premier.Mode = EdiTVAPaiementMode.EdiTVAPaiementPrelevement;
						}

						prelevement = premier.Prelevements.AddNew();
						prelevement.Montant = _paiments[i].Montant;
						prelevement.Rib.IBAN = _paiments[i].RibIban;
						prelevement.Rib.BIC =  _paiments[i].RibCodeBic;
						prelevement.Rib.Banque = _paiments[i].RibBanque;
						prelevement.Rib.Guichet = _paiments[i].RibGuichet;
						prelevement.Rib.Compte = _paiments[i].RibCompte;
						prelevement.Rib.Cle = _paiments[i].RibCle;

						break;
					}
				}
			}
		}

		#endregion
	}
}
