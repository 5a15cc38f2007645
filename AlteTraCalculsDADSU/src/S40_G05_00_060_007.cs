using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code INSEE de la commune de localisation de l'établissement (certifiée conforme Déclaration d'achèvement de la version 2011.rc2 et certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_007 : SxxDonneeAdresseInseeCommune
	{
		/// <summary>
		/// All behaviour comes from the shared municipality code base class; no checks are added
		/// here.
		/// </summary>
		public S40_G05_00_060_007(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
