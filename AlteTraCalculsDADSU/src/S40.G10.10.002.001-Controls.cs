namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Montant de la cotisation des cotisations sur rémunérations différées
	/// </summary>
	[Serializable]
	public class S40_G10_10_002_001: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_10_002_001(SxxGroupe parent, XmlElement element)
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
				// la valeur 90 est interdite si la rubrique S40.G10.00.005 Mode de rémunération du salarié est à 40 (rémunération différée)
				if (valeur == "90")
				{
					// Only 90 reaches this lookup; every other value, including null or empty,
					// passes without one.
					RubriqueGroupe rubriqueFicheSalarie = rubrique.FindAncetre("S40.G01.00");
					// With no enclosing S40.G01.00 record, the check is skipped and 90 is
					// accepted. Otherwise 90 fails only when S40.G10.00.005 reads exactly 40; a
					// missing item reads as null and passes.
					if (rubriqueFicheSalarie != null)
					{
						string codeContrat = rubriqueFicheSalarie.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
						if (codeContrat == "40")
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
