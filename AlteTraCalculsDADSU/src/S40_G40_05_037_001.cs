using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Périodes d'emploi et rémunérations soumises
    ///
    /// Référence : ZONE_REM_R07
    /// Réf. : paragraphe 3.9.8.2 de la norme DADS-U V01R05.
    ///
    /// Périodes d'emploi et rémunérations soumises à cotisations.
    /// Longue <= 537, 5 périodes d'emploi.
    ///
    /// Ce bloc permet d'identifier chaque période d'emploi dans l'établissement calculant le bulletin de
    /// paie et la décomposition de la rémunération par ramettement statutaire ou non.
    /// Il est répété trois fois au maximum pour une période d'emploi, s'agissant de trois types de rémunération (régularisation sur périodes antérieures, rémunération variable, rémunération accessoire).
    /// Un bloc R40 supplémentaire peut être créé pour prendre en compte le plafonnement des droits.
    /// Le remettement statutaire est un remettement d'ordre législatif (à la différence des mutuelles).
    /// </summary>
    [Serializable]
    public class S40_G40_05_037_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The description repeats the one for S40.G40.05.036 and names
        /// the three remuneration types: prior-period adjustment, variable and ancillary.
        /// </summary>
        public S40_G40_05_037_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
