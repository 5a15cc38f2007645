using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Data item S20.G01.00.007. The value "01" is required, except for IP messages where every
	/// insurer code of the employee is of the insurance company form.
	/// </summary>
	[Serializable]
	public class S20_G01_00_007 : SxxDonnee
	{
		public S20_G01_00_007(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
		}

		#region CCH1.1
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			/// <summary>
			/// Test que l'organisme passé est une société d'assurance
			/// </summary>
			/// <param name="organisme">Organisme à tester</param>
			/// <returns>true si société, false dans le cas contraire</returns>
			private bool organismeEstSocieteAssurance(string organisme)
			{
				// This form is a six-character code starting with 'A'. Null, empty or other
				// lengths do not match.
				return     !string.IsNullOrEmpty(organisme)
						&& organisme.Length == 6
						&& organisme[0] == 'A';
			}

			private bool organismesSontSocieteAssurance(RubriqueGroupe root, string numeroGroupe, string numeroRubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
			{
				// A group that has no organisation item is skipped. If no group is found at all,
				// the result is true.
				foreach (RubriqueGroupe groupe in root.FindGroupesDescendants(numeroGroupe, message, rubriquesFiltrees, action))
				{
					RubriqueDonnee originisme = groupe.FindDonneeDescendant(numeroRubrique, message, rubriquesFiltrees, action);
					if (originisme != null && !organismeEstSocieteAssurance(originisme.Valeur))
					{
						return false;
					}
				}

				return true;
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// "01" passes at once without looking at any organisations.
				if (valeur != "01")
				{
					// Dans le cas où l'entreprise est un organisme d'assurance, la valeur de S20.G01.00.007 peut ne pas valoir "01"
					if (message == MessageDADSU_Cahier.IP)
					{
						RubriqueGroupe rubSalarie = rubrique.FindAncetre("S20.G01.00");
						if (rubSalarie != null)
						{
							//------------------------------------------
							// isAssuranceDependant = f(P, CI, S)
							// P = tous les organismes de S45.G05.00.005 de type "société d'assurance"
							// CI = tous les organismes de S80.G01.01.001 de type "société d'assurance"
							// S = tous les organismes S80.G45.05 de type "société d'assurance"
							//------------------------------------------
							bool isAssuranceDependant = organismesSontSocieteAssurance(rubSalarie, "S45.G05.00", "S45.G05.00.005", message, null, action);
							if (isAssuranceDependant)
								isAssuranceDependant = organismesSontSocieteAssurance(rubSalarie, "S80.G01.01", "S80.G01.01.001", message, null, action);
							if (isAssuranceDependant)
								isAssuranceDependant = organismesSontSocieteAssurance(rubSalarie, "S80.G45.05", "S80.G45.05.001", message, null, action);
							if (isAssuranceDependant)
								return true;
						}
					}

					// This is reached for messages other than IP, when there is no S20.G01.00
					// ancestor, or when any insurer code does not match.
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}
				return true;
			}
		}
		#endregion
	}
}
