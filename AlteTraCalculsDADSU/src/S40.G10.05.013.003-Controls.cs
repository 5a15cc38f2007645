namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Pour les caisses régime général complémentaire: montant global de l'assiette de la contribution: hors chauffeurs et arrêt de travail
	/// </summary>
	[Serializable]
	public class S40_G10_05_013_003: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls; only the base-class checks apply.
		/// </summary>
		public S40_G10_05_013_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
