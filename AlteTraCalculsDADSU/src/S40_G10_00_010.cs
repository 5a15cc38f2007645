/*
 * Attaches CSL11 to the contract number item. A filled value must consist only of ASCII letters
 * and digits, and must not repeat the same character three times in a row.
 */
using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Numéro de contrat (certifiée conforme Déclaration d'achèvement de la version 2011.rc2)
	/// </summary>
	[Serializable]
	public class S40_G10_00_010 : SxxDonnee
	{
		// ------------------------------------------------------------------
		[Serializable]
		private class CSL11 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CSL11(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CSL; }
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
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.010] Numéro de contrat est valorisé alors
				if (!string.IsNullOrEmpty(valeur))
				{
					// Alors [S40.G10.00.010] Numéro de contrat doit être constitué que de caractères alphanumériques (c/c Cahier des charges)
					Regex regexAlphaNum = new Regex("^[a-zA-Z0-9]+$");
					// The pattern allows no spaces, dashes or accented letters, so "AB-12" and
					// "É1" both fail.
					if (!regexAlphaNum.IsMatch(valeur))
					{
						// Both failures use the same default error, so the message does not say
						// which rule failed.
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}

					var c = valeur.ToCharArray();
					// The loop stops at Length - 2 so that c[i+2] stays in range; values of one or
					// two characters skip it entirely.
					for(int i = 0; i < c.Length - 2; i++)
					{
						// The comparison is case-sensitive: "AB111" fails at i = 2, while "aaA"
						// passes.
						if (c[i] == c[i+1] && c[i] == c[i+2])
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				// Empty values skip both checks.
				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_010(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CSL11(this));
		}
	}
}
