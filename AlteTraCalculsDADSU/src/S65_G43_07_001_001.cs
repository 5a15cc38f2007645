/*
 * A data item with one registered control, which rejects a value equal to any cousin data found
 * under S65.G43.05. The constructor adds the control to Controles. When the control runs,
 * Validation gathers the cousins, compares each value with this one, and sets the error output on
 * the first match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G43_07_001_001 : SxxDonnee
	{

		public S65_G43_07_001_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Registers the check that this identifier differs from the S65.G43.05 values.
			Controles.Add(new CCH11(this));
		}

		[Serializable]
		class CCH11 : SxxControleDonnee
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
				// Fails on the first cousin value equal to this one; with no cousins it passes.
				List<RubriqueDonnee> rubriquesIdentifiantSiret = rubrique.FindDonneesCousines("S65.G43.05", message, null, action);
				foreach (RubriqueDonnee rubriqueIdentifiantSiret in rubriquesIdentifiantSiret)
				{
					// This is exact string equality, so values that differ only in case or padding
					// count as distinct.
					if (rubriqueIdentifiantSiret.Valeur == valeur)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				// On success, rubriqueErreur is left as the caller passed it.
				return true;
			}
		}
	}
}
