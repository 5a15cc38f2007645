using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_05_025_002 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_05_025_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Any other message is not treated as mandatory by this rule.
			if (message == MessageDADSU_Cahier.AttestationEmployeur)
			{
				return true;
			}
			return false;
		}

		#endregion

		#region Classes privees

		[Serializable()]
		private class CCH11
			: SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 1;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
				if (montant != null && montant == 0) // montant = 0
				{
					string codeNatureSalarie = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.05.025.001", message, null, action);
					if (!string.IsNullOrEmpty(codeNatureSalarie) && codeNatureSalarie.CompareTo("21") <= 0)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}

		#endregion
	}
}
