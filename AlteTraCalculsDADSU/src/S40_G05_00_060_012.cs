using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Localité (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_012 : SxxDonneeAdresseLocalite
	{
		/// <summary>
		/// All behaviour comes from the shared locality base class.
		/// </summary>
		public S40_G05_00_060_012(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
