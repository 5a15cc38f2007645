using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region Groupes
    /// <summary>
    /// Rubrique TSxx=Groupe
    /// </summary>
    [Serializable]
    public class S40_G28_15 : SxxGroupe 
    {
        /// <summary>
        /// Group presence depends on the employee's nature code rather than on value controls.
        /// </summary>
        public S40_G28_15(SxxGroupe parent, XmlElement element) : base(parent, element) { }

        /// <summary>
        /// Est dans le message génériquement et conditionnellement aux autres rubriques.
        /// </summary>
        /// <param name="rubrique">la rubrique en cours.</param>
        /// <param name="message">le message à prendre en compte.</param>
        /// <param name="rubriquesFiltrees">la rubrique à filtrer (pour éclatement).</param>
        /// <param name="action">l'action en cours.</param>
        /// <param name="pourEclatement">doit-on tenir compte de l'éclatement.</param>
        /// <returns></returns>
        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, System.Collections.Generic.List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // Sxx-CCH-15 : TDS S40.G01.00.004.001=098 ou 902 alors S40.G28.15.001.001 est non valorisé et 
            // S40.G28.15.002.001 est non valorisé.

            RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
            if (s40_g01_00 != null)
            {
                string nature = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubriquesFiltrees, action);
                if (nature == "098" || nature == "902")
                {
                    // Returning false removes the whole group, so neither 001 nor 002 can be
                    // filled for those natures.
                    return false;
                }
            }
            return true;
        }
    }
    #endregion
}
