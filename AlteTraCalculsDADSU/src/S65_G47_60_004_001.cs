/*
 * Takes all its behaviour from SxxDonneeAdresseComplement, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_001 : SxxDonneeAdresseComplement
	{
		public S65_G47_60_004_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
