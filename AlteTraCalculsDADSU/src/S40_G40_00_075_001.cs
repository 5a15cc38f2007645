using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Spectacle occasionel
    ///
    /// Mention permettant, en cas de présence au titre du bulletin de paie concerné d'entrées dans le
    /// cachier de spectacle occasionel, d'indiquer si la rwmunération portée concerne un spectacle
    /// - Valeur 0 - Pas de mention,
    /// - Valeur 1 - Spectacle occasionel,
    /// - Valeur 2 - Ensemble des spectacles de l'établissement employeur concernant uniquement des
    /// salariés couves par le doit du spectacle.
    ///
    /// Réf. : paragraphe 3.9.8.1.6 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 1
    /// Type de contrôle : Numérique, justifié à droite.
    /// </summary>
    [Serializable]
    public class S40_G40_00_075_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The comment lists the allowed values as 0, 1 or 2 in a single
        /// numeric position, but this class does not enforce them.
        /// </summary>
        public S40_G40_00_075_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
