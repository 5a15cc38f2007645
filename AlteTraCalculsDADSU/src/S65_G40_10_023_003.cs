/*
 * Checks that this end code fits with its sibling start code and the other end code. Start 01
 * needs both ends to be 98, start 99 allows three combinations, and any other start passes once
 * the emptiness check holds.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G40_10_023_003 : SxxDonnee
	{

		public S65_G40_10_023_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 1;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				string debut = rubrique.FindValeurDonneeSoeur_AsString("S65.G40.10.023.001", message, null, action);
				string finCP = rubrique.FindValeurDonneeSoeur_AsString("S65.G40.10.023.002", message, null, action);
				string finGA = valeur;

				// Rejects only when the start's presence differs from both ends at once. For
				// example, start 01 with both ends empty fails, while an empty start with other
				// end 98 and an empty value passes this check.
				if (!(string.IsNullOrEmpty(debut) == string.IsNullOrEmpty(finCP)) &&
					!(string.IsNullOrEmpty(debut) == string.IsNullOrEmpty(finGA)))
				{
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}

				if (debut == "01")
				{
					if ((finCP == "98") && (finGA == "98"))
					{
						// Du 01/MM/AAAA au 98/98/0000
						return true;
					}

					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}

				if (debut == "99")
				{
					// The month bounds compare strings, which orders two-digit codes correctly.
					// Start 99 with other end 07 and value 98 is accepted, while other end 13 is
					// not.
					if ((finCP.CompareTo("01") >= 0) && (finCP.CompareTo("12") <= 0) && (finGA == "98"))
					{
						// Du 99/MM/AAAA au 98/MM/AAAA (01<=MM<=12)
						return true;
					}

					if ((finCP == "99") && (finGA.CompareTo("01") >= 0) && (finGA.CompareTo("12") <= 0))
					{
						// Du 99/MM/AAAA au 99/99/MMAA (01<=MM<=12)
						return true;
					}

					if ((finCP == "99") && (finGA == "99"))
					{
						// Du 99/MM/AAAA au 99/99/9999
						return true;
					}

					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}

				// Any start other than 01 or 99, including an empty one, is accepted.
				return true;
			}
		}
	}
}
