/*
 * Declares a data item that is mandatory only when its sibling S48.G55.00.001 holds "26"; its
 * presence rule stays with SxxDonnee.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_00_013 : SxxDonnee
    {
        public S48_G55_00_013(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// An absent sibling or any code other than exactly "26" leaves the item optional.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            string typeConge = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.001", message, null, action);
            return typeConge == "26";
        }
    }
}
