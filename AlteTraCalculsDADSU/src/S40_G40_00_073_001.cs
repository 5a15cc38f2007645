using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Dates contrat
    ///
    /// Uniquement en cas de changement d'établissement.
    ///
    /// Cette zone contient les dates spécifiques à l'établissement calculant les bulletins de paie pour
    /// la rémunération sur laquelle porte ce bloc. Ces dates correspondent à l'une des zones suivantes:
    ///
    ///  - Date contrat pour une entrée,
    ///  - Date paie pour un départ,
    ///  - Date premier contrat pour un changement de conditions (téléet/temps-partE).
    ///
    /// Réf. : paragraphe 3.9.8.1.5 de la norme DADS-U V01R05.
    ///
    /// Cette zone obligatoire en cas de changement d'établissement n'est pas utilisée.
    ///
    /// Longueur maximale : 8 (4 positions AAAA / 2 positions MM / 2 positions JJ).
    /// Type de contrôle : Date.
    /// </summary>
    [Serializable]
    public class S40_G40_00_073_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The comment states that this zone is not used, although it is
        /// mandatory when the establishment changes.
        /// </summary>
        public S40_G40_00_073_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
