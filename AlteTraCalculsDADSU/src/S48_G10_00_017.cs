/*
 * Wraps one amount item built from an XML element under its parent group, with no control added.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_017 : Montant abattement B12
	[Serializable]
	public class S48_G10_00_017 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_017(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion
	}
	#endregion
}
