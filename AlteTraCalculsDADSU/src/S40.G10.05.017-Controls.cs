namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Xml;
	using Donnees;
	using Main;
	using Fiches;

	/// <summary>
	/// Pour la déclaration 2002 CSv3 - Chauffeurs agents de direction (Hors antillais-guyanais à base fixe): montant global de contributions dues
	/// </summary>
	[Serializable]
	public class S40_G10_05_017: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls; only the base-class checks apply.
		/// </summary>
		public S40_G10_05_017(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
		
		#endregion
	}
}
