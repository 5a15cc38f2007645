using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Localité ou bureau de distribution de l'étranger (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_016 : SxxDonneeAdresseCodeDistributionEtranger
	{
		/// <summary>
		/// All behaviour comes from the shared foreign distribution office base class.
		/// </summary>
		public S40_G05_00_060_016(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
