using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Group present and mandatory under a single shared condition.
	/// </summary>
	[Serializable]
	public class S65_G53_05 : SxxGroupe
	{
		public S65_G53_05(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		/// <summary>
		/// Shared by both overrides so presence and obligation cannot drift apart.
		/// </summary>
		private Boolean _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			return DADSParent != null ? DADSParent.ExistsGroupeDescendant("S53.G01.00", message, rubriquesFiltrees, action) : false;
		}
		/// <summary>
		///     	<para>Le champ S65.G53.05 est obligatoire si la DNM contient des données individuelles S53 de modification (S53.G01.00.002.001 = 2).</para>
		/// </summary>
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Group belongs in the message only under the same condition that makes it mandatory.
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}
        
		/// <summary>
		///     	<para>Le champ S65.G53.05 est obligatoire si la DNM contient des données individuelles S53 de modification (S53.G01.00.002.001 = 2).</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Same test as presence, so the group is required exactly when it is expected.
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}
	}
}
