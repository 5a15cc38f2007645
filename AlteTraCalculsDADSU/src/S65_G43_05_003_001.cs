/*
 * Declares a data item tied to its parent group and XML element, with no controls of its own.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G43_05_003_001 : SxxDonnee
	{

		public S65_G43_05_003_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
