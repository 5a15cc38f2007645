using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_24_019_002 : SxxDonnee
	{
		public S40_G10_24_019_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
			Controles.Add(new CSL11(this));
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
				string typeEtablissement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.24.019.001", message, null, action);
				// This item must be filled exactly when the sibling is, and null and empty count
				// the same. If this item is empty and the sibling is filled, the value is reported
				// as required. If this item is filled and the sibling is empty, the item is
				// reported as not allowed. Both filled or both empty passes.
				if (String.IsNullOrEmpty(typeEtablissement) != estVide)
				{
					if (estVide)
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					else rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					return false;
				}
				return true;
			}
		}

		[System.Serializable]
		class CCH12 : SxxControleNic
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }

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
				get { return 2; }
			}

			protected override string NumeroRubriqueSiren
			{
				get
				{
					// This sibling item number is handed to SxxControleNic through
					// NumeroRubriqueSiren. The same item drives the presence rule in CCH11.
					return "S40.G10.24.019.001";
				}
			}
		}

		[System.Serializable]
		class CSL11 : SxxControleChaineAZero
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CSL; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}
		}

		#endregion
	}
}
