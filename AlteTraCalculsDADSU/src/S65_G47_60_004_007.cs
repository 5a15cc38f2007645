/*
 * Takes all its behaviour from SxxDonneeAdresseInseeCommune, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_007 : SxxDonneeAdresseInseeCommune
	{
		public S65_G47_60_004_007(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
