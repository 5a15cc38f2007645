/*
 * Declares this data item with no controls added, so it relies entirely on SxxDonnee.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_002_004 : SxxDonnee
	{
		public S40_G10_25_002_004(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
