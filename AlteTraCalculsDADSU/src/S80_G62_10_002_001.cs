/*
 * Declares a data item that belongs in the message unless its sister S80.G62.10.001 holds "02";
 * obligation is left to the base class.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G62_10_002_001 : SxxDonnee
    {
        public S80_G62_10_002_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // A missing or empty sister value is not "02", so the item stays in the message.
            string refExclusion = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.10.001", message, rubriquesFiltrees, action);
            //Si l'agent possède un compte bancaire
            return (refExclusion != "02");
        }
    }
}
