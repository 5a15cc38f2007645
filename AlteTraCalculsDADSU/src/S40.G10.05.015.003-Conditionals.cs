/*
 * Declares a field that appears only in the MSA message and is mandatory there. Both overrides run
 * the same message test, so outside MSA the field is neither present nor required.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Donnees;
	using Main;

	[Serializable]
	public class S40_G10_05_015_003: SxxDonnee
	{
		#region Constructeurs
		
		/// <summary>
		/// No controls are added, so only the base-class checks and these two conditionals apply.
		/// </summary>
		public S40_G10_05_015_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		
		#endregion
		#region Implémentation des conditionnels et obligatoires
		
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			if (message == MessageDADSU_Cahier.MSA)
				return true;
			return false;
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			if (message == MessageDADSU_Cahier.MSA)
				return true;
			return false;
		}
		
		#endregion
	}
}
