using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G61_00 : SxxGroupe
	{
		public S65_G61_00(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, System.Collections.Generic.List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			if (DADSParent != null)
			{
				// Either field suffices; the second is searched only when no group matches on the
				// first. Without an ancestor the group is left out.
				if (DADSParent.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G20.00.018.002", "134", message, rubriquesFiltrees, action))
					return true;
				if (DADSParent.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G20.00.018.004", "134", message, rubriquesFiltrees, action))
					return true;
			}
			return false;
		}
	}
}
