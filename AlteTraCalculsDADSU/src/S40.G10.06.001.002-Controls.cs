namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Montant global des IJSS
	/// </summary>
	[Serializable]
	public class S40_G10_06_001_002: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_06_001_002(SxxGroupe parent, XmlElement element)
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
				// obligatoire si S40.G10.06.001-001.Nature d’allocation est utilisé, interdit dans le cas contraire.
				bool isEmptyMontant = string.IsNullOrEmpty(valeur);
				string natureAllocation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.06.001.001", message, null, action);
					
				// Fails when "nature equals 01" has the same truth value as "amount is empty".
				// That covers nature 01 with no amount, or any other nature, including null, with
				// an amount. Nature 01 with an amount passes, as does an empty amount without 01.
				if ((natureAllocation == "01") == isEmptyMontant)
				{
					// The empty case gets the mandatory-value error and the filled case the
					// item-not-allowed error, so the message tells which of the two rules was
					// broken.
					if (isEmptyMontant)
					{
						// valeur obligatoire
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					}
					else
					{
						// rubrique non autorisée
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					}
					return false;
				}
				
				return true;
			}

			#endregion
		}

		#endregion
	}
}
