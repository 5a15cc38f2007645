using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Clé Numéro de sécurité sociale en France
	/// </summary>
	[Serializable]
	public class S40_G10_02_002 : SxxDonnee
	{
		/// <summary>
		/// This item carries no checks of its own.
		/// </summary>
		public S40_G10_02_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
