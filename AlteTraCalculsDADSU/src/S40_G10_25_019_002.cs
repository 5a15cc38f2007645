using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G10_25_019_002 : SxxDonnee
	{
		#region Constructeurs

		public S40_G10_25_019_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CSL11(this));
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

			/// <summary>
			/// Of the three checks, only CCH11 supplies its own Validation. It reads the sibling
			/// with FindValeurDonneeSoeur_AsString and passes no filtered list.
			/// </summary>
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				bool valeurVide = string.IsNullOrEmpty(valeur);
				string codeUrssaf = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.25.019.001", message, null, action);
				// Fails when exactly one side is filled. Example: a filled sibling with an empty
				// value gives the mandatory-value error, and an empty sibling with a filled value
				// gives the not-allowed error. Both empty, or both filled, passes.
				if (string.IsNullOrEmpty(codeUrssaf) != valeurVide)
				{
					if (valeurVide)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					}
					else
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					}
					return false;
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH12
			: SxxControleNic
		{
			internal CCH12(SxxDonnee rubrique)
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
					return 2;
				}
			}

			protected override string NumeroRubriqueSiren
			{
				get
				{
					// Sibling item number handed to the SxxControleNic base for this check.
					return "S40.G10.24.019.001";
				}
			}
		}

		[Serializable()]
		private class CSL11
			: SxxControleChaineAZero
		{
			internal CSL11(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CSL;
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
		}

		#endregion
	}
}
