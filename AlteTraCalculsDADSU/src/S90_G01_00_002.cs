/*
 * Declares a data item whose file value is computed, not entered: the number of S20.G01.00 groups
 * counted for the send action.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S90_G01_00_002 : SxxDonnee
    {
        public S90_G01_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        protected override string ValeurPourFichierSpecifique(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message)
        {
            // The incoming valeur is ignored; the count of S20.G01.00 groups for Action.Envoi is
            // converted to a string.
            return Convert.ToString(rubrique.Dadsu.NbGroupes(rubrique, "S20.G01.00", message, Action.Envoi)); 
        }

        public override string ValeurPourMessage(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message, bool pourEclatement)
        {
            return "A évaluer ...";
        }
    }
}
