using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Référence du bulletin de paie
    ///
    /// Référence du bulletin de paie correspondant à cette rémunération. Elle est constituée de la date
    /// de fin de période rémunérée, puis d'un numéro obligatoirement compris entre un et neuf
    /// (correspondant à l'ordre de calcul des bulletins).
    ///
    /// Réf. : paragraphe 3.9.8.1.3 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 9
    /// Type de controle : Numérique, justifié à droite.
    /// </summary>
    [Serializable]
    public class S40_G40_00_069_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The comment describes a period end date followed by a sequence
        /// number from 1 to 9, nine characters in all.
        /// </summary>
        public S40_G40_00_069_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
