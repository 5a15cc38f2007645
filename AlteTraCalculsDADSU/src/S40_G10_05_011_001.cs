/*
 * Plain data item without controls, built from its parent group and XML element.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Unité de résultat
	/// </summary>
	[Serializable]
	public class S40_G10_05_011_001 : SxxDonnee
	{
		public S40_G10_05_011_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
