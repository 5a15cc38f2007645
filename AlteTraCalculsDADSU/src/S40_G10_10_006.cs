/*
 * Rejects field S40.G10.10.006 when its value parses to a decimal greater than 800, through one
 * CCH check.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G10_10_006 : SxxDonnee
    {
        public S40_G10_10_006(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

		/// <summary>
		/// Controle S40.G10.10.006.CCH11 :
		/// Le montant déclaré ne doit pas dépasser 800 €.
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
				decimal montant;
				// When decimal.TryParse fails it sets montant to 0, so empty or non-numeric text
				// passes.
				decimal.TryParse(valeur, out montant);
				// Example: "800" passes because only amounts strictly above 800 fail; "801" fails.
				if (montant > 800)
				{
					rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
				}
				return true;
			}
		}
	}
}
