/*
 * Declares item S40.G30.12.001 as a plain SxxDonnee; its constructor forwards parent and XML
 * element and registers no controls.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G30_12_001 : SxxDonnee
	{
		public S40_G30_12_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
		}
	}
}
