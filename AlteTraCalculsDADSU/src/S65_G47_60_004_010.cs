/*
 * Takes all its behaviour from SxxDonneeAdresseCodePostal, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_010 : SxxDonneeAdresseCodePostal
	{
		public S65_G47_60_004_010(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
