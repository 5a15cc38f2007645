/*
 * Makes this group present only when the ancestor work-periods group contains at least one
 * S43.G05.05 group.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G43_05 : SxxGroupe
	{

		public S65_G43_05(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupePeriodesTravail = rubrique.FindAncetre("S30.G01.00");
			// The null test short-circuits, so a missing ancestor yields false and no lookup is
			// made.
			return groupePeriodesTravail != null && groupePeriodesTravail.ExistsGroupeDescendant("S43.G05.05", message, rubriquesFiltrees, action);
		}
	}
}
