namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	[Serializable]
	public class S40_G10_05_012_006: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_012_006(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
		}
		

		#endregion
		#region Implémentation des conditionnels et obligatoires
		
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Facultatif si la rubrique S40.G10.05.012-001 Code de la caisse prend les valeurs :
			// 02
			// 28
			string codeCaisse = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.012.001", message, rubriquesFiltrees, action);
			// A null sibling keeps the item in the message except for Action.Envoi, so for Envoi
			// only 02 or 28 qualify. The sibling is looked up with the given filter list.
			return ((codeCaisse == "02") || (codeCaisse == "28") || ((codeCaisse == null) && (action != Action.Envoi)));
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
				if (!string.IsNullOrEmpty(valeur))
				{
					// Here the sibling is read without a filter list. An empty value always
					// passes, while a filled value with a sibling such as 01, or null, fails.
					string codeCaisse = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.012.001", message, null, action);
					if ((codeCaisse != "02") && (codeCaisse != "28"))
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
