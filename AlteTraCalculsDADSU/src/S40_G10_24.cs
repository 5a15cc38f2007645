using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_24 : SxxGroupe
	{
		public S40_G10_24(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool EstObligatoireConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			// With no such ancestor, or with any other code including a missing one, the method
			// returns false.
			RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
			if (rubriqueGroupeAncetre != null)
			{
				string typeDeclaSC = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G01.00.002.001", message, rubriquesFiltrees, action);
				if (typeDeclaSC == "40")
					return true;
			}
			return false;
		}
	}
}
