using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Référence du contrat de travail / Matricule du salarié
    ///
    /// Référence du contrat de travail dans le dossier de l'établissement calculant le bulletin de paie,
    /// ou à défaut référence du dossier salarie, concernant la rémunération portée dans ce bloc.
    ///
    /// Réf. : paragraphe 3.9.8.1.2 de la norme DADS-U V01R05.
    ///
    /// Longueur maximale : 11
    /// Type de controle  : Alphanumérique trié, justifié à gauche.
    /// </summary>
    [Serializable]
    public class S40_G40_00_067_001 : SxxDonnee
    {
        /// <summary>
        /// Adds no check of its own. The value is kept as built by the base class from the XML
        /// element, up to 11 characters.
        /// </summary>
        public S40_G40_00_067_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
        }
    }
}
