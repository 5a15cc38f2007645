/*
 * Declares a data item whose presence in the message and mandatory status both depend on one
 * condition: the enclosing S40.G01.00 group must contain an S40.G28.15 group whose S40.G28.15.001
 * value is "215". Both conditional overrides share one helper for that test. The CCH11 control
 * registered in the constructor repeats the test at validation time, so an item that is required
 * but empty, or filled while not allowed, is reported.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_00_007 : SxxDonnee
    {
        public S48_G55_00_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Registers the single check that runs on this item's value.
            this.Controles.Add(new CCH11(this));
        }

        /// <summary>
        /// Without an S40.G01.00 ancestor the condition is false, so the item is then neither
        /// expected nor required.
        /// </summary>
        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            RubriqueGroupe S40G01 = rubrique.FindAncetre("S40.G01.00");
            if (S40G01 != null)
            {
                if (S40G01.ExistsGroupeDescendantContenantValeur("S40.G28.15", "S40.G28.15.001", "215", message, rubriquesFiltrees, action))
                {
                    return true;
                }
            }
            return false;
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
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
                get { return 1; }
            }

            /// <summary>
            /// Rejects when the requirement and the emptiness agree: required and empty gives the
            /// mandatory-value error, and not required but filled gives the not-allowed error; the
            /// other two combinations pass.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                RubriqueGroupe S40G01 = rubrique.FindAncetre("S40.G01.00");
                if (S40G01 != null)
                {
                    bool valeurManquante = string.IsNullOrEmpty(valeur);
                    // Unlike the helper, this search passes no filter list.
                    bool existeObligatoire = S40G01.ExistsGroupeDescendantContenantValeur("S40.G28.15", "S40.G28.15.001", "215", message, null, action);
                    if (existeObligatoire == valeurManquante)
                    {
                        if (valeurManquante)
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        else
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                        return false;
                    }
                }
                // With no S40.G01.00 ancestor, the value passes whatever it holds.
                return true;
            }
        }
    }
}
