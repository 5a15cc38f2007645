/*
 * Declares a data item with one consistency control, CCH13 (index 3, gravity 1). The control
 * checks that a non-empty value matches an identifier found in an S45 group of the S40 declaration
 * that carries the same SIRET. The control reads the SIRET from the enclosing S80.G01.00 group and
 * finds the matching S40.G01.00 groups under the enclosing S20.G01.00 group. It then looks inside
 * those groups for the value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G45_05_001 : SxxDonnee
    {
        public S80_G45_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH13(this));
        }

        [Serializable]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            #region Obtient le numéro du contrôle de rubrique.

            protected override int Indice
            {
                get
                {
                    return 3;
                }
            }
            #endregion

            #region Valider: la référence de l'enregistrement doit correspondre à l'identifiant d'un enregistrement S45.G01.00 déclaré dans la déclaration S40 connu avec le numéro de SIRET de l'établissement déclaré dans la déclaration S20.

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // An empty value is accepted at once; the lookups below run only when something
                // was entered.
                if (!String.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe rubriqueS20 = rubrique.FindAncetre("S20.G01.00");
                    RubriqueGroupe rubriqueS80 = rubrique.FindAncetre("S80.G01.00");
                    bool existeIdentifiant = false;
                    // A missing S20 or S80 ancestor, or an empty SIRET, leaves existeIdentifiant
                    // false, so the value is rejected rather than ignored.
                    if ((rubriqueS20 != null) && (rubriqueS80 != null))
                    {
                        string siret = rubriqueS80.FindValeurDonneeDescendant_AsString("S80.G01.00.001.002", message, rubrique, action);
                        if (!String.IsNullOrEmpty(siret))
                        {
                            List<RubriqueGroupe> groupesS40 = rubriqueS20.FindGroupesDescendantsContenantValeur("S40.G01.00", "S40.G01.00.005", siret, message, null, action);
                            foreach (RubriqueGroupe groupeS40 in groupesS40)
                            {
                                // The search targets S45.G01.00 groups but compares the value with
                                // the item S45.G05.00.005. The first S40 group that holds a match
                                // ends the loop.
                                if (groupeS40.ExistsGroupeDescendantContenantValeur("S45.G01.00", "S45.G05.00.005", valeur, message, null, action))
                                {
                                    existeIdentifiant = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!existeIdentifiant)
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
