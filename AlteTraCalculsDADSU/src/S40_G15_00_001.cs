using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_00_001 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_00_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH13(this));
		}

		#endregion

		#region Classes privees

		[Serializable()]
		private class CCH11
			: SxxControleDonnee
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
				// Only value "32" is constrained, and it needs origin code 652B.
				if (valeur == "32")
				{
					// The origin code is searched among all descendants of S40.G01.00, not among
					// siblings.
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						string codeOrigine = ancetre.FindValeurDonneeDescendant_AsString("S40.G10.05.011.001", message, rubrique, action);
						// ToUpper makes the match case-insensitive, so "652b" is also accepted.
						if (codeOrigine.ToUpper() != "652B")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH12
			: SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique)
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
					return 2;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// Same pattern as CCH11: value "36" is accepted only with origin code 692A, in any
				// letter case.
				if (valeur == "36")
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						string codeOrigine = ancetre.FindValeurDonneeDescendant_AsString("S40.G10.05.011.001", message, rubrique, action);
						if (codeOrigine.ToUpper() != "692A")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH13
			: SxxControleDonnee
		{
			internal CCH13(SxxDonnee rubrique)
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
					return 3;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// Any value other than "10" fails when the declaration nature is "01". Example:
				// "12" with nature "01" fails, "12" with nature "02" passes, and "10" is never
				// rejected.
				if (valeur != "10")
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						string natureDeclaration = ancetre.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
						if (natureDeclaration == "01")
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
