using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Group S44.G03.00; its presence and obligation both hinge on a descendant S44.G03.05 carrying
    /// S44.G03.05.001.
    /// </summary>
    [Serializable()]
    public class S44_G03_00 : SxxGroupe
    {
        #region Constructeurs

        public S44_G03_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion

        #region Surcharges de SxxBase

        #region Est dans le message / obligatoire conditionnel

        // Est obligatoire
        private Boolean _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, Boolean pourEclatement)
        {
            // 2) S.3044 Dans le cas d'un ES-IC associatif seul le toplet 300 est rempli : 290+300
            // Régle : S44.G03.TOP300 suppose S44.G03.00.001
            // G.03 obligatoire si un des descendant S44.G03.05 de l'ascendant S40.G10 contient S44.G03.05.001
            Boolean estObligatoire = rubrique.ExistsGroupeDescendantContenantValeurPresente("S44.G03.05", "S44.G03.05.001", message, rubriquesFiltrees, action);

            // The same test drives both presence in the message and obligation, so the two can
            // never disagree.
            return estObligatoire;
        }

        // Est dans le message conditionnel bis
        protected override Boolean EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, Boolean pourEclatement)
        {
            // 2) S.3044 Dans le cas d'un ES-IC associatif seul le toplet 300 est rempli : 290+300
            // Régle : S44.G03.TOP300 suppose S44.G03.00.001
            // G.03 obligatoire si un des descendants S44.G03.05 de l'ascendant S40.G10 contient S44.G03.05.001
            if (    (action == Action.Controle || action == Action.Envoi)
                &&  !_estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement)
            )
                return false;
            // Outside control and sending the group is always kept, so building or editing a
            // message never drops it on this rule.
            return true;
        }

        // Obligatoire conditionnel bis
        protected override Boolean EstObligatoireConditionnelBis(
            RubriqueBase rubrique,
            MessageDADSU_Cahier message,
            List<RubriqueBase> rubriquesFiltrees,
            Action action,
            Boolean pourEclatement
        )
        {
            // 2) S.3044 Dans le cas d'un ES-IC associatif seul le toplet 300 est rempli : 290+300
            // Régle : S44.G03.TOP300 suppose S44.G03.00.001
            // G.03 obligatoire si un des descendants S44.G03.05 de l'ascendant S40.G10 contient S44.G03.05.001
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        #endregion

        #endregion
    }
}
