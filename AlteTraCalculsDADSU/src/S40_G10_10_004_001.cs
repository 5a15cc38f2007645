/*
 * Attaches two checks to field S40.G10.10.004.001. A CCH check makes it mandatory when any
 * S43.G05.05 group under the S40.G01.00 ancestor holds "01" in S43.G05.05.001.001. A CSL check
 * bounds the value, once parsed as an integer, to 100 through 2500 inclusive.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_004_001 : SxxDonnee
	{
		public S40_G10_10_004_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.004.001.CCH11 :
		/// Si un des S49.G08.00.001 est = '01' alors ce champ est obligatoire
		/// </summary>
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Only an empty field reaches the lookup. A filled-in value passes regardless of
				// the S43.G05.05 groups, and so does any field without an S40.G01.00 ancestor.
				if (string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe unEmployeur = rubrique.FindAncetre("S40.G01.00");
					if ((unEmployeur != null) && unEmployeur.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "01", message, null, action))
					{
						// The error uses the mandatory-value code and message.
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Controle S40.G10.10.004.001.CSL11 :
		/// L'année doit être cohérente.
		/// </summary>
		[Serializable]
		class CSL11 : SxxControleDonnee
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
			/// <summary>
			/// This check reports under type CSL rather than CCH.
			/// </summary>
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				int annee;
				// Text that int.TryParse rejects, such as empty or non-numeric input, passes; only
				// a parsed number outside 100..2500 fails. Example: "0099" parses to 99 and fails,
				// "2010" passes, and "2501" fails.
				if (int.TryParse(valeur, out annee))
				{
					if ((annee < 100) || (annee > 2500))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}
	}
}
