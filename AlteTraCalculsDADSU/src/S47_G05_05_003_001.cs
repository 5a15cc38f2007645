/*
 * Data-item definition that adds one consistency check (CCH11) comparing its numeric value with
 * the sibling item S47.G05.05.001.001. The check is registered in the constructor and runs through
 * SxxDonnee's control list.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S47_G05_05_003_001 : SxxDonnee
    {
        public S47_G05_05_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Registration makes CCH11 take part in every validation of this item.
            Controles.Add(new CCH11(this));
        }



        [System.Serializable]
        private class CCH11 : SxxControleDonnee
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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action,
                bool pourEclatement)
            {
                decimal decimaleValeur;
                // The value is parsed with the current culture. Text that does not parse passes
                // the check.
                if (decimal.TryParse(valeur, out decimaleValeur))
                {
                    decimal? S47_G05_05_001_001 = rubrique.FindValeurDonneeSoeur_AsDecimal("S47.G05.05.001.001", message,
                        null, action);
                    // Fails when this value is greater than or equal to the sibling's value: 500
                    // against 400 fails, 300 against 400 passes. A missing sibling passes.
                    if (S47_G05_05_001_001.HasValue && (decimaleValeur >= S47_G05_05_001_001.Value))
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
