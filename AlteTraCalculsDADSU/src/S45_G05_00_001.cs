/*
 * Attaches one duplicate-key control to this data item. When the item has a value, the control
 * builds a five-field key from it and from the sibling values S45.G05.00.002 to .005. It then
 * compares that key with the same five values read from every other S45.G05.00 group under the
 * enclosing S45.G01.00 ancestor. The first full match sets the error and fails validation. The
 * comparison uses string equality, so values that differ only in case or padding count as
 * different.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// S45_G05_00_001 / Nature de la prestation versée
    /// </summary>
    [Serializable]
    public class S45_G05_00_001 : SxxDonnee
    {

        /// <summary>
        /// Constructeurs
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S45_G05_00_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Adds the control to this item's Controles collection once, when the item is
            // constructed.
            Controles.Add(new CCH11(this));
        }

        #region CCH 11

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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

            /// <summary>
            /// Le controle effectue les tests suivant :<br />
            /// - DADS-L1 : Vérifier qu'il n'existe pas de groupes ayant tous les champs de clés identiques (ceux de la DSIJ)   
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // A null or empty value skips the whole search and returns true, so an item
                // without a value is never reported as a duplicate.
                if (!String.IsNullOrEmpty(valeur)) //S45.G05.00.001
                {
                    string cutNatPrelevement = valeur;
                    // The remaining four key fields are read from the same group as this item, so
                    // the key is the value plus these four siblings.
                    string cutDateDebutPeriodeRef = rubrique.FindValeurDonneeSoeur_AsString("S45.G05.00.002", message, null, action);
                    string cutDateFinPeriodeRef = rubrique.FindValeurDonneeSoeur_AsString("S45.G05.00.003", message, null, action);
                    string cutRefEmplOrPublic = rubrique.FindValeurDonneeSoeur_AsString("S45.G05.00.004", message, null, action);
                    string cutNir = rubrique.FindValeurDonneeSoeur_AsString("S45.G05.00.005", message, null, action);
                    // The search is scoped to the S45.G01.00 ancestor; if none is found, no
                    // comparison runs and the value is accepted.
                    RubriqueGroupe groupeTrtGrpDssmm = rubrique.FindAncetre("S45.G01.00");
                    if (groupeTrtGrpDssmm != null)
                    {
                        List<RubriqueGroupe> groupesS45G0500 = groupeTrtGrpDssmm.FindGroupesDescendants("S45.G05.00", message, null, action);
                        foreach (RubriqueGroupe groupe in groupesS45G0500)
                        {
                            // The object casts force a reference comparison that bypasses any ==
                            // overload, so only the exact parent group instance of this item is
                            // skipped rather than matched against its own key.
                            if ((object)groupe != (object)rubrique.Parent)
                            {
                                string currentCutNatPrelevement = groupe.FindValeurDonneeDescendant_AsString("S45.G05.00.001", message, (List<RubriqueBase>)null, action);
                                string currentCutDateDebutPeriodeRef = groupe.FindValeurDonneeDescendant_AsString("S45.G05.00.002", message, (List<RubriqueBase>)null, action);
                                string currentCutDateFinPeriodeRef = groupe.FindValeurDonneeDescendant_AsString("S45.G05.00.003", message, (List<RubriqueBase>)null, action);
                                string currentcutRefEmplOrPublic = groupe.FindValeurDonneeDescendant_AsString("S45.G05.00.004", message, (List<RubriqueBase>)null, action);
                                string currentCutNir = groupe.FindValeurDonneeDescendant_AsString("S45.G05.00.005", message, (List<RubriqueBase>)null, action);
                                // The check is symmetric: with two groups both holding 01, the
                                // same start and end dates, the same reference and the same NIR,
                                // each item finds the other group, so both are flagged when
                                // validated.
                                if ((cutNatPrelevement == currentCutNatPrelevement) && (cutDateDebutPeriodeRef == currentCutDateDebutPeriodeRef)
                                    && (cutDateFinPeriodeRef == currentCutDateFinPeriodeRef) && (cutRefEmplOrPublic == currentcutRefEmplOrPublic) && (cutNir == currentCutNir))
                                {
                                    //un doublon existe => erreur
                                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                                    // Stops at the first duplicate, so later groups are not
                                    // examined and only one error is produced.
                                    return false;
                                } 
                            }
                        }
                    }
                }
                // Reached when the value is empty, no ancestor is found, or no other group matches
                // all five fields.
                return true;
            } //Validation
        }

        #endregion
    }
}
