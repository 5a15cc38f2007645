using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_00_022_001 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_00_022_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		#endregion

		#region Methodes surchargees

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueDonnee donnee = rubrique as RubriqueDonnee;
			if (donnee != null)
			{
				decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(donnee.Valeur);
				// A RubriqueDonnee whose value is non-zero, or yields no number, is kept. Example:
				// "150" is kept at once, while "0" falls through to the status test.
				if (montant != 0 || montant == null)
				{
					return true;
				}
			}

			string statutConjoint = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.00.001", message, rubriquesFiltrees, action);
			// Statuses "10", "12" and "21" keep the item, so "0" with status "20" is left out.
			if (statutConjoint == "10" || statutConjoint == "12" || statutConjoint == "21")
			{
				return true;
			}
			return false;
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// The item is mandatory for the same three statuses, whatever its own value.
			string statutConjoint = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.00.001", message, rubriquesFiltrees, action);
			if (statutConjoint == "10" || statutConjoint == "12" || statutConjoint == "21")
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
