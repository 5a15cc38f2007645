using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_00_020_002 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_00_020_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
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
				if (!string.IsNullOrEmpty(valeur))
				{
					// The sibling is looked up with null in place of a filtered list.
					string codeStatut = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.00.020.001", message, null, action);
					if (string.IsNullOrEmpty(codeStatut))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH12
			: SxxControleDonnee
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

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if (!string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					// Fails only when the ancestor is found and has no S47.G05.05 group. If the
					// ancestor itself is missing, the value passes.
					if (ancetre != null && !ancetre.ExistsGroupeDescendant("S47.G05.05", message, null, action))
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
