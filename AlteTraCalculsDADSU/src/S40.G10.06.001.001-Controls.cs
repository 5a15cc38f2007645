namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Montant global des indemnités chômage partiel ou total
	/// </summary>
	[Serializable]
	public class S40_G10_06_001_001: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_06_001_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
