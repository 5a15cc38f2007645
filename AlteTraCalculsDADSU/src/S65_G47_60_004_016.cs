/*
 * Takes all its behaviour from SxxDonneeAdresseCodeDistributionEtranger, adding nothing of its
 * own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_016 : SxxDonneeAdresseCodeDistributionEtranger
	{
		public S65_G47_60_004_016(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
