/*
 * Makes this group mandatory when any selected work-period group shows a filled NIR, personnel
 * category 310 or 311, or occupation code 02 or 03.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G43_10 : SxxGroupe
	{

		public S65_G43_10(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupePeriodesTravail = rubrique.FindAncetre("S30.G01.00");
			if (groupePeriodesTravail != null)
			{
				List<RubriqueGroupe> groupesContrats = groupePeriodesTravail.FindGroupesDescendantsContenantValeur("S40.G01.00", "S43.G05.05.001.001", "01", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe groupeContrat in groupesContrats)
				{
					// NIR
					string valeur = groupeContrat.FindValeurDonneeDescendant_AsString("S40.G10.10.006", message, rubriquesFiltrees, action);
					// The conditions are tried in order for each group, and the first one met
					// returns true, so later fields of that group are not read.
					if (!string.IsNullOrEmpty(valeur))
					{
						return true;
					}

					// Catégorie du personnel
					valeur = groupeContrat.FindValeurDonneeDescendant_AsString("S40.G28.20.001", message, rubriquesFiltrees, action);
					if (valeur == "311")
					{
						return true;
					}

					// Catégorie du personnel
					if (valeur == "310")
					{
						return true;
					}

					// Code Occupation
					valeur = groupeContrat.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002", message, rubriquesFiltrees, action);
					if ((valeur == "02") || (valeur == "03"))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
