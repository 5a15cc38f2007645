using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_002_003 : SxxDonnee
	{
		public S40_G10_25_002_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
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
				if (!String.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
				}
				return true;
			}
		}

		[System.Serializable]
		class CCH12 : SxxControleDonnee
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
				// Indice 2 keeps this control apart from CCH11, which shares
				// ControleGenerique.CCH.
				get { return 2; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				// Any value other than exactly "01" or "02" reaches the lookup, including null and
				// empty, so a missing value is rejected under code 21. For example, "03" with code
				// 21 fails, while "03" with code 22 or with no ancestor passes.
				if (valeur != "01" && valeur != "02")
				{
					RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
					if (rubriqueGroupeAncetre != null)
					{
						string codeRegime = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
						if (codeRegime == "21")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				return true;
			}
		}

		#endregion
	}
}
