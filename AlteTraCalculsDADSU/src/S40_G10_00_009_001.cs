/*
 * Declares the activity-code item of the S40 records and the consistency checks run on its value.
 * The constructor attaches four CCH checks. The first three act only when the code is 05: each
 * either returns true and leaves rubriqueErreur untouched, or builds an error for this item and
 * returns false. Two of them climb to the S40.G01.00 ancestor group to read values held elsewhere
 * in the declaration. Whenever the value changes, OnValeurChanged also stores it on that same
 * ancestor.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code activité Acoss (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G10_00_009_001 : SxxDonnee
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
				// Indice 1 numbers this as the first of the four checks on this item; CCH12 to
				// CCH14 use 2, 3 and 4.
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.009.001] CODE_ACTIVITE = '05' Activité partielle
				if (valeur == "05")
				{
					// Alors [S40.G10.05.012.002] INDICATEUR_ARRET_PAIEMENT doit être égal à '01' - Vrai
					Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
					// If the declaration root is not found, the rule is skipped.
					if (rubriqueS4001 != null)
					{
						// The indicator is searched among all descendants of the S40.G01.00 group,
						// not only among sibling items, and this item is passed as the third
						// argument, whereas the date lookups in CCH13 pass null there.
						string indicateurArretPaiement = rubriqueS4001.FindValeurDonneeDescendant_AsString("S40.G10.05.012.002", message, rubrique, action);
						// A missing indicator counts as different from 01 and is rejected.
						if (indicateurArretPaiement != "01")
						{
							// Only the item is passed, so no specific error code or message text
							// is supplied for this failure.
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				// Any activity code other than 05, a missing S40.G01.00 ancestor, or an indicator
				// equal to 01 ends here and passes.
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
				// Si [S40.G10.00.009.001] CODE_ACTIVITE = '05' Activité partielle
				if (valeur == "05")
				{
					// Alors le message [S21.G00.80] n'est pas autorisé.
					if (message != Main.MessageDADSU_Cahier.Complete && message != Main.MessageDADSU_Cahier.TDS)
					{
						// Reached when the code is 05 and the message kind is neither Complete nor
						// TDS; with either of those two kinds, the value 05 is accepted.
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}

				return true;
			}
		}

		// ------------------------------------------------------------------
		[Serializable]
		private class CCH13 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH13(SxxDonnee rubrique)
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
				get { return 3; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.009.001] CODE_ACTIVITE = '05' Activité partielle
				if (valeur == "05")
				{
					// Alors [S40.G01.00.001] DATE_DEBUT et [S40.G01.00.003] DATE_FIN doivent être compris dans la même année civile
					Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
					// Without the S40.G01.00 ancestor there are no period dates to compare, so the
					// check passes.
					if (rubriqueS4001 != null)
					{
						// Both dates are read from descendants of the same S40.G01.00 group that
						// holds the declaration period.
						DateTime? dateDebut = rubriqueS4001.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.001", message, null, action);
						DateTime? dateFin = rubriqueS4001.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.003", message, null, action);
						// If either date is missing, the rule is skipped.
						if (dateDebut.HasValue && dateFin.HasValue)
						{
							// Both dates must fall in the same calendar year. For example,
							// 2023-11-01 to 2023-12-31 passes, but 2023-12-01 to 2024-01-31 fails.
							if (dateDebut.Value.Year == dateFin.Value.Year)
							    ; // OK
							else
							{
								// Only the Year parts are compared and months and days are
								// ignored, so 2023-01-01 to 2023-12-31 passes while 2023-12-31 to
								// 2024-01-01 fails.
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
					}
				}

				return true;
			}
		}

		// ------------------------------------------------------------------
		[Serializable]
		private class CCH14 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH14(SxxDonnee rubrique)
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
				get { return 4; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// This check always passes.
				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_009_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			// Checks are added in index order, 1 to 4.
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
			Controles.Add(new CCH13(this));
			// CCH14 has no condition, so adding it only registers a fourth check that never
			// produces an error.
			Controles.Add(new CCH14(this));
		}

		// ------------------------------------------------------------------
		public override void OnValeurChanged(Donnees.RubriqueDonnee rubrique, string oldValeur, string newValeur)
		{
			// Stores the value on the top group so that related records can read it.
			Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
			// The value is keyed by this item's Numero and read from the item itself; nothing is
			// stored when the item has no S40.G01.00 ancestor.
			if (rubriqueS4001 != null)
				rubriqueS4001.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
		}
	}
}
