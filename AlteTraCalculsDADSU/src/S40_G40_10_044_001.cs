using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Dates... Reprise des droits ou renonciation à la mensualisation
    ///
    /// Date de prise d'effet de la reprise des droits, ouvrant droit au régime d'intdemnisation des arrêts
    /// de travail par l'employeur, ou date de renonciation à la mensualisation.
    ///
    /// Réf. : paragraphe 3.9.8.2.2 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 8 (4 positions AAAA / 2 positions MM / 2 positions JJ).
    /// Type de contrôle : Date.
    /// </summary>
    [Serializable]
    public class S40_G40_10_044_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The date uses the eight-position year, month, day layout
        /// described above.
        /// </summary>
        public S40_G40_10_044_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }

    }

}
