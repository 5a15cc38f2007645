/*
 * Decides whether this group belongs in a message and is required there, using the work period
 * active on the last Friday on or before the employee's movement date. FindActiviteDernierVendredi
 * works out that Friday from the ancestor employee group, scans the work periods under the
 * ancestor periods group and returns the first one that matches. Both conditional overrides share
 * one test on a code read from that period. The nested control of S65_G40_05_010 calls the same
 * finder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G40_05 : SxxGroupe
	{

		public S65_G40_05(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		/// Returns null unless the message is Complete or TDS and the item's periodicity is annual.
		/// It also returns null when the employee ancestor or its movement date is missing, when
		/// there is no periods ancestor, or when no period matches.
		/// </summary>
		internal RubriqueGroupe FindActiviteDernierVendredi(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			if ((message == MessageDADSU_Cahier.Complete) || (message == MessageDADSU_Cahier.TDS))
			{
				// Dans colonne "[M] Périodicité" le CDC indique TDS

				if (rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Annuelle)
				{
					DateTime? dernierVendredi = null;
					RubriqueGroupe groupeSalarie = rubrique.FindAncetre("S20.G01.00");
					if (groupeSalarie != null)
					{
						DateTime? dateMouvement = groupeSalarie.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.002", message, rubriquesFiltrees, action);
						if (dateMouvement != null)
						{
							// Trouver le dernier vendredi de la déclaration
							// 5 est le vendredi dans le system DayOfWeek
							int daysToAdd = 5 - (int)dateMouvement.Value.DayOfWeek;

							// Ne pas aller plus loin que DateMouvement
							// (un peu illogique mais le cahier DADS-U n'indique pas clairement ce qu'il faut faire)
							if (daysToAdd > 0)
							{
								// Ramener au vendredi précédent
								daysToAdd = -(7 - daysToAdd);
							}
							// Worked values: a Wednesday (3) gives 2, which becomes -5, the
							// previous Friday. A Saturday (6) gives -1. A Sunday (0) gives 5,
							// which becomes -2. A Friday gives 0, so the date itself is kept.
							dernierVendredi = dateMouvement.Value.AddDays(daysToAdd);
						}
					}
					if (dernierVendredi != null)
					{
						RubriqueGroupe groupePeriodesTravails = rubrique.FindAncetre("S30.G01.00");
						if (groupePeriodesTravails != null)
						{
							// Periods are tested in the order the finder returns them and the
							// first match wins, so an earlier annual or covering period hides any
							// later one.
							foreach (RubriqueGroupe groupePeriodeTravail in groupePeriodesTravails.FindGroupesDescendants("S40.G01.00", message, rubriquesFiltrees, action))
							{
								// A period whose type code is 01 is returned at once, whatever its
								// dates. Any other period needs both its start and end dates
								// present to be considered.
								string typeDePeriode = groupePeriodeTravail.FindValeurDonneeDescendant_AsString("S40.G10.05.018", message, rubriquesFiltrees, action);

								// Si période annuelle (01)
								if (typeDePeriode == "01")
								{
									return groupePeriodeTravail;
								}

								DateTime? debutPeriode = groupePeriodeTravail.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.001", message, rubriquesFiltrees, action);
								DateTime? finPeriode = groupePeriodeTravail.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.003", message, rubriquesFiltrees, action);

								if ((debutPeriode != null) && (finPeriode != null))
								{
									// Both bounds are inclusive, so a period that ends exactly on
									// the computed Friday still matches.
									if ((debutPeriode <= dernierVendredi) && (finPeriode >= dernierVendredi))
									{
										return groupePeriodeTravail;
									}
								}
							}
						}
					}
				}
			}

			return null;
		}

		bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			if ((message == MessageDADSU_Cahier.Complete) || (message == MessageDADSU_Cahier.TDS))
			{
				// Dans colonne "[M] Périodicité" le CDC indique TDS

				if (rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Annuelle)
				{
					RubriqueGroupe activiteDernierVendredi = FindActiviteDernierVendredi(rubrique, message, rubriquesFiltrees, action);
					if (activiteDernierVendredi != null)
					{
						string code = activiteDernierVendredi.FindValeurDonneeDescendant_AsString("S40.G10.05.012.002", message, rubriquesFiltrees, action);
						if (code == "01")
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}
	}
}
