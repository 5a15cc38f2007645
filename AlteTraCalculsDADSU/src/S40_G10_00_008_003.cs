/*
 * Attaches CCH11 to the member-number item. A filled value is allowed only when the sister item
 * S40.G10.00.005 holds "11".
 */
using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_00_008_003 : SxxDonnee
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
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.008.003] Numéro d’adhérent est renseigné (cf. Cahier de charges)
				if (!string.IsNullOrEmpty(valeur))
				{
					// Alors [S40.G10.00.005] CODE_NATURE_CONTRAT doit être égal à '11' vacataire (c/c Cahier de charges)
					string codeNatureContrat = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.00.005", message, null, action);
					// The sister is looked up with a null filter list and must match "11" exactly.
					// "10", an empty value, or whatever is returned for a missing sister all fail.
					if (codeNatureContrat != "11")
					{
						// The error uses the item-not-allowed code and message, which flags this
						// item as present where it should not be, rather than as holding a bad
						// value.
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
						return false;
					}
				}

				// An empty member number never triggers the lookup and always passes.
				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_008_003(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}
	}
}
