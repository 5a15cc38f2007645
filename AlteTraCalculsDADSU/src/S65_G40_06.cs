/*
 * Makes this group present only when a work period holds a reason group with code 22 whose
 * movement nature is 011 or 012.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G40_06 : SxxGroupe
	{

		public S65_G40_06(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupePeriodesTravails = rubrique.FindAncetre("S30.G01.00");
			if (groupePeriodesTravails != null)
			{
				List<RubriqueGroupe> groupesMotifs = groupePeriodesTravails.FindGroupesDescendantsContenantValeur("S40.G10.10", "S40.G10.10.002.001", "22", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe groupeMotifRecourMars in groupesMotifs)
				{
					string natureDernierMouvement = groupeMotifRecourMars.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubriquesFiltrees, action);
					// One matching group is enough, and the search stops at the first one.
					if ((natureDernierMouvement == "011") || (natureDernierMouvement == "012"))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
