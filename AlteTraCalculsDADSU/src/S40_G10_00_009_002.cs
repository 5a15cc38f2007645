using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code employeur Acoss (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G10_00_009_002 : SxxDonnee
	{
		/// <summary>
		/// Carries only the generic data item behaviour, with no extra checks.
		/// </summary>
		public S40_G10_00_009_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
