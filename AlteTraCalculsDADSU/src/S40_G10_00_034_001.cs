/*
 * Plain data item without controls, built from its parent group and XML element through the base
 * constructor.
 */
using AlteTra.CalculsDADSU.Donnees;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Exonération de cotisations AMEXA
	/// </summary>
	[Serializable]
	public class S40_G10_00_034_001 : SxxDonnee
	{
		public S40_G10_00_034_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
