using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Voie (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_006 : SxxDonneeAdresseVoie
	{
		/// <summary>
		/// All behaviour comes from the shared address street base class.
		/// </summary>
		public S40_G05_00_060_006(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
