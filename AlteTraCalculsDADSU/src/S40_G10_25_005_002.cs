using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_005_002 : SxxDonnee
	{
		public S40_G10_25_005_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		#region Classes internes

		[System.Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				bool estVide = String.IsNullOrEmpty(valeur);
				string typeEtablissement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.25.005.001", message, null, action);
				// Null and empty count the same. If this item is empty and the sibling is filled,
				// a missing required value is reported. If this item is filled and the sibling is
				// empty, the item is reported as not allowed.
				if (String.IsNullOrEmpty(typeEtablissement) != estVide)
				{
					if (estVide)
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					else rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					// Either mismatch returns false after setting rubriqueErreur. Matching
					// presence returns true and leaves rubriqueErreur untouched.
					return false;
				}
				return true;
			}
		}

		#endregion
	}
}
