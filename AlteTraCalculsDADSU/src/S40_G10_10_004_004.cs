using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_004_004 : SxxDonnee
	{
		public S40_G10_10_004_004(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.004.004.CCH11 :
		/// Si ce champ est renseigné alors S40.G10.10.004.005 doit être renseigné.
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
				// An empty field passes here; the reverse case, sibling filled and this field
				// empty, is reported by the check on S40.G10.10.004.005.
				if (!string.IsNullOrEmpty(valeur))
				{
					string mois = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.004.005", message, null, action);
					if (string.IsNullOrEmpty(mois))
					{
						// The error uses the one-argument form, with no specific code or message.
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Controle S40.G10.10.004.004.CSL11 :
		/// L'année doit être cohérente.
		/// </summary>
		[Serializable]
		class CSL11 : SxxControleDonnee
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				int annee;
				// Non-numeric or empty text passes. "99" fails as below 100, "3000" fails as above
				// 2500, and "100" and "2500" pass.
				if (int.TryParse(valeur, out annee))
				{
					if ((annee < 100) || (annee > 2500))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}
	}
}
