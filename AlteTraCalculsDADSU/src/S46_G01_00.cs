namespace AlteTra.CalculsDADSU.Cahier
{
    using Donnees;
    using Main;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S46_G01_00 : SxxGroupe
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S46_G01_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="rubrique"></param>
        /// <param name="message"></param>
        /// <param name="rubriquesFiltrees"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static RubriqueGroupe GetPeriodeActiviteSuivante(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            rubrique.FindValeurDonneeDescendant_AsString("S46.G01.00.003", message, rubriquesFiltrees, action);

            RubriqueGroupe rubriqueUtilisationSalarie = rubrique.FindAncetre("S30.G01.00");

            RubriqueGroupe periodeActivitePourDate = null;

            String dateDebutSave = null;
            // Goes through every activity period under the employee's S30.G01.00 ancestor, which
            // must exist or this call throws.
            foreach (RubriqueGroupe periodeActivite in rubriqueUtilisationSalarie.FindGroupesDescendants("S41.G01.00", message, rubriquesFiltrees, action))
            {
                // Date début S41.G01.00.003
                String dateDebutPeriodeActivite = periodeActivite.FindValeurDonneeDescendant_AsString("S41.G01.00.003", message, rubriquesFiltrees, action);

                // Dates are compared as dates; the period with the earliest start date is kept,
                // and a later one with a null date does not replace it.
                if (dateDebutSave == null || (dateDebutPeriodeActivite != null && DADSUDateHelper.DateX_GreaterThan_DateY(dateDebutSave, dateDebutPeriodeActivite)))
                {
                    dateDebutSave = dateDebutPeriodeActivite;

                    periodeActivitePourDate = periodeActivite;
                }
            }

            // Null when the employee has no activity period.
            return periodeActivitePourDate;
        }

        private bool _estDansMessageTDS(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            RubriqueGroupe periodeActivitePourDate = GetPeriodeActiviteSuivante(rubrique, message, rubriquesFiltrees, action);

            if (periodeActivitePourDate != null)
            {
                foreach (RubriqueGroupe changement in periodeActivitePourDate.FindGroupesDescendants("S41.G01.01", message, rubriquesFiltrees, action))
                {
                    String code = changement.FindValeurDonneeDescendant_AsString("S41.G01.01.001", message, rubriquesFiltrees, action);
                    // For the TDS message the group is kept only when a change code on that period
                    // is CNBF, I0001, I0002 or CL001; codes are matched exactly.
                    if (code == "CNBF" || code == "I0001" || code == "I0002" || code == "CL001")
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
            {
                // For any other message the group is always kept; only TDS applies the change-code
                // test.
                return false;
            }

            return true;
        }
        #endregion
    }
}
