/*
 * Registers three controls on this data item in this order: a CCH control with Indice 1, a CSL
 * control built on SxxControleChaineAZero with Indice 1, and a CSL control built on
 * SxxControleSiren with Indice 3. The two CSL controls supply only their kind, Gravite and Indice,
 * and take their checks from their base classes. The sibling item S40_G10_24_019_002 reads this
 * item's value to decide whether it must itself be filled.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_24_019_001 : SxxDonnee
	{
		public S40_G10_24_019_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
			Controles.Add(new CSL13(this));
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
				if(estVide)
				{
					String typeEtablissement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.24.018", message, null, action);
				}
				return true;
			}
		}

		[System.Serializable]
		class CSL11 : SxxControleChaineAZero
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
		}

		[System.Serializable]
		class CSL13 : SxxControleSiren
		{
			internal CSL13(SxxDonnee rubrique) : base(rubrique) { }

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
				// Indice 3 keeps this control apart from CSL11, which shares ControleGenerique.CSL
				// with Indice 1.
				get { return 3; }
			}
		}

		#endregion
	}
}
