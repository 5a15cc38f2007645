namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Indicateur de maintien rémunération cessante
	/// </summary>
	[Serializable]
	public class S40_G10_05_015_002: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_015_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
		}
		
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Sur une fiche salarié, la rubrique doit être envoyée s'il existe au moins un S44.G03.00 Mois cotisé dans la fiche
			RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
			// Without an enclosing record the item is never in the message. The group search
			// honours rubriquesFiltrees.
			return ((rubriqueFiche != null) && rubriqueFiche.ExistsGroupeDescendant("S44.G03.00", message, rubriquesFiltrees, action));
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
				// Stays false when there is no enclosing record, so a filled value is then
				// rejected.
				bool existsBulCot = false;
				// Unlike the conditional override, the search here uses no filter list.
				RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
				if (rubriqueFiche != null)
				{
					existsBulCot = rubriqueFiche.ExistsGroupeDescendant("S44.G03.00", message, null, action);
				}
				// Fails when emptiness equals existence. An empty value with an S44.G03.00 group
				// present fails, as does a filled value with none present. An empty value without
				// a group, or a filled value with one, passes.
				if ((string.IsNullOrEmpty(valeur) == existsBulCot))
				{
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}
				
				return true;
			}

			#endregion
		}
		
		[Serializable]
		private class CCH12: SxxControleDonnee
		{
			#region Constructeurs

			internal CCH12(SxxDonnee rubrique): base(rubrique) {}


			#endregion

			#region Propriétés

			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }

			internal override int Gravite { get { return 1; } }

			#endregion

			#region Implémentation des méthodes abstraites

			protected override int Indice { get { return 2; } }
			
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if ((!string.IsNullOrEmpty(valeur)) && (valeur != "01"))
				{
					string DateVersement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.015.001", message, null, action);
					if (DateVersement == "03")
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				
				return true;
			}
			#endregion
		}
		
		#endregion
	}
}
