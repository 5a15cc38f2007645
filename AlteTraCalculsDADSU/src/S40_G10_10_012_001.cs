using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_012_001 : SxxDonnee
	{
		public S40_G10_10_012_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.012.001.CCH11 :
		/// Ce champ ne doit être renseigné que pour les rémunérations versées à des unités légales de type 43.
		/// </summary>
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// An empty field passes, as does any field without an S40.G01.00 ancestor.
				if (!string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe unOrg = rubrique.FindAncetre("S40.G01.00");
					if (unOrg != null)
					{
						string TypeUnite = unOrg.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
						// Any unit type other than "43", null included, produces the not-allowed
						// error. Example: type "40" with a filled-in field fails.
						if (TypeUnite != "43")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
