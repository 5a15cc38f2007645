/*
 * Declares the S65.G55.05.003 field, adding no rule of its own to SxxDonnee.
 */
using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G55_05_003 : SxxDonnee
	{
		public S65_G55_05_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
