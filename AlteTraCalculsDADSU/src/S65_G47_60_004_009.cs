/*
 * Takes all its behaviour from SxxDonneeAdresseServiceDistribution, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_009 : SxxDonneeAdresseServiceDistribution
	{
		public S65_G47_60_004_009(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
