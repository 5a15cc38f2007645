using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Field with no checks of its own; only the base constructor runs.
	/// </summary>
	[System.Serializable]
	public class S40_G40_00_052_001 : SxxDonnee
	{
		public S40_G40_00_052_001( SxxGroupe parent, System.Xml.XmlElement element ) : base( parent, element )
		{
		}
	}
}
