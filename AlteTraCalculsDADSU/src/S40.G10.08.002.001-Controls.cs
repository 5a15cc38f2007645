namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// ISS bloqué en entrée pour les chauffeurs agents de direction métropole (hors antillais-guyanais à base fixe)
	/// Volume maximum 2
	/// </summary>
	[Serializable]
	public class S40_G10_08_002_001: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls; only the base-class checks apply.
		/// </summary>
		public S40_G10_08_002_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
