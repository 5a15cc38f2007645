/*
 * Declares the S65.G47.15.001 field, adding no rule of its own to SxxDonnee.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_15_001 : SxxDonnee
	{
		public S65_G47_15_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
