using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G10_25_025_004 : SxxDonnee
	{
		#region Constructeurs

		public S40_G10_25_025_004(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH11(this));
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
				if (!string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						string natureEtablissement = ancetre.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
						if (natureEtablissement == "21")
						{
							string codeNatureJuridique = ancetre.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
							// Legal-nature codes 401, 403, 404 and 405 allow the wider bands
							// 101-109 and 201-223. Any other legal code allows only 101-107,
							// 201-204, 206-210, 212-216 and 222-223. Example: code "205" passes
							// under 401 but fails under 500.
							if (codeNatureJuridique == "401" || codeNatureJuridique == "403" || codeNatureJuridique == "404" || codeNatureJuridique == "405")
							{
								// These are text comparisons, so a four-character "1050" sorts
								// between "101" and "109" and counts as inside the first band.
								if ((valeur.CompareTo("101") < 0 || valeur.CompareTo("109") > 0) &&
									(valeur.CompareTo("201") < 0 || valeur.CompareTo("223") > 0))
								{
									rubriqueErreur = CreateRubriqueErreur(rubrique);
									return false;
								}
							}
							else if ((valeur.CompareTo("101") < 0 || valeur.CompareTo("107") > 0) &&
									 (valeur.CompareTo("201") < 0 || valeur.CompareTo("204") > 0) &&
									 (valeur.CompareTo("206") < 0 || valeur.CompareTo("210") > 0) &&
									 (valeur.CompareTo("212") < 0 || valeur.CompareTo("216") > 0) &&
									 (valeur.CompareTo("222") < 0 || valeur.CompareTo("223") > 0))
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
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
				RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
				if (ancetre != null)
				{
					// Runs only for declaration nature "01" in S43.G05.05.001.001. Any other
					// nature, or a missing ancestor, passes.
					string natureDeclaration = ancetre.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
					if (natureDeclaration == "01")
					{
						// Allowed bands are 101-107, 109-113, 201-204, 206-210 and 212-229.
						// Example: "108" falls in a gap and fails, while "111" passes.
						if ((valeur.CompareTo("101") < 0 || valeur.CompareTo("107") > 0) &&
							(valeur.CompareTo("109") < 0 || valeur.CompareTo("113") > 0) &&
							(valeur.CompareTo("201") < 0 || valeur.CompareTo("204") > 0) &&
							(valeur.CompareTo("206") < 0 || valeur.CompareTo("210") > 0) &&
							(valeur.CompareTo("212") < 0 || valeur.CompareTo("229") > 0))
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
