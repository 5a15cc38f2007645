namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    #region Groupes
    /// <summary>
    /// Rubrique TSxx=Groupe
    /// </summary>
    [Serializable]
    public class S40_G25_00 : SxxGroupe
    {
        #region Liste des contrôles

        /// <summary>
        /// Group-level check: an error is raised when this group is present in the message although
        /// its conditional requirement does not hold, so the group may only appear when it is
        /// required.
        /// </summary>
        [Serializable]
        class CCH10 : SxxControleGroupe
        {
            internal CCH10(SxxGroupe rubrique) : base(rubrique) { }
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
                get { return 0; }
            }
            /// <summary>
            /// Uses the public EstDansMessage/EstObligatoire entry points with a null filter list,
            /// so the presence test and the requirement test are evaluated over the whole message,
            /// not over a split subset.
            /// </summary>
            protected override bool Validation(ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-10 : Si et seulement si {S40.G01.00 a une rubrique S40.G20.00.018.003 =147 (Changement d’employeur) ou 200 (Rupture du contrat de travail avec conservation des droits)} et {S40.G01.00 n'a pas TDS S40.G10.05.011.002 = 07 (Stage non conventionné) ou 37 n'y a pas TDS S40.G10.05.012.001 = 30 (Convention publique), 31 (Statut public), 32 (Rupture conventionnelle), 88 (Indemnité non imposable) ou 89 (Indemnité imposable)} alors obligatoire
                if (rubrique.RubriqueCahierTechnique.EstDansMessage(rubrique, message, null, action)
                    && !rubrique.RubriqueCahierTechnique.EstObligatoire(rubrique, message, null, action))
                {
                    // The error code is passed explicitly because this control sits on the group,
                    // while the reported rule belongs to data item 025.
                    rubriqueErreur = this.CreateRubriqueErreur(rubrique, "S40.G25.00.025.CCH-10");
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        /// <summary>
        /// Registering the control here is what makes it run; a control class not added to
        /// Controles is never evaluated.
        /// </summary>
        public S40_G25_00(SxxGroupe parent, XmlElement element)
            : base(parent, element) 
        {
            Controles.Add(new CCH10(this));
        }

        /// <summary>
        /// Required only for the Complete and TDS messages; any other message returns false, as
        /// does a missing S40.G01.00 ancestor.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
            {
                // Sxx-CCH-10 : Si et seulement si {S40.G01.00 a une rubrique S40.G20.00.018.003 =147 (Changement d’employeur) ou 200 (Rupture du contrat de travail avec conservation des droits)} et {S40.G01.00 n'a pas TDS S40.G10.05.011.002 = 07 (Stage non conventionné) ou 37 n'y a pas TDS S40.G10.05.012.001 = 30 (Convention publique), 31 (Statut public), 32 (Rupture conventionnelle), 88 (Indemnité non imposable) ou 89 (Indemnité imposable)} alors obligatoire 
                const string RUBRIQUE_S40_G01_00 = "S40.G01.00";
                RubriqueGroupe s40_g01_00 = rubrique.FindAncetre(RUBRIQUE_S40_G01_00);
                if (s40_g01_00 != null)
                {
                    const string RUBRIQUE_Motif = "S40.G20.00";
                    const string RUBRIQUE_Motif_Code = "S40.G20.00.018.003";
                    // First condition: some S40.G20.00 group under the employee carries code 147
                    // or 200; without it the group is never required.
                    if (s40_g01_00.ExistsGroupeDescendantContenantValeurs(RUBRIQUE_Motif, RUBRIQUE_Motif_Code, new string[] { "147", "200" }, message, rubriquesFiltrees, action))
                    {
                        const string RUBRIQUE_TDS = "S40.G10.05";
                        const string RUBRIQUE_TDS_Code = "S40.G10.05.011.002";
                        // Any exclusion found returns false at once, so the order of the two
                        // exclusion tests does not change the result.
                        if (s40_g01_00.ExistsGroupeDescendantContenantValeurs(RUBRIQUE_TDS, RUBRIQUE_TDS_Code, new string[] { "07", "37" }, message, rubriquesFiltrees, action))
                        {
                            return false;
                        }
                        const string RUBRIQUE_TDS_Code2 = "S40.G10.05.012.001";
                        if (s40_g01_00.ExistsGroupeDescendantContenantValeurs(RUBRIQUE_TDS, RUBRIQUE_TDS_Code2, new string[] { "30", "31", "32", "88", "89" }, message, rubriquesFiltrees, action))
                        {
                            return false;
                        }
                        // Reached only when a 147/200 code exists and neither exclusion list
                        // matched.
                        return true;
                    }
                }

            }
            return false;
        }

        #endregion Méthodes d'instance

    }
    #endregion
}
