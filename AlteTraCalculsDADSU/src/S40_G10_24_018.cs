/*
 * Declares this data item and adds no controls, so all of its behavior comes from SxxDonnee.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_24_018 : SxxDonnee
	{
		public S40_G10_24_018(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
