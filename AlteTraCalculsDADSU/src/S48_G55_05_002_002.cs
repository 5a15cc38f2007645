/*
 * Declares a data item holding the end date of one S48.G55.05 sub-period inside an S48.G55.00
 * leave, present and mandatory only when the sibling S48.G55.05.001 code is "01", "02" or "03".
 * Its three controls mirror those of the start-date item. The end must not fall after the leave's
 * end, the next sub-period must start exactly one day later, and the end must not precede this
 * sub-period's own start. Each control passes when its own value or the date it is compared with
 * comes back null.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_05_002_002 : SxxDonnee
    {
        public S48_G55_05_002_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // The controls are registered in the same order as on the start-date item, with Indice
            // 2, 3 and 4.
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
        }
        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            // Same rule as the start-date item: a null, empty or other sibling code makes the item
            // neither expected nor required.
            string type = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.05.001", message, null, action);
            return type == "01" || type == "02" || type == "03";
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        // CCH_12  Cohérence : Date de fin <= Date de fin du congé en cours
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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateFin != null)
                {
                    // The leave end comes from the nearest S48.G55.00 ancestor; without that
                    // ancestor or that date, the value passes.
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        DateTime? dateFinConge = S48G55_00.FindValeurDonneeDescendant_AsDateTime("S48.G55.00.002.002", message, null, action);
                        if (dateFinConge != null)
                        {
                            // A sub-period ending on the same day as the leave passes; a later end
                            // fails.
                            if (dateFin > dateFinConge)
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

        // Cohérence : Date de fin # date de début du prochain congé en date de fin – 1
        // Si date de début du prochain congé pas présente alors ne pas générer de message.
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
                DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateFin != null)
                {
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        DateTime? dateDebutSuivant = null;

                        // The groups are taken in the order the search returns them, and position
                        // in that list decides which sub-period is next.
                        List<RubriqueGroupe> groupes = S48G55_00.FindGroupesDescendants("S48.G55.05", message, null, action);

                        // The bound Count - 1 stops before the last group, so the final
                        // sub-period, which has no successor, is never checked; a list of one or
                        // zero groups skips the loop entirely.
                        for (int i = 0; i < groupes.Count - 1; i++)
                        {
                            // Only the first group that matches this item's parent is used,
                            // because the loop breaks after its check.
                            if (groupes[i] == rubrique.Parent)
                            {
                                RubriqueGroupe suivant = groupes[i + 1];
                                if (suivant == null)
                                    break;
                                dateDebutSuivant = suivant.FindValeurDonneeDescendant_AsDateTime("S48.G55.05.002.001", message, null, action);
                                if (dateDebutSuivant == null)
                                    break;
                                // Example: an end on the 20th requires the next start on the 21st;
                                // a next start on the 22nd (gap) or on the 20th (overlap) fails.
                                // The start-date item's CCH13 enforces the same pair, so a break
                                // is flagged on both.
                                if (dateDebutSuivant != ((DateTime)dateFin).AddDays(1))
                                {
                                    rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                                break;
                            }

                        }
                    }
                }
                // Also reached when the parent group is last in the list or is not found.
                return true;
            }
        }

        // CCH_14 Cohérence : date de fin # date de début du congé en cours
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
                DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateFin != null)
                {
                    DateTime? dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G55.05.002.001", message, null, action);
                    if (dateDebut != null)
                    {
                        // An end equal to the start, a one-day sub-period, passes; only an earlier
                        // end fails.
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
