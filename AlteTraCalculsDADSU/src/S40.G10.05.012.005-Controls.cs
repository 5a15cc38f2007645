namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Réservé à l'attestation de salaire, code arrêt de travail.
	/// ATTENTION: Cet ISS est destiné à la DADS-U TDE, en principe il ne doit pas être utilisé en DADS-U Complète. Contrôle CCH11 non précisé dans CSv3 4
	/// </summary>
	[Serializable]
	public class S40_G10_05_012_005: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_012_005(SxxGroupe parent, XmlElement element)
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

			/// <summary>
			/// Only an empty value in the AttestationEmployeur message is checked; any value given
			/// always passes.
			/// </summary>
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if (string.IsNullOrEmpty(valeur) && (message == MessageDADSU_Cahier.AttestationEmployeur))
				{
					// obligatoire si S40.G10.00.008.002 contrat de travail = 02
					RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
					if (rubriqueFiche != null)
					{
						// Contract code 02 is checked before the fund code, and each failure
						// returns at once, so only one error is produced.
						string codeContrat = rubriqueFiche.FindValeurDonneeDescendant_AsString("S40.G10.00.008.002", message, rubrique, action);
						if (codeContrat == "02")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
							return false;
						}
						
						// ou si S40.G10.05.012.001.Code caisse = 03
						string codeCaisse = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.012.001", message, null, action);
						if (codeCaisse == "03")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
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
