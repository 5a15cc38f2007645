/*
 * Decides both whether this group belongs in a message and whether it is required, using one
 * shared test. Both overrides pass their arguments to the private helper. The helper first screens
 * the message type and then searches the work-periods ancestor, so presence and obligation always
 * give the same answer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G40_10 : SxxGroupe
	{

		public S65_G40_10(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		/// Applies to Complete, TDS, IP and MSA messages only. It requires a period group that
		/// contains "200" in S40.G20.00.018.002.
		/// </summary>
		bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			if ((message == MessageDADSU_Cahier.Complete) ||
				(message == MessageDADSU_Cahier.TDS) ||
				(message == MessageDADSU_Cahier.IP) ||
				(message == MessageDADSU_Cahier.MSA))
			{
				// The search starts from the S30.G01.00 ancestor, so only period groups under that
				// same work-periods group are considered.
				RubriqueGroupe groupePeriodesTravails = rubrique.FindAncetre("S30.G01.00");
				if (groupePeriodesTravails != null)
				{
					// Without a work-periods ancestor, the method falls through to false.
					return groupePeriodesTravails.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G20.00.018.002", "200", message, rubriquesFiltrees, action);
				}
			}

			return false;
		}

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}

		/// <summary>
		/// Sharing the helper keeps obligation identical to presence, so changing the rule in one
		/// place changes both.
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
		}
	}
}
