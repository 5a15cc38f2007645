using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code pays (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_013 : SxxDonneeAdresseCodePays
	{
		/// <summary>
		/// All behaviour comes from the shared country code base class.
		/// </summary>
		public S40_G05_00_060_013(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
