/*
 * Specialises SxxDonneeAdresse without adding any behaviour; the constructor only passes the
 * parent group and XML element to the base.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class SxxDonneeAdresseNomPays : SxxDonneeAdresse
    {
        public SxxDonneeAdresseNomPays(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}
