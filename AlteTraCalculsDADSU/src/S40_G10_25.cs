/*
 * Makes this group conditionally required from two codes read under the nearest S40.G01.00
 * ancestor: S40.G10.00.005, and S40.G10.10.024 when the first code is "40".
 */
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25 : SxxGroupe
	{
		public S40_G10_25(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool EstObligatoireConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
			if (rubriqueGroupeAncetre != null)
			{
				// Code 40 with 104 gives true and 40 with anything else gives false. Code 42 or 43
				// gives false and 14 gives true. Any other or missing code gives false, and so
				// does a missing ancestor.
				string typeDeclaSC = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubriquesFiltrees, action);
				if (typeDeclaSC == "40")
				{
					string qualification = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G10.10.024", message, rubriquesFiltrees, action);
					if (qualification == "104")
						return true;
				}
				else if (typeDeclaSC == "42" || typeDeclaSC == "43")
				{
					//Rien
				}
				else if (typeDeclaSC == "14")
					return true;
			}
			return false;
		}
	}
}
