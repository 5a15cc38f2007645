/*
 * Three coherence checks tie this code to the birth date in the sibling field S30.G01.00.009. The
 * constructor registers them. Each check reads that date as a DateTime only when the code is one
 * of the values it handles, and returns true for every other value, including null or empty. A
 * failing check sets rubriqueErreur through CreateRubriqueErreur and returns false. The three
 * checks share the CCH type and severity 1 and differ only in their Indice, 1 to 3, and in the
 * code and year bound they apply.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.SerializableAttribute()]
    public class S30_G01_00_011 : SxxDonnee
    {
        #region Constructeur

        public S30_G01_00_011(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            // All three checks are added without any ordering dependency between them. Each one
            // reads the sibling date on its own and keeps no state.
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
        }

        #endregion

        #region Classe interne : Contrôle de coherence (CCH11)

        [System.SerializableAttribute()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 1; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                // Codes "2A" and "2B" require a readable birth date in 1976 or later. A missing or
                // unreadable date is an error.
                if (valeur == "2A" || valeur == "2B")
                {
                    // A null date counts as a failure here. By contrast, the checks on
                    // S30.G01.00.009 itself pass when its year cannot be read, so a date that
                    // fails to convert is reported by this field rather than by that one.
                    DateTime? dtNaissance = rubrique.FindValeurDonneeSoeur_AsDateTime("S30.G01.00.009", message, null, action);
                    // Le salarié doit être né à partir de 1976.
                    if (!dtNaissance.HasValue || dtNaissance.Value.Year < 1976 )
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                // Any code other than "2A" or "2B" is outside this check and passes.
                return true;
            }

        }

        #endregion

        #region Classe interne : Contrôle de coherence (CCH12)

        [System.SerializableAttribute()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 2; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                // Code "20" requires a birth date before 1976, so it partitions the years with
                // CCH11's "2A"/"2B" rule. A missing date is an error.
                if (valeur == "20")
                {
                    // As an example, a birth date in 1975 with code "20" passes, and one in 1976
                    // fails. The same 1976 date passes CCH11 with code "2A".
                    DateTime? dtNaissance = rubrique.FindValeurDonneeSoeur_AsDateTime("S30.G01.00.009", message, null, action);
                    // Le cadre de la DADSU stipule la date de naissance doit être antérieur à 1976
                    if (!dtNaissance.HasValue || dtNaissance.Value.Year >= 1976)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                // Any code other than "20" passes this check, including "2A" and "2B", which CCH11
                // handles.
                return true;
            }

        }

        #endregion

        #region Classe interne : Contrôle de coherence (CCH13)

        [System.SerializableAttribute()]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 3; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, 
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                // Code "96" requires a birth date before 1968. A missing date is an error.
                if (valeur == "96")
                {
                    // As an example, a birth year of 1967 passes and 1968 fails. The 1968 bound
                    // lies inside the pre-1976 range of CCH12 but applies only to code "96".
                    DateTime? dtNaissance = rubrique.FindValeurDonneeSoeur_AsDateTime("S30.G01.00.009", message, null, action);
                    // Le cadre de la DADSU stipule la date de naissance doit être antérieur à 1968
                    if (!dtNaissance.HasValue || dtNaissance.Value.Year >= 1968)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                // Any code other than "96" passes this check.
                return true;
            }

        }
        #endregion
    }
}
