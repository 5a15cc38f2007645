using AlteTra.CalculsDADSU.Main;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Date début assurance chômage
	/// </summary>
	[Serializable]
	public class S40_G10_00_035 : SxxDonnee
	{
		// ------------------------------------------------------------------
		[Serializable]
		private class CCH11 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			// --------------------------------------------------------------
			internal override int Gravite
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override int Indice
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.035] Date début assurance chômage est rempli et si le message en cours est [S21.G00.55] Attestation employeur
				if (!string.IsNullOrEmpty(valeur) && message == MessageDADSU_Cahier.AttestationEmployeur)
				{
					// Alors [S40.G10.00.035] DATE_DEBUT_ASSURANCE_CHOMAGE doit être plus grande ou égale à [S40.G01.00.001] DATE_DEBUT (cf. Cahier de charges)
					Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
					// If the declaration root is not found, the rule is skipped.
					if (rubriqueS4001 != null)
					{
						string dateDebut = rubriqueS4001.FindValeurDonneeDescendant_AsString("S40.G01.00.001", message, rubrique, action);
						// A start date earlier than the period start is rejected. For example, a
						// period starting 2023-03-01 and a start date of 2023-02-15 fails.
						if (DADSUDateHelper.CompareStringDateTime(valeur, dateDebut) < 0)
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				return true;
			}
		}

		// ------------------------------------------------------------------
		[Serializable]
		private class CCH12 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH12(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			// --------------------------------------------------------------
			internal override int Gravite
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override int Indice
			{
				get { return 2; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.035] Date début assurance chômage est rempli, alors
				if (!string.IsNullOrEmpty(valeur) && rubrique.Dadsu.Periodicite != PeriodiciteDADSU_Cahier.Mensuelle && rubrique.Dadsu.Periodicite != PeriodiciteDADSU_Cahier.Evenementielle)
				{
					// Alors [S40.G10.00.035] Date début assurance chômage ne sera envoyée que sur les déclarations mensuelles et événementielles (C/C Cahier des charges)
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}

				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_035(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			// Only CCH11 is added here. CCH12 is defined but not added in this constructor.
			Controles.Add(new CCH11(this));
		}

		// ------------------------------------------------------------------
		protected override bool EstDansMessageConditionnelBis(Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, List<Donnees.RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
		{
			// [S40.G10.00.035] Date début assurance chômage n'est présente que sur les déclarations mensuelles et événementielles
			if (rubrique.Dadsu.Periodicite != PeriodiciteDADSU_Cahier.Mensuelle && rubrique.Dadsu.Periodicite != PeriodiciteDADSU_Cahier.Evenementielle)
				return false;

			return true;
		}
	}
}
