namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G25_00_029 : SxxDonnee
    {
        #region Méthodes d'instance

        /// <summary>
        /// No value controls; only the conditional requirement below.
        /// </summary>
        public S40_G25_00_029(SxxGroupe parent, XmlElement element) : base(parent, element) { }

        /// <summary>
        /// Est obligatoire génériquement et conditionnellement aux autres rubriques.
        /// </summary>
        /// <param name="rubrique">la rubrique en cours.</param>
        /// <param name="message">le message à prendre en compte.</param>
        /// <param name="rubriquesFiltrees">la rubrique à filtrer (pour éclatement).</param>
        /// <param name="action">l'action en cours.</param>
        /// <param name="pourEclatement">doit-on tenir compte de l'éclatement.</param>
        /// <returns></returns>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // Required only under an S40.G01.00 ancestor whose first S40.G15.00.001 value is 10,
            // 12 or 21. With no ancestor, or any other value, it is not required.
            RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
            if (s40_g01_00 != null)
            {
                const string RUBRIQUE_LIEN_FIN_CONTRAT = "S40.G15.00.001";
                string lienFinContrat = s40_g01_00.FindValeurDonneeDescendant_AsString(RUBRIQUE_LIEN_FIN_CONTRAT, message, rubriquesFiltrees, action);
                return lienFinContrat == "10" || lienFinContrat == "12" || lienFinContrat == "21";
            }
            return false;
        }
        #endregion Méthodes d'instance
    }
    #endregion
}
