/*
 * Wraps one amount item read from an XML element under its parent group; its constructor adds no
 * control.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_016 : Montant reconstitué avant taux réduit B11
	[Serializable]
	public class S48_G10_00_016 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_016(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion
	}
	#endregion
}
