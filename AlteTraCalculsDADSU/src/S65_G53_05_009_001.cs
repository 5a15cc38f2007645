using System;
using System.Xml;
namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Plain field; its value is read as the sign reference by S65.G53.05.010.001.
	/// </summary>
	[Serializable]
	public class S65_G53_05_009_001 : SxxDonnee
	{
		public S65_G53_05_009_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
	}
}
