/*
 * Defines data item S40.G25.00.027 with one control, CCH11. It rejects a non-empty value whenever
 * sibling S40.G25.00.026 holds one of the codes in a fixed list. An empty value passes, as does an
 * empty or unlisted sibling code.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;
    using AlteTra.CalculsDADSU.Tools;
    
    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G25_00_027 : SxxDonnee
    {
        #region Liste des contrôles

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
            /// An empty value passes. A non-empty one is checked against the sibling code.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si TDS S40.G25.00.026.001 non nul alors TDS S40.G25.00.027.001 = assiette son assujettissement (au regard du Régime général, que celle-ci relève réglementairement ou non du rég. gen.), BASES AC HT TYPE BASE (T05A) ≠ 0 ou rien (rupture en cas de constatation d’erreur bloquante - Une mesure corrective et transitoire a été demandée à l’OCIRP).
                if (!string.IsNullOrEmpty(valeur))
                {
                    // Reads sibling S40.G25.00.026 as a string. When it is empty or missing, the
                    // control passes.
                    string codeS40_G25_00_026_001 = rubrique.FindValeurDonneeSoeur_AsString("S40.G25.00.026", message, null, action);
                    if (!string.IsNullOrEmpty(codeS40_G25_00_026_001))
                    {
                        // Codes under which this item must stay empty. Adding or removing one
                        // changes which sibling codes forbid a value here.
                        string[] cotisations = new string[] { "401ZA", "401ZB", "511TG", "511TH", "524RB", "526GA", "853HA", "853HB",
                                                              "631AB", "631AZ", "741GC", "745AB", "745BA", "745BB", "745BD", "751CA",
                                                              "752EA", "752EC", "752EB", "752ED", "753CA", "753CB", "753CC", "801ZA",
                                                              "802AA", "802CA", "804CA", "853CA", "853KA", "853KB", "853KC", "853KD",
                                                              "853KE", "853KF", "853KG", "853KH", "853KI", "911AA", "911AE", "913EC",
                                                              "913ED", "913EE", "913EF", "913EG", "923AC", "923FC", "926CC", "926CH",
                                                              "926CI", "950ZA", "950ZB", "950ZC", "950ZD", "99999" };
                        // The first exact, case-sensitive match fails the control. For example,
                        // sibling "99999" rejects any non-empty value, while "123AB", which is not
                        // in the list, passes.
                        foreach (string cotisation in cotisations)
                        {
                            if (codeS40_G25_00_026_001 == cotisation)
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
        #endregion

        #region Méthodes d'instance

        /// <summary>
        /// Registers CCH11. Without it, the list above is never consulted.
        /// </summary>
        public S40_G25_00_027(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
