/*
 * Applies one rule to both presence and obligation. The group is needed when its identification
 * type is 01 or 02 and some S43.G05.05 group under the work-periods ancestor has the matching
 * identifier filled in.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G43_07 : SxxGroupe
	{

		public S65_G43_07(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Any type other than 01 or 02, including an empty one, gives false without searching.
			string typeIdentification = rubrique.FindValeurDonneeDescendant_AsString("S65.G43.07.001.001", message, rubriquesFiltrees, action);
			if ((typeIdentification == "01") || (typeIdentification == "02"))
			{
				RubriqueGroupe groupePeriodesTravail = rubrique.FindAncetre("S30.G01.00");
				List<RubriqueGroupe> groupesNoumeroSiret = groupePeriodesTravail.FindGroupesDescendants("S43.G05.05", message, rubriquesFiltrees, action);
				// Type 02 reads S43.G05.05.018, and type 01 reads S43.G05.05.017.
				string baliseIdentification = typeIdentification == "02" ? "S43.G05.05.018" : "S43.G05.05.017";
				foreach (RubriqueGroupe groupeNoumeroSiret in groupesNoumeroSiret)
				{
					string valeur = groupeNoumeroSiret.FindValeurDonneeDescendant_AsString(baliseIdentification, message, rubriquesFiltrees, action);
					// One non-empty identifier in any group is enough, and the scan stops there.
					if (!string.IsNullOrEmpty(valeur))
					{
						return true;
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
