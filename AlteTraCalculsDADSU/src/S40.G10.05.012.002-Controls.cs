namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Exceptionnellement pour les salariés de catégorie 13 uniquement, codification de l'organisme géré par la caisse n°3
	/// </summary>
	[Serializable]
	public class S40_G10_05_012_002: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_012_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
		}

		#endregion

		#region Contrôles

		[Serializable]
		private class CCH11: SxxControleDonnee
		{
			#region Constructeurs

			internal CCH11(SxxDonnee rubrique): base(rubrique) {}


			#endregion

			#region Propriétés

			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }

			internal override int Gravite { get { return 1; } }

			#endregion

			#region Implémentation des méthodes abstraites

			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if (valeur != "02")
				{
					// Without an enclosing S40.G01.00 record the natures cannot be read, so the
					// value passes.
					RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
					if (rubriqueFiche != null)
					{
						string natureContrat1 = rubriqueFiche.FindValeurDonneeDescendant_AsString("S40.G01.00.002.001", message, rubrique, action);
						string natureContrat2 = rubriqueFiche.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubrique, action);
						// Either nature alone is enough to trigger the rule.
						if ((natureContrat1 == "095") || (natureContrat1 == "143") || (natureContrat2 == "096") || (natureContrat2 == "144"))
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}

			#endregion
		}

		#endregion
	}
}
