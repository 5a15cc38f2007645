using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Périodes d'emploi et rémunérations soumises
    ///
    /// Référence : ZONE_REM_R07
    /// Réf. : paragraphe 3.9.8.2 de la norme DADS-U V01R06.
    ///
    /// Périodes d'emploi et rémunérations soumises à cotisations.
    /// Longue <= 537, 5 périodes d'emploi.
    ///
    /// Ce bloc permet d'identifier chaque période d'emploi dans l'établissement calculant le bulletin de
    /// paie et la décomposition de la rémunération par ramettement statutaire ou non.
    /// Il est répété trois fois au maximum pour une période d'emploi, s'agissant de trois types de
    /// rémunération (régularisation sur périodes antérieures, rémunération accessoire à transmettre dans ce fichier).
    /// Un bloc R40 supplémentaire peut être créé pour prendre en compte le plafonnement des droits.
    /// Le remettement statutaire est un remettement d'ordre législatif (à la différence des mutuelles).
    /// </summary>
    [Serializable]
    public class S40_G40_05_036 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The comment cites standard V01R06, while the neighbouring
        /// fields cite V01R05, and allows at most three repetitions per employment period.
        /// </summary>
        public S40_G40_05_036(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
