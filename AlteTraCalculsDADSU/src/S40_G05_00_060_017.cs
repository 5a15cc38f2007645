using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Identité du destinataire (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_060_017 : SxxDonneeAdresseIdentiteDestinataire
	{
		/// <summary>
		/// All behaviour comes from the shared recipient identity base class.
		/// </summary>
		public S40_G05_00_060_017(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
