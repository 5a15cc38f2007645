/*
 * Attaches one CCH control to this data item. The control accepts the value 05 outright. Otherwise
 * the value must match a contract type of a contract linked to the work period that S65_G40_05
 * finds for the last Friday.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G40_05_010 : SxxDonnee
	{

		public S65_G40_05_010(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Registered in the constructor so that the control is present on each instance of
			// this item.
			Controles.Add(new CCH11(this));
		}

		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 1;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if (valeur == "05")
				{
					return true;
				}

				// Trouver Activite du dernier vendredi

				S65_G40_05 groupeS65_G40_05 = Rubrique.Parent as S65_G40_05;
				// The lookup runs only when the item's parent is an S65_G40_05 group; any other
				// parent goes straight to the error.
				if (groupeS65_G40_05 != null)
				{
					// The filtered-list argument is null here and in the contract search below.
					RubriqueGroupe activiteDernierVendredi = groupeS65_G40_05.FindActiviteDernierVendredi(rubrique, message, null, action);
					if (activiteDernierVendredi != null)
					{
						string idContratAFiltrer = activiteDernierVendredi.FindValeurDonneeDescendant_AsString("S40.G01.00.005", message, rubrique, action);
						if (!string.IsNullOrEmpty(idContratAFiltrer))
						{
							RubriqueGroupe groupeSalarie = rubrique.FindAncetre("S20.G01.00");
							if (groupeSalarie != null)
							{
								List<RubriqueGroupe> contratsFiltres = groupeSalarie.FindGroupesDescendantsContenantValeur("S80.G01.00", "S80.G01.00.001.002", idContratAFiltrer, message, null, action);
								foreach (RubriqueGroupe contratAFiltrer in contratsFiltres)
								{
									// Either of the two contract type fields may match, and the
									// first contract with a match makes the value valid.
									string typeDernierContrat = contratAFiltrer.FindValeurDonneeDescendant_AsString("S80.G01.00.007.001", message, rubrique, action);
									if (typeDernierContrat == valeur)
									{
										return true;
									}

									typeDernierContrat = contratAFiltrer.FindValeurDonneeDescendant_AsString("S80.G01.00.007.002", message, rubrique, action);
									if (typeDernierContrat == valeur)
									{
										return true;
									}
								}
							}
						}
					}
				}

				// Reached on every failed path, including a missing period, identifier, employee
				// group or matching contract.
				rubriqueErreur = CreateRubriqueErreur(rubrique);
				return false;
			}
		}
	}
}
