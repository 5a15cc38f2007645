/*
 * Wraps one data item built from an XML element under its parent group; the constructor registers
 * no control.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_019 : Nature exo 17bis
	[Serializable]
	public class S48_G10_00_019 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_019(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{

		}
		#endregion
	}
	#endregion
}
