/*
 * Registers a single CCH control, with Gravite 1 and Indice 1, on this data item through the
 * inherited Controles list.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_018 : SxxDonnee
	{
		public S40_G10_25_018(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		#region Classes internes

		/// <summary>
		/// As a private nested type, this CCH11 cannot clash with the same-named controls declared
		/// in other item classes.
		/// </summary>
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

		#endregion
	}
}
