/*
 * Declares a data item that is present and mandatory only when its sibling S48.G55.10.002 reads as
 * a date. Its one control keeps its own date from coming before that sibling's date.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_10_003 : SxxDonnee
    {
        public S48_G55_10_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
        }

        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            // This presence test passes the caller's filter list to the sibling lookup, while the
            // control below passes none. A sibling that yields no date makes the item neither
            // expected nor required.
            return rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G55.10.002", message, rubriquesFiltrees, action) != null;
        }

        /// <summary>
        /// Both overrides share the helper, so presence and mandatory status never differ.
        /// </summary>
        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            { }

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
                get { return 2; }
            }

            /// <summary>
            /// Returns true when this item's value or the sibling date yields null, so this control
            /// never reports an empty value.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateFin != null)
                {
                    DateTime? dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G55.10.002", message, null, action);
                    if (dateDebut != null)
                    {
                        // Equal dates pass. Example: with the sibling on the 5th, a value of the
                        // 4th fails and the 6th passes. Together with the sibling's own check
                        // against the leave start, this keeps the three dates in order.
                        if (dateFin < dateDebut)
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
