/*
 * Takes all its behaviour from SxxDonneeAdresseCodePays, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_013 : SxxDonneeAdresseCodePays
	{
		public S65_G47_60_004_013(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
