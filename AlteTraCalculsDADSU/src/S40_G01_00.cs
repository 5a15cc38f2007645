/*
 * Describes the S40.G01.00 group. Each occurrence creates an activity-period record on the
 * salaried person through the DADSU object. The group also decides whether it belongs in a given
 * message: outside splitting, every message keeps it. When splitting, IRC keeps it only if it has
 * a descendant S44.G03.00, and IP only if it has a descendant S45.G01.00.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G01_00 : SxxGroupe
    {
        public S40_G01_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Called with the group occurrence being built; the record is added on the DADSU object,
        /// not on this class.
        /// </summary>
        internal override void CreationFiche(DADSUBase dadsu, RubriqueGroupe groupe)
        {
            dadsu.AddSalariePeriodeActivite(groupe);
        }

        private bool _estDansMessageIRC(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            return rubrique.ExistsGroupeDescendant("S44.G03.00", message, rubriquesFiltrees, action);
        }

        private bool _estDansMessageIP(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            return rubrique.ExistsGroupeDescendant("S45.G01.00", message, rubriquesFiltrees, action);
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            //Attention pour l'instant seuls PER, IRC, et IP sont concernés
            if (pourEclatement)
            {
                // AttestationEmployeur and every unlisted message also return true, so only IRC
                // and IP can exclude the group.
                switch (message)
                {
                    case MessageDADSU_Cahier.AttestationEmployeur: return true;
                    case MessageDADSU_Cahier.IRC: return _estDansMessageIRC(rubrique, message, rubriquesFiltrees, action);
                    case MessageDADSU_Cahier.IP: return _estDansMessageIP(rubrique, message, rubriquesFiltrees, action);
                    default:
                        return true;
                }
            }
            
            return true;
        }
    }
}
