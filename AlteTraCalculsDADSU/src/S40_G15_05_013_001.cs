using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_05_013_001 : SxxDonnee
	{
		/// <summary>
		/// No controls are registered for this field.
		/// </summary>
		public S40_G15_05_013_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
