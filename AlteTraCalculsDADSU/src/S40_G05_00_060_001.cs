using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Complément de distribution (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_001 : SxxDonneeAdresseComplement
	{
		/// <summary>
		/// All behaviour comes from the shared address complement base class.
		/// </summary>
		public S40_G05_00_060_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
