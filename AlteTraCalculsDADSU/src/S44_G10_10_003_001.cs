using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    // S.3016 Montant indicateur de masse salariale 121 ou unité de compte indicateur de masse salariale 752 lorsque N10010 ou N10012 en %, 73 lorsque N10010 ou N10012 en montant
    // Unité de mesure en code 121 si % ou code 73 si montant
    // => Le montant d'activité N10010,N10012,N10014 est renseigné => Rubrique N10013 (ou N10016) obligatoire
    public class S44_G10_10_003_001 : SxxDonnee
    {
        #region Constructeurs

        public S44_G10_10_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion

        #region Classes spécifiques

        // CCH11 : Rubrique contenue dans un groupe CHAMP (Obligatoire conditionnel) pour N10013 car N != 56 OU 57 OU 62
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            // Constructeurs

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            // Surcharge de ControleGenerique

            internal override ControleGenerique TypeControle
            {
                get
                {
                    return ControleGenerique.CCH;
                }
            }

            internal override Int32 Gravite
            {
                get
                {
                    return 1;
                }
            }

            protected override Int32 Indice
            {
                get
                {
                    return 1;
                }
            }

            // Méthodes

            // Métier
            protected override Boolean Validation(
                String valeur,
                ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique,
                MessageDADSU_Cahier message,
                Action action,
                Boolean pourEclatement
            )
            {
                // Empty or unparsable text gives no value, and such input is always accepted.
                Decimal? n10012valeur = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                if (n10012valeur.HasValue)
                    // N10012 non valorisée (0)
                    if (!(0 != n10012valeur.Value || default(Decimal?) == n10012valeur))
                    {
                        // Conditions pour R13
                        String n = rubrique.FindValeurDonneeSoeur_AsString("S44.G10.10.001", message, null, action);

                        // A zero amount is allowed only for categories "56", "57" and "62"; e.g. 0
                        // with "10" fails.
                        if (!(n == "56" || n == "57" || n == "62"))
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
