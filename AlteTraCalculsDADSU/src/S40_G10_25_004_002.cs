/*
 * Registers one CCH control and one CSL control on this data item, both with Gravite 1 and Indice
 * 1. The CSL control accepts only integers from 100 through 2500, the same rule as on
 * S40_G10_25_004_001.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_004_002 : SxxDonnee
	{
		public S40_G10_25_004_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
		}

		#region Classes internes

		[System.Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				bool estVide = String.IsNullOrEmpty(valeur);
				return true;
			}
		}

		/// <summary>
		/// This control has the same Indice as CCH11 and is distinguished from it by
		/// ControleGenerique.CSL.
		/// </summary>
		[System.Serializable]
		class CSL11 : SxxControleDonnee
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CSL; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				int valeurInt;
				// Text that int.TryParse cannot read, such as null, empty or letters, is not
				// range-checked and passes. For example, "250" passes while "50" and "3000" fail.
				if (int.TryParse(valeur, out valeurInt))
				{
					if (valeurInt < 100 || valeurInt > 2500)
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
