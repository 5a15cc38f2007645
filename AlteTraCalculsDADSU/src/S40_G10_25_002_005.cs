/*
 * Declares this data item and adds no controls, leaving everything to SxxDonnee.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_002_005 : SxxDonnee
	{
		public S40_G10_25_002_005(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
