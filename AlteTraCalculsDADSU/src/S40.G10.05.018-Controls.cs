namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Montant de la cotisation sur arrêt de travail
	/// </summary>
	[Serializable]
	public class S40_G10_05_018: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_018(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
		}

		#endregion
		#region Implémentation des conditionnels et obligatoires
		
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// obligatoire si S40.G10.00.009.001.Code catégorie de cotisations = 02 ou 03
			RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
			// Without an enclosing record the item is never mandatory.
			if (rubriqueFiche != null)
			{
				string codeCategorieDeCotisations = rubriqueFiche.FindValeurDonneeDescendant_AsString("S40.G10.00.009.001", message, rubriquesFiltrees, action);
				// A missing category reads as null and leaves the item optional.
				return ((codeCategorieDeCotisations == "02") || (codeCategorieDeCotisations == "03"));
			}

			return false;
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
				// An empty value always passes here; the mandatory case is decided by the
				// conditional override.
				if (!string.IsNullOrEmpty(valeur))
				{
					// interdit si S40.G10.00.009.001.Code catégorie de cotisations ne prend pas les codes 02 ou 03
					RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
					if (rubriqueFiche != null)
					{
						string codeCategorieDeCotisations = rubriqueFiche.FindValeurDonneeDescendant_AsString("S40.G10.00.009.001", message, rubrique, action);
						// A null category also fails, so a filled value is rejected when no
						// category is found. With no enclosing record at all, the value passes.
						if ((codeCategorieDeCotisations != "02") && (codeCategorieDeCotisations != "03"))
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
