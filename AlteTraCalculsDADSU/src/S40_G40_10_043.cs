using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Arrêt de travail - Dates - rupture définitive du contrat de travail
    ///
    /// Mention rétablissant ou non le mécanisme de mensualisation au titre de ce contrat de travail.
    ///
    /// - Valeur de A : Rupture du contrat, ne fait pas obstacle à la mensualisation, l'employeur indemnise
    /// l'intégralité de la journée
    /// - Valeur de B : Rupture du contrat, ne fait pas obstacle à la mensualisation, mais la durée de l'employeur
    /// est limitée aux 3 premiers jours.
    /// - Valeur de C : Rupture du contrat, fait obstacle à la mensualisation, un rétablissemnt éventuel doit être
    /// identifié à travers la rubrique S40.G40.10.043.
    /// - Valeur de D : Le droit à mensualisation est conservé par l'rupture du contrat, l'employeur indemnise
    /// l'intégralité de la journée
    ///
    /// Réf. : paragraphe 3.9.8.2.1 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 1
    /// Type de contrôle  : Caractère. Valeur comprise entre A et D.
    /// </summary>
    [Serializable]
    public class S40_G40_10_043 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The comment restricts the value to one character from A to D,
        /// but nothing here checks that range.
        /// </summary>
        public S40_G40_10_043(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
