using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Montant de l'assiette Insee
    ///
    /// Montant de l'assiette INSEE pour l'établissement / le salarié.
    ///
    /// Réf. : paragraphe 3.9.8.1.4 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 8 (dont 1 espace, 6 chiffres entiers et un espace supplémentaire).
    /// Type de contrôle : Monétaire, justifié à droite.
    /// </summary>
    [Serializable]
    public class S40_G40_00_070_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The amount is handled as a monetary value, right-justified,
        /// within the 8-position length given above.
        /// </summary>
        public S40_G40_00_070_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
