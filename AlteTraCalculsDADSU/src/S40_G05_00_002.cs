using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Type et indice d'adresse (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_002 : SxxDonnee
	{
		/// <summary>
		/// Carries only the generic data item behaviour, with no extra checks.
		/// </summary>
		public S40_G05_00_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
