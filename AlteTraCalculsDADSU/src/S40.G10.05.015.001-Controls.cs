namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Date versement rémunération cessante - Seulement si absence d'arrêt de travail
	/// </summary>
	[Serializable]
	public class S40_G10_05_015_001: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_015_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
