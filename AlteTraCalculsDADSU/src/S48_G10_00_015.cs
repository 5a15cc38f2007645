/*
 * Wraps one data item built from an XML element under its parent group; its constructor registers
 * no control of its own.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_015 : Montant versement transport
	[Serializable]
	public class S48_G10_00_015 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_015(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion
	}
	#endregion
}
