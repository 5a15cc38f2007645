namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Montant depuis la prise d'activité, contribution salariale 100%
	/// </summary>
	[Serializable]
	public class S40_G10_08_002_002: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_08_002_002(SxxGroupe parent, XmlElement element)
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
				if (valeur != "100")
				{
					// Finds the activity period through the Dadsu object rather than the
					// S40.G01.00 ancestor. Without a period, or for a population code other than
					// 13, any value passes.
					FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
					if ((periodeActivite != null) && (periodeActivite.CodePopulation == "13"))
					{
						// { le code caisse de la période d'activité vaut 04 ou 05 }
						string CodeCaisse = periodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G10.05.012.001", message, rubrique, action);
						if (CodeCaisse == "04" || CodeCaisse == "05")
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
