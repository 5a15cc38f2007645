/*
 * Declares a data item holding the start date of one S48.G55.05 sub-period inside an S48.G55.00
 * leave. It is present and mandatory only when the sibling S48.G55.05.001 code is "01", "02" or
 * "03". Three controls parse the value as a date and compare it with other dates in the tree. The
 * start must not fall after the leave's end, must be exactly one day after the end of the
 * preceding sub-period, and must not come before the leave's start. A value or comparison date
 * that yields null lets each control pass.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_05_002_001 : SxxDonnee
    {
        /// <summary>
        /// The three controls are registered in this order and carry Indice 2, 3 and 4.
        /// </summary>
        public S48_G55_05_002_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
        }
        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            // Reads the sibling code without a filter list; null, empty or any other code gives
            // false, so the item is then neither expected nor required.
            string type = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.05.001", message, null, action);
            return type == "01" || type == "02" || type == "03";
        }

        /// <summary>
        /// Both overrides return the helper's result, so presence and mandatory status always
        /// match.
        /// </summary>
        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }
        // CCH_12  Cohérence : Date de début #Date de fin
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
            /// Example: if the leave ends on the 20th, a sub-period starting on the 20th passes and
            /// one starting on the 21st fails.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateDebut = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateDebut != null)
                {
                    // With no S48.G55.00 ancestor, or no end date for the leave, the check is
                    // skipped.
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        DateTime? dateFin = S48G55_00.FindValeurDonneeDescendant_AsDateTime("S48.G55.00.002.002", message, null, action);
                        if (dateFin != null)
                        {
                            if (dateDebut > dateFin)
                            {
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        // CCH_13  Cohérence : date de début #date de fin de précédent congé en date de début + 1 jour
        [Serializable()]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique)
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
                get { return 3; }
            }

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateDebut = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateDebut != null)
                {
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        // Walks the S48.G55.05 groups under the leave in the order the search
                        // returns them, remembering the last group seen before reaching this
                        // item's own parent group.
                        bool rubriqueTrouvee = false;
                        RubriqueGroupe precedentS48G55_05 = null;
                        foreach (RubriqueGroupe groupeS48G55_05 in S48G55_00.FindGroupesDescendants("S48.G55.05", message, null, action))
                        {
                            if (groupeS48G55_05 == rubrique.Parent)
                            {
                                rubriqueTrouvee = true;
                                break;
                            }
                            precedentS48G55_05 = groupeS48G55_05;
                        }
                        // No check is made when this is the first sub-period, since nothing
                        // precedes it, or when the parent group is not in the list.
                        if (rubriqueTrouvee && precedentS48G55_05 != null)
                        {
                            // Only the immediately preceding group's end date counts; earlier
                            // sub-periods are not compared.
                            DateTime? dateFin = precedentS48G55_05.FindValeurDonneeDescendant_AsDateTime("S48.G55.05.002.002", message, null, action);
                            if (dateFin != null)
                            {
                                // Sub-periods must follow each other with no gap or overlap. If
                                // the previous one ends on the 10th, this start must be the 11th;
                                // a start on the 12th or the 10th fails. The end-date item's CCH13
                                // tests the same pair from the other side, so a break is reported
                                // on both items.
                                if (dateDebut != ((DateTime)dateFin).AddDays(1))
                                {
                                    rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
        }
        
        // CCH_14 Cohérence : date de début #date de début du congé en cours
        [Serializable()]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique)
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
                get { return 4; }
            }

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateDebut = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateDebut != null)
                {
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        DateTime? dateDebutConge = S48G55_00.FindValeurDonneeDescendant_AsDateTime("S48.G55.00.002.001", message, null, action);
                        if (dateDebutConge != null)
                        {
                            // A start equal to the leave's start passes; only a strictly earlier
                            // date fails.
                            if (dateDebut < dateDebutConge)
                            {
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
    }
}
