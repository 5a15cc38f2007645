/*
 * Attaches one cross-field control, CCH11, to the sector code item. It applies only when the value
 * is "02". It then reads beneficiary and regime items found anywhere under the enclosing
 * S40.G01.00 group to decide whether the combination is allowed.
 */
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_00_008_002 : SxxDonnee
	{
		// ------------------------------------------------------------------
		[Serializable]
		private class CCH11 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			// --------------------------------------------------------------
			internal override int Gravite
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override int Indice
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.008.002] Code secteur d’activité = '02' SNCF
				if (valeur == "02")
				{
					// Alors [S40.G15.05.013.001] IDENTIFIANT_UNIQUE_BENEFICIAIRE ou [S40.G15.10.013.001] IDENTIFIANT_UNIQUE_BENEFICIAIRE ne doit pas être renseigné à '10'
					Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
					// Both identifiers are read as descendants of the S40.G01.00 ancestor, not as
					// sisters of this item.
					string idBeneficiaire1 = rubriqueS4001.FindValeurDonneeDescendant_AsString("S40.G15.05.013.001", message, rubrique, action);
					string idBeneficiaire2 = rubriqueS4001.FindValeurDonneeDescendant_AsString("S40.G15.10.013.001", message, rubrique, action);
					// Either identifier equal to "10" fails, whatever the regime code.
					if (idBeneficiaire1 == "10" || idBeneficiaire2 == "10")
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
					
					// Si [S43.G05.05.001.001] CODE_REGIME = '01' Régime général
					string codeRegime = rubriqueS4001.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
					if (codeRegime == "01")
					{
						// Alors [S40.G15.10.013.001] IDENTIFIANT_UNIQUE_BENEFICIAIRE doit prendre une des valeurs suivantes :
						if (idBeneficiaire2 != "23" && idBeneficiaire2 != "25" && idBeneficiaire2 != "27" && idBeneficiaire2 != "29" && idBeneficiaire2 != "31" && idBeneficiaire2 != "33" && idBeneficiaire2 != "35")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				// Any value other than "02", including an empty one, is accepted.
				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_008_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}
	}
}
