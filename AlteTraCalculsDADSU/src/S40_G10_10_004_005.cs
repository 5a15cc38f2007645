using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_004_005 : SxxDonnee
	{
		public S40_G10_10_004_005(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.004.005.CCH11 :
		/// Si ce champ est renseigné alors S40.G10.10.004.004 doit être renseigné.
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
				// Example: this field "06" with an empty sibling fails, while an empty field
				// passes without reading the sibling.
				if (!string.IsNullOrEmpty(valeur))
				{
					string annee = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.004.004", message, null, action);
					if (string.IsNullOrEmpty(annee))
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
