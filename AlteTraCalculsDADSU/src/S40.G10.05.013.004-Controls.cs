namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// CSv3 4 - Pour les caisses régimes spécial et autonome: montant global de l'assiette de la cotisation
	/// </summary>
	[Serializable]
	public class S40_G10_05_013_004: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls; only the base-class checks apply.
		/// </summary>
		public S40_G10_05_013_004(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
