using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Data item for field S40.G10.10.004.003. It registers no controls, so any value is accepted
	/// here.
	/// </summary>
	[Serializable]
	public class S40_G10_10_004_003 : SxxDonnee
	{
		public S40_G10_10_004_003(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
		}
	}
}
