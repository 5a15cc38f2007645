using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_05_025_001 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_05_025_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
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
				// Values other than "90", and every other message, pass at once.
				if (valeur == "90" && message == MessageDADSU_Cahier.AttestationEmployeur)
				{
					FSalariePeriodeActivite salariePeriodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
					// A missing period or period group makes the population null, so the check
					// passes and the later Groupe lookups are never reached.
					string populationSalarie = salariePeriodeActivite != null && salariePeriodeActivite.Groupe != null ? salariePeriodeActivite.CodePopulation : null;
					if (populationSalarie == "10" ||
						populationSalarie == "13" ||
						populationSalarie == "14")
					{
						string typeEmployeur = salariePeriodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G10.05.013.004", message, rubrique, action);
						// Employer type "05" is exempt. For other types, statuses "10", "12", "20"
						// and "21" fail. Example: population "13", type "01" and status "12" give
						// the error.
						if (typeEmployeur != "05")
						{
							string codeStatutSalarie = salariePeriodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G15.00.001", message, rubrique, action);
							if (codeStatutSalarie == "10"
								|| codeStatutSalarie == "12"
								|| codeStatutSalarie == "20"
								|| codeStatutSalarie == "21")
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
					}
				}
				return true;
			}
		}

		#endregion
	}
}
