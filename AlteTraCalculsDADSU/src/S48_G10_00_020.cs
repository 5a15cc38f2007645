/*
 * Wraps an end-date item whose conditional obligation depends on the enclosing S40.G01.00 activity
 * period. The population code is read from item S40.G10.00.005 under that period, and the date is
 * required only when it is "13", "40" or "43".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_020 : Date de fin
	[Serializable]
	public class S48_G10_00_020 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_020(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion

		#region EstObligatoireConditionnelBis
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// With no enclosing activity period the item is never conditionally required.
			RubriqueGroupe periodeActivite = rubrique.FindAncetre(SxxConstantes.Groupe_PeriodeActivite_S40);
			if (periodeActivite != null)
			{
				// A missing population code matches none of the three codes, so it yields false.
				string codePopulation = periodeActivite.FindValeurDonneeDescendant_AsString(SxxConstantes.Donnee_PeriodeActivite_S40_G10_00_005, message, rubrique, action);
				return codePopulation == "13" || codePopulation == "40" || codePopulation == "43";
			}
			return false;
		}
		#endregion
	}
	#endregion
}
