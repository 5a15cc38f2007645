using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Convention collective (certifiée conforme Déclaration d'achèvement de la version 2011.rc2)
	/// </summary>
	[Serializable]
	public class S40_G10_00_006 : SxxDonnee
	{
		/// <summary>
		/// Carries only the generic data item behaviour, with no extra checks.
		/// </summary>
		public S40_G10_00_006(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
