/*
 * Plain data item built from its parent group and XML element, adding no controls.
 */
using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_00_008_001 : SxxDonnee
	{
		public S40_G10_00_008_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
