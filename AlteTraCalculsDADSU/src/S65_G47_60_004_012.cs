/*
 * Takes all its behaviour from SxxDonneeAdresseLocalite, adding nothing of its own.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_004_012 : SxxDonneeAdresseLocalite
	{
		public S65_G47_60_004_012(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
