/*
 * Declares a data item with one consistency control, CCH11. The control checks that a non-empty
 * value matches a bank account number declared for the same SIRET. The constructor registers it.
 * Its Validation climbs to the enclosing S20.G01.00 and S80.G01.00 groups and reads the SIRET from
 * the S80 group. It then searches the S40 groups under S20 for that SIRET, and their S44.G03.00
 * groups for the value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G01_02_001 : SxxDonnee
    {
        public S80_G01_02_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            #region Obtient le numéro du contrôle de rubrique.

            protected override int Indice
            {
                get
                {
                    return 1;
                }
            }
            #endregion

            #region Valider: le numéro de compte bancaire saisi doit correspondre à un des numéros de compte bancaires de la déclaration S40 connu avec le même numéro de SIRET .

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Empty values pass without any lookup, so the account check applies only to a
                // value that was entered.
                if (!String.IsNullOrEmpty(valeur))
                {
                    bool numeroCompteBancaireExiste = false;
                    RubriqueGroupe rubriqueS20 = rubrique.FindAncetre("S20.G01.00");
                    RubriqueGroupe rubriqueS80 = rubrique.FindAncetre("S80.G01.00");
                    // If either ancestor is missing or the SIRET is empty, the flag stays false
                    // and the value is reported as an error, not skipped.
                    if ((rubriqueS20 != null) && (rubriqueS80 != null))
                    {
                        string siret = rubriqueS80.FindValeurDonneeDescendant_AsString("S80.G01.00.001.002", message, rubrique, action);
                        if (!String.IsNullOrEmpty(siret))
                        {
                            List<RubriqueGroupe> groupesS40 = rubriqueS20.FindGroupesDescendantsContenantValeur("S40.G01.00", "S40.G01.00.005", siret, message, null, action);
                            foreach (RubriqueGroupe groupeS40 in groupesS40)
                            {
                                // Example: two S40 groups carry the SIRET in S40.G01.00.005. If
                                // the second holds an S44.G03.00 group whose S44.G03.05.001 equals
                                // the value, the loop stops there and validation passes.
                                if (groupeS40.ExistsGroupeDescendantContenantValeur("S44.G03.00", "S44.G03.05.001", valeur, message, null, action))
                                {
                                    numeroCompteBancaireExiste = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!numeroCompteBancaireExiste)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
            #endregion
        }
    }
}
