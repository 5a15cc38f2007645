/*
 * Declares the AMEXA exemption item and attaches one check that ties it to its sibling AMEXA code
 * item S40.G10.00.034.001. When this item holds a value, the sibling's value is read from the same
 * group, and an empty or missing sibling produces an error on this item. An empty exemption item
 * is never checked.
 */
using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Exonération de cotisations AMEXA
	/// </summary>
	[Serializable]
	public class S40_G10_00_034_002 : SxxDonnee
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
				// Indice 1 numbers this as the only check registered on this item.
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.34.002] rôle est rempli
				if (!string.IsNullOrEmpty(valeur))
				{
					// Alors [S40.G10.00.034.001] code AMEXA doit être valorisé
					string codeAMEXA = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.00.034.001", message, null, action);
					// A missing sibling item is treated like an empty one.
					if (string.IsNullOrEmpty(codeAMEXA))
					{
						// The error is attached to this exemption item, not to the empty AMEXA
						// code item.
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}

				// An empty exemption item passes, as does a filled one whose AMEXA code holds any
				// non-empty value; the content of that code is not checked.
				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_034_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			// A single check is registered, run with the same CCH type and gravity 1 as the
			// activity-code checks.
			Controles.Add(new CCH11(this));
		}
	}
}
