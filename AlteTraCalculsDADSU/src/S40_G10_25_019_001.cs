using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_25_019_001 : SxxDonnee
	{
		public S40_G10_25_019_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
			Controles.Add(new CSL12(this));
			// CCH12 is added last even though its Indice 2 follows CCH11's Indice 1. The two CCH
			// controls and the two CSL controls are each numbered 1 and 2.
			Controles.Add(new CCH12(this));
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
				if (estVide)
				{
					String typeEtablissement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.25.018", message, null, action);
				}
				return true;
			}
		}

		[System.Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }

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
				get { return 2; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				if (String.IsNullOrEmpty(valeur))
				{
					String motif = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.25.025.004", message, null, action);
					// The length and first-character tests filter out codes such as "201" or "10".
					// For example, a motif of "104" goes on to the ancestor check, while "201"
					// ends the control with success.
					if(!String.IsNullOrEmpty(motif) && motif.Length == 3 && motif[0] == '1')
					{
						RubriqueGroupe rubGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
						// If the ancestor is missing, or the code is anything other than "01", the
						// empty value is accepted.
						if(rubGroupeAncetre != null)
						{
							String typeDeclaSC = rubGroupeAncetre.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
							if(typeDeclaSC == "01")
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
								return false;
							}
						}
					}
				}
				return true;
			}
		}

		[System.Serializable]
		class CSL11 : SxxControleSiren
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
		class CSL12 : SxxControleChaineAZero
		{
			internal CSL12(SxxDonnee rubrique) : base(rubrique) { }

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
				// Indice 2 keeps this CSL control apart from CSL11 under the same
				// ControleGenerique.CSL.
				get { return 2; }
			}
		}

		#endregion
	}
}
