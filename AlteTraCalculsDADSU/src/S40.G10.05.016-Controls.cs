namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// Réservé à Cegid depuis v3 3
	/// </summary>
	[Serializable]
	public class S40_G10_05_016: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls; only the base-class checks apply.
		/// </summary>
		public S40_G10_05_016(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
