namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using AlteTra.CalculsDADSU;

	/// <summary>
	/// This data item adds nothing to its address complement base class.
	/// </summary>
	[Serializable]
	public class S20_G01_00_009_001 : SxxDonneeAdresseComplement
    {
		public S20_G01_00_009_001(SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
		{
		}
	}
}
