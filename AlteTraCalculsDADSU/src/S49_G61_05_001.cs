/*
 * Defines the record classes for one group of the specification, each built from its XML element
 * and its parent group. Only S49_G61_05_001 registers a control. Its nested CCH11 check runs for
 * Complete and TDS messages and rejects the record when its parent group has content but is not
 * marked mandatory. The other three classes take their behaviour from SxxDonnee unchanged.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S49_G61_05_001 : SxxDonnee
    {
        public S49_G61_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Each instance gets its own CCH11, bound to this record through the constructor
            // argument.
            Controles.Add(new CCH11(this));
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }

            /// <summary>
            /// The pourEclatement flag plays no part in this check.
            /// </summary>
            protected override bool Validation(string valeur,
                ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                // Any other message kind passes without being checked.
                if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                {
                    // r stays null only when the value is empty, and then takes the result of the
                    // parent's emptiness check.
                    Nullable<bool> r = null;

                    if (!string.IsNullOrEmpty(valeur))
                        r = false;

                    if (r == null)
                        r = rubrique.Parent.RubriqueCahierTechnique.EstVide(
                            rubrique.Parent, message, null, action);

                    // An error is raised when the parent group is not empty, either because this
                    // value is filled or because the group has content, and the parent group is
                    // not mandatory.
                    if (! r.GetValueOrDefault() 
                        && r != null
                        && ! rubrique.Parent.RubriqueCahierTechnique.EstObligatoire(
                            rubrique.Parent, message, null, action))
                    {
                        // The base helper builds the error from this record, and it reaches the
                        // caller through the ref parameter, while the false result marks the
                        // record as failing.
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                // Reached for other message kinds, and whenever the parent group is empty or
                // mandatory.
                return true;
            }
        }
    }

    /// <summary>
    /// These three records add no control in their constructors.
    /// </summary>
    [Serializable]
    public class S49_G61_05_002 : SxxDonnee
    {
        public S49_G61_05_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S49_G61_05_003 : SxxDonnee
    {
        public S49_G61_05_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S49_G61_05_010 : SxxDonnee
    {
        public S49_G61_05_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }
}
