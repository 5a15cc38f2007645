namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Exceptionnellement pour les salariés de catégorie 13 uniquement, codification de l'organisme géré par la caisse n°3 ou n°4
	/// </summary>
	[Serializable]
	public class S40_G10_05_012_001: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_012_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Contrôle Contextuel
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
			Controles.Add(new CCH13(this));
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
				if (valeur == "30")
				{
					// Only Complete and TDS run the group check. In IRC or IP the value 30 passes
					// here, and the message restriction is enforced by CCH12.
					if ((message == MessageDADSU_Cahier.Complete) || (message == MessageDADSU_Cahier.TDS))
					{
						// Climbs to the enclosing S40.G01.00 record. When none is found, the check
						// is skipped and the value passes.
						RubriqueGroupe rubriqueFiche = rubrique.FindAncetre("S40.G01.00");
						if (rubriqueFiche != null)
						{
							// Dans la fiche salarié au moins une ICO groupe 20 doit avoir la valeur "03"
							if (!rubriqueFiche.ExistsGroupeDescendantContenantValeur("S40.G30.20", "S40.G30.20.001", "03", message, null, action))
							{
								// Reached when no S40.G30.20 group in the record has
								// S40.G30.20.001 equal to 03. For example, a record whose only
								// such group holds 01 makes 30 fail.
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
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
				if (valeur == "30")
				{
					// cette valeur autorisée uniquement dans la complète, la TDS, l'IRC et l'IP
					if ((message != MessageDADSU_Cahier.Complete) && (message != MessageDADSU_Cahier.TDS) && (message != MessageDADSU_Cahier.IRC) && (message != MessageDADSU_Cahier.IP))
					{
						// Uses the value-not-allowed code and message and passes the offending
						// value along. For example, 30 in an MSA message fails here.
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
						return false;
					}
				}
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
				// IRC is absent from this list, so 88 or 89 in an IRC message fails, while 30
				// would pass CCH12 there.
				if ((valeur == "88") || (valeur == "89"))
				{
					// ces valeurs autorisées uniquement dans la complète, la TDS et l'IP
					if ((message != MessageDADSU_Cahier.Complete) && (message != MessageDADSU_Cahier.TDS) && (message != MessageDADSU_Cahier.IP))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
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
