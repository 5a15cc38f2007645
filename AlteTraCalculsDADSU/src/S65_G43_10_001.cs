using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_001 : SxxDonnee
    {
        public S65_G43_10_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            // Each control gets this field as its owner. The four run the same search and differ
            // only in Indice, the S40 item they read and the code they pair with it.
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH13(this));
            Controles.Add(new CCH14(this));
        }

        #region Controles
        #region CCH
        #region CCH11
        /// <summary>
        /// Ties the value "20" to a non-empty S40.G10.10.006 in at least one selected S40 group.
        /// </summary>
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            /// <summary>
            /// These three overrides give the base class the control's type (CCH), gravity 1 and
            /// Indice 1; the sibling controls differ only in Indice.
            /// </summary>
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }

            /// <summary>
            /// Returns true when the value and the S40 data agree. Before returning false it sets
            /// rubriqueErreur through CreateRubriqueErreur for this field.
            /// </summary>
            protected override bool Validation(
                String                valeur,
                ref RubriqueErreur    rubriqueErreur,
                RubriqueBase          rubrique,
                MessageDADSU_Cahier   message,
                SxxBase.Action        action,
                Boolean pourEclatement)
            {
                // Without an S30.G01.00 ancestor there is nothing to compare against, so control
                // falls through to return true.
                RubriqueGroupe rubriqueDsnP20 = rubrique.FindAncetre("S30.G01.00");
                if (rubriqueDsnP20 != null)
                {
                    List<RubriqueGroupe> rubriquesS40 = rubriqueDsnP20.FindGroupesDescendantsContenantValeur(
                        "S40.G01.00" ,
                        "S43.G05.05.001.001" ,
                        "01" ,
                        message ,
                        null ,
                        action
                        );

                    bool rubriqueTrouvee = false;
                    foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                    {
                        String cdNaturRupCtr 
                            = rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G10.10.006" ,
                                message               ,
                                rubrique              ,
                                action                );
                        // Any non-empty value counts, and the scan stops at the first group that
                        // has one.
                        if (!String.IsNullOrEmpty(cdNaturRupCtr))
                        {
                            rubriqueTrouvee = true;
                            break;
                        }
                    }

                    // Both directions are checked. With a match found, "10" fails and "20" passes;
                    // with none found, "20" fails and "10" passes. A null value differs from "20",
                    // so it fails whenever a match exists.
                    if ((rubriqueTrouvee && valeur != "20")
                        || (!rubriqueTrouvee && valeur == "20"))
                    {
                        // The error object is built before returning false so the caller receives
                        // it through the ref parameter.
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                // Reached when there is no ancestor or when the value and the S40 data agree.
                return true;
            }
        }
        #endregion CCH11

        #region CCH12
        /// <summary>
        /// Ties the value "60" to an S40.G28.20.001 equal to "311" in at least one selected S40
        /// group.
        /// </summary>
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }

            protected override bool Validation(
                String                valeur,
                ref RubriqueErreur    rubriqueErreur,
                RubriqueBase          rubrique,
                MessageDADSU_Cahier   message,
                SxxBase.Action        action,
                Boolean pourEclatement)
            {
                RubriqueGroupe rubriqueDsnP20 = rubrique.FindAncetre("S30.G01.00");
                if (rubriqueDsnP20 != null)
                {
                    List<RubriqueGroupe> rubriquesS40 
                        = rubriqueDsnP20.FindGroupesDescendantsContenantValeur(
                        "S40.G01.00" ,
                        "S43.G05.05.001.001" ,
                        "01" ,
                        message ,
                        null ,
                        action
                        );

                    bool rubriqueTrouvee = false;
                    foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                    {
                        String cdMtvRecl =
                            rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G28.20.001" ,
                                message               ,
                                rubrique              ,
                                action                );
                        // The comparison is an exact string match, so only "311" sets the flag;
                        // null, an empty value or "310" do not.
                        if (cdMtvRecl == "311")
                        {
                            rubriqueTrouvee = true;
                            break;
                        }
                    }

                    // With "311" found the value must be "60". Without it, "60" is refused and any
                    // other value passes, null included.
                    if ((rubriqueTrouvee && valeur != "60")
                        || (!rubriqueTrouvee && valeur == "60"))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion CCH12

        #region CCH13
        /// <summary>
        /// Ties either "30" or "40" to an S40.G28.20.001 equal to "310" in at least one selected
        /// S40 group.
        /// </summary>
        [Serializable]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }

            protected override bool Validation(
                String                valeur,
                ref RubriqueErreur    rubriqueErreur,
                RubriqueBase          rubrique,
                MessageDADSU_Cahier   message,
                SxxBase.Action        action,
                Boolean pourEclatement)
            {
                RubriqueGroupe rubriqueDsnP20 = rubrique.FindAncetre("S30.G01.00");
                if (rubriqueDsnP20 != null)
                {
                    List<RubriqueGroupe> rubriquesS40 
                        = rubriqueDsnP20.FindGroupesDescendantsContenantValeur(
                        "S40.G01.00"        ,
                        "S43.G05.05.001.001" ,
                        "01" ,
                        message ,
                        null            ,
                        action
                        );

                    bool rubriqueTrouvee = false;
                    foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                    {
                        String cdMtvRecl =
                            rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G28.20.001" ,
                                message               ,
                                rubrique              ,
                                action                );
                        // Only "310" counts here, so a group carrying "311" leaves the flag false.
                        if (cdMtvRecl == "310")
                        {
                            rubriqueTrouvee = true;
                            break;
                        }
                    }

                    // With "310" found, both "30" and "40" pass while "50" fails. Without it,
                    // either "30" or "40" fails and "50" passes.
                    if ((rubriqueTrouvee && valeur != "30" && valeur != "40")
                        || (!rubriqueTrouvee && (valeur == "30" || valeur == "40")))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion CCH13

        #region CCH14
        [Serializable]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 4; } }

            protected override bool Validation(
                String                valeur,
                ref RubriqueErreur    rubriqueErreur,
                RubriqueBase          rubrique,
                MessageDADSU_Cahier   message,
                SxxBase.Action        action,
                Boolean pourEclatement)
            {
                // As in the other controls, a missing ancestor skips the check and the value is
                // accepted.
                RubriqueGroupe rubriqueDsnP20 = rubrique.FindAncetre("S30.G01.00");
                if (rubriqueDsnP20 != null)
                {
                    List<RubriqueGroupe> rubriquesS40
                        = rubriqueDsnP20.FindGroupesDescendantsContenantValeur(
                        "S40.G01.00" ,
                        "S43.G05.05.001.001" ,
                        "01" ,
                        message ,
                        null ,
                        action
                        );

                    bool rubriqueTrouvee = false;
                    foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                    {
                        String cdMtvRuptureConv =
                            rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002" ,
                                message               ,
                                rubrique              ,
                                action                );
                        // Either code sets the flag; "01" or an empty value does not.
                        if (cdMtvRuptureConv == "02" || cdMtvRuptureConv == "03")
                        {
                            rubriqueTrouvee = true;
                            break;
                        }
                    }

                    // For example, one group with "03" and the value "70" passes, while the same
                    // group with the value "20" fails. With no "02" or "03" anywhere, "70" fails.
                    if ((rubriqueTrouvee && valeur != "70")
                        || (!rubriqueTrouvee && valeur == "70"))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion CCH14
        #endregion CCH
        #endregion Controles
    }
}
