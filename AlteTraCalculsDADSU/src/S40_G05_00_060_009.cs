using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Distribution spéciale (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_009 : SxxDonneeAdresseServiceDistribution
	{
		/// <summary>
		/// All behaviour comes from the shared special distribution base class.
		/// </summary>
		public S40_G05_00_060_009(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
