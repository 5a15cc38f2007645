/*
 * Declares a data item that is both present and mandatory only when its sibling S48.G55.00.001
 * holds the code "26"; both conditional overrides go through one helper.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_00_011 : SxxDonnee
    {
        public S48_G55_00_011(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            // The sibling is read without a filter list; an absent or empty sibling, or any code
            // other than exactly "26", gives false.
            string typeConge = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.001", message, null, action);
            return typeConge == "26";
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        /// <summary>
        /// Shares the helper with the presence override, so the item is never required where it is
        /// not expected.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }
    }
}
