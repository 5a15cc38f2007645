/*
 * Decides whether an S46.G01.02 occurrence is written out. For a TDS message, it is kept only when
 * the period chosen by S46_G01_00.GetPeriodeActiviteSuivante has an S41.G01.01 change whose code
 * is CNBF. For any other message it is always kept.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    using Donnees;
    using Main;
    using System;
    using System.Xml;
    using System.Collections.Generic;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S46_G01_02 : SxxGroupe
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S46_G01_02(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        private bool _estDansMessageTDS(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            // GetPeriodeActiviteSuivante expects the S46.G01.00 group as its starting point, since
            // it reads that group's .003 value and climbs from it to S30.G01.00.
            RubriqueGroupe rubriqueAncetre = rubrique.FindAncetre("S46.G01.00");
            
            RubriqueGroupe periodeActivitePourDate = S46_G01_00.GetPeriodeActiviteSuivante(rubriqueAncetre, message, rubriquesFiltrees, action);

            // With no S41.G01.00 period found, the method falls through to false, and the
            // occurrence is left out of TDS.
            if (periodeActivitePourDate != null)
            {
                foreach (RubriqueGroupe changement in periodeActivitePourDate.FindGroupesDescendants("S41.G01.01", message, rubriquesFiltrees, action))
                {
                    String code = changement.FindValeurDonneeDescendant_AsString("S41.G01.01.001", message, rubriquesFiltrees, action);
                    // Only CNBF is accepted here, which is fewer codes than the S46.G01.00 group
                    // accepts for the same test.
                    if (code == "CNBF")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region SxxGroupe Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="rubrique"></param>
        /// <param name="message"></param>
        /// <param name="rubriquesFiltrees"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        protected override Boolean EstDansMessageConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            // DSN on ne sort pas cette occurence (elle sera dans le journal de fin)
            if (message == MessageDADSU_Cahier.TDS && !this._estDansMessageTDS(rubrique, message, rubriquesFiltrees, action))
                return false;

            // Non-TDS messages skip the period lookup entirely.
            return true;
        }
        #endregion
    }
}
