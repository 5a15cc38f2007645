using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code postal (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_010 : SxxDonneeAdresseCodePostal
	{
		/// <summary>
		/// All behaviour comes from the shared postcode base class.
		/// </summary>
		public S40_G05_00_060_010(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
