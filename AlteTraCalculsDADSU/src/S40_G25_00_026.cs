namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G25_00_026 : SxxDonnee
    {
        #region Liste des contrôles

        /// <summary>
        /// Index 1. This control reacts only to the code "99999".
        /// </summary>
        [Serializable]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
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
            /// Checks from this side the same pairing that S40.G25.00.025 checks, so whichever of
            /// the two items is validated reports the mismatch.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si et seulement si TDS S40.G25.00.026.001 = 99999 (Nature non identifiée ou cotisation isolée) alors TDS S40.G25.00.025.001 = 99 (Autre versement) avec contrôle de vraisemblance supplémentaire si TDS S40.G25.00.028.001 différent de 99,99
                if (valeur == "99999")
                {
                    const string S40_G25_00_025 = "S40.G25.00.025";
                    string versement = rubrique.FindValeurDonneeSoeur_AsString(S40_G25_00_025, message, null, action);
                    // Any sibling .025 value other than "99", a missing one included, fails.
                    if (versement != "99")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }

                    const string S40_G25_00_028 = "S40.G25.00.028";
                    decimal? montant = rubrique.FindValeurDonneeSoeur_AsDecimal(S40_G25_00_028, message, null, action);
                    // Only a present amount is checked: no amount passes, 99.99 passes, and any
                    // other amount fails.
                    if (montant.HasValue)
                    {
                        if (montant != 99.99m || montant == null)
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Index 2. An empty value passes at once.
        /// </summary>
        [Serializable]
        class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)  : base(rubrique) { }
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
                get { return 2; }
            }
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-12 : Si TDS S40.G25.00.026.001 = 745BA, 745BB ou 745BD (Cotisations salariales relatives à la modulation de l'allocation familiale - taux réduit) alors et S40.G25.00.026.001 <> rien et S40.G01.00 TDS S40.G10.05.012.001= 03 (Ensemble des régimes)
                if (!string.IsNullOrEmpty(valeur))
                {
                    // Exact, case-sensitive match. Other codes, such as "745AB", pass without a
                    // lookup.
                    if (valeur == "745BA" || valeur == "745BB" || valeur == "745BD")
                    {
                        // With no S40.G01.00 ancestor, the control passes.
                        RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                        if (s40_g01_00 != null)
                        {
                            // Reads the code from anywhere below the ancestor, not only among
                            // siblings.
                            string trancheEffectif = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G10.05.012.001", message, rubrique, action);
                            if (trancheEffectif != "03")
                            {
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Index 4. Its rule applies to every code except "923AC".
        /// </summary>
        [Serializable]
        class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique) : base(rubrique) { }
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
                get { return 4; }
            }
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-14 : Si TDS S40.G25.00.026.001 différent 923AC (Axes activités LODELEC ou LOGELEC) alors SI TDS S40.G01.00 TDS S40.G10.05.011.001= 354b, 354c, 354e, 354f (Intermittent du spectacle) alors TDS S40.G25.00.026.001 interdit 
                if (valeur != "923AC")
                {
                    // Reached for any value other than "923AC", an empty one included.
                    RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                    if (s40_g01_00 != null)
                    {
                        string typeEmploi = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G10.05.011.001", message, rubrique, action);
                        // Comparison is case-sensitive, so "354B" does not match. Any of the four
                        // listed types fails the control.
                        if ((typeEmploi == "354b" ||
                            typeEmploi == "354c" ||
                            typeEmploi == "354e" ||
                            typeEmploi == "354f")
                            )
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Index 5. Its rule applies to every code except "401ZA" and "401ZB".
        /// </summary>
        [Serializable]
        class CCH15 : SxxControleDonnee
        {
            internal CCH15(SxxDonnee rubrique) : base(rubrique) { }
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
                get { return 5; }
            }
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-15 : Si TDS S40.G25.00.026.001 <> 401ZA ou 401ZB (Marins - Cotisations patronales biquotidiennes et Marins-Cotisations salariales biquotidiennes) alors SI TDS S40.G01.00{TDS = S40.G20.00.018.003 = 147 (Rupture du contrat de travail sans droits à réouverture)} alors TDS S40.G25.00.026.001 interdit 
                if (valeur != "401ZA" && valeur != "401ZB")
                {
                    // Reached for any value other than those two codes, an empty one included.
                    RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                    if (s40_g01_00 != null)
                    {
                        string motifRecours = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G20.00.018.003", message, rubrique, action);
                        if (motifRecours == "147")
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        /// <summary>
        /// Registers the four controls in index order 1, 2, 4, 5. Leaving one out here stops that
        /// rule from running.
        /// </summary>
        public S40_G25_00_026(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH14(this));
            Controles.Add(new CCH15(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
