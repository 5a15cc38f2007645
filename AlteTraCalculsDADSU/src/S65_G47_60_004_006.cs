/*
 * Takes all its behaviour from SxxDonneeAdresseVoie, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_006 : SxxDonneeAdresseVoie
	{
		public S65_G47_60_004_006(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
