namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Exceptionnellement, pour les salariés de catégorie 13 uniquement, codification des exonérations d'assiette 
	/// ATTENTION : l'ISS 100 n'est utilisable que dans les DADS-U rectificatives. 
	/// </summary>
	[Serializable]
	public class S40_G10_05_011_002: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// Controls are added in the order of their Indice, 1 to 4. Every control is of type CCH
		/// with Gravite 1, so they differ only in their Indice and Validation rule.
		/// </summary>
		public S40_G10_05_011_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
			Controles.Add(new CCH13(this));
			Controles.Add(new CCH14(this));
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
				// Upper-cases the value so that lower-case input such as t389 or c389 is matched
				// too. A null value stays null and matches neither code.
				string valeurMaj = (valeur != null) ? valeur.ToUpper() : null;
				if ((valeurMaj == "T389") || (valeurMaj == "C389"))
				{
					string sIsCotis = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.011.001", message, null, action);
					if (sIsCotis != null) sIsCotis = sIsCotis.ToUpper();
					if (string.IsNullOrEmpty(sIsCotis) || (sIsCotis != "389B"))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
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
				return true;
			}

			#endregion
		}

		[Serializable]
		private class CCH13: SxxControleDonnee
		{
			#region Constructeurs

			internal CCH13(SxxDonnee rubrique): base(rubrique) {}


			#endregion

			#region Propriétés

			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }

			internal override int Gravite { get { return 1; } }

			#endregion

			#region Implémentation des méthodes abstraites

			protected override int Indice { get { return 3; } }
			
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				string valeurMaj = (valeur != null) ? valeur.ToUpper() : null;
				if ((valeurMaj == "P352") || (valeurMaj == "NP352"))
				{
					// For P352 or NP352, matched without regard to case, the sibling must be 352A
					// after upper-casing. A null sibling differs from 352A, so it fails just as an
					// empty one would.
					string sIsCotis = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.011.001", message, null, action);
					if (sIsCotis != null) sIsCotis = sIsCotis.ToUpper();
					if (sIsCotis != "352A")
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}

			#endregion
		}
		
		[Serializable]
		private class CCH14: SxxControleDonnee
		{
			#region Constructeurs

			internal CCH14(SxxDonnee rubrique): base(rubrique) {}


			#endregion

			#region Propriétés

			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }

			internal override int Gravite { get { return 1; } }

			#endregion

			#region Implémentation des méthodes abstraites

			protected override int Indice { get { return 4; } }
			
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// Compares the raw value without upper-casing. Only 06 or 07 require the sibling
				// to be one of 463A to 463E; any other value, including null, passes.
				if ((valeur == "06") || (valeur == "07"))
				{
					string sIsCotis = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.011.001", message, null, action);
					if (sIsCotis != null) sIsCotis = sIsCotis.ToUpper();
					// The sibling is upper-cased first, so 463a is accepted. A null or empty
					// sibling matches none of the five codes and fails.
					if ((sIsCotis != "463A") && (sIsCotis != "463B") && (sIsCotis != "463C") && (sIsCotis != "463D") && (sIsCotis != "463E"))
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
