using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G01_00_001 : SxxDonnee
    {
        /// <summary>
        /// Checks are registered with indices 1, 2 and 3, matching their Indice overrides.
        /// </summary>
        public S40_G01_00_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH13_14(this));
        }

        /// <summary>
        /// Stores the new value on the nearest S40.G01.00 ancestor, keyed by this item's number;
        /// nothing happens when the item has no such ancestor.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
            if (activite != null)
            {
                activite.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe groupe = rubrique.Parent;
                    
                    //Controle de S40.G10.00.009.001 si CCH 3 ou 4
                    string natureContrat = groupe.FindValeurDonneeDescendant_AsString("S40.G10.00.009.001", message, rubrique, action);
                    // A missing nature also enters this branch, since null differs from both
                    // codes.
                    if (natureContrat != "03" && natureContrat != "04")
                    {
                        RubriqueGroupe periodePaie = rubrique.FindAncetre("S20.G01.00");
                        if (periodePaie != null)
                        {
                            string debut = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.003.001", message, rubrique, action);
                            string fin = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.003.002", message, rubrique, action);
                            // Example: with a pay period and an employment period both running
                            // from 1 January to 31 March, a date of 15 December is outside both
                            // and fails, while 15 January passes at once.
                            if (DADSUDateHelper.CompareStringDateTime(valeur, debut) < 0 || DADSUDateHelper.CompareStringDateTime(valeur, fin) > 0)
                            {
                                //Erreur uniuement s'il est en dehors de la période d'emploi, sinon alerte sur CCH2
                                debut = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.006.001", message, rubrique, action);
                                fin = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.006.002", message, rubrique, action);
                                if (DADSUDateHelper.CompareStringDateTime(valeur, debut) < 0 || DADSUDateHelper.CompareStringDateTime(valeur, fin) > 0)
                                {
                                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                            }
                        }
                    }
                }
                
                // Reached for an empty value, for natures 03 and 04, for an item with no
                // S20.G01.00 ancestor, or for a date inside either range.
                rubriqueErreur = null;
                return true;
            }
        }

        /// <summary>
        /// Applies only to natures 03 and 04. The date may precede the pay-period start by at most
        /// one month, or else the employment start by at most one month.
        /// </summary>
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    // An unparsable date skips the whole check and passes.
                    DateTime? debut_du_contrat = DADSUDateHelper.StringToNullableDateTime(valeur);
                    if (debut_du_contrat.HasValue == true)
                    {
                        RubriqueGroupe groupe = rubrique.Parent;
                        string natureContrat = groupe.FindValeurDonneeDescendant_AsString("S40.G10.00.009.001", message, rubrique, action);
                        if (natureContrat == "03" || natureContrat == "04")
                        {
                            RubriqueGroupe periodePaie = rubrique.FindAncetre("S20.G01.00");
                            if (periodePaie != null)
                            {
                                // With no pay-period start, the check passes without looking at
                                // the employment dates.
                                DateTime? dateDebutPeriode = periodePaie.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.001", message, null, action);
                                if (dateDebutPeriode != null)
                                {
                                    //Erreur uniuement s'il est antérieur de plus d'un mois à la période d'emploi, sinon alerte sur CCH3
                                    if (debut_du_contrat < dateDebutPeriode.Value.AddMonths(-1))
                                    {
                                        // Example: a pay period starting 1 March gives a limit of
                                        // 1 February, so a contract start of 10 January fails that
                                        // test and the employment start decides. An employment
                                        // start of 1 February gives a limit of 1 January, and 10
                                        // January passes; an employment start of 1 March fails.
                                        DateTime? dateDebutEmploi = periodePaie.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.006.001", message, null, action);
                                        if (dateDebutEmploi != null)
                                        {
                                            //Erreur uniuement s'il est antérieur de plus d'un mois à la période d'emploi, sinon alerte sur CCH3
                                            if (debut_du_contrat < dateDebutEmploi.Value.AddMonths(-1))
                                            {
                                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // When the pay-period test has already failed and no
                                            // employment start exists, the date is rejected
                                            // outright.
                                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                rubriqueErreur = null;
                return true;
            }
        }

        /// <summary>
        /// Flags an end date (this item's value) when the activity's payslip holds more than one
        /// activity for the period it defines. Two exempt cases are checked first.
        /// </summary>
        [Serializable]
        private class CCH13_14 : SxxControleDonnee
        {
            internal CCH13_14(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                //Si fin_du_contrat est renseignée
                if (!string.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
                    if (activite != null)
                    {
                        // An unparsable value gives null here. It is later compared with the
                        // S40.G01.00.003 date, and under lifted equality two nulls count as equal.
                        DateTime? finDuContrat = DADSUDateHelper.StringToNullableDateTime(valeur);
                        DateTime? periodeDebut = activite.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.003",message,null,action) ;
                        string raison = activite.FindValeurDonneeDescendant_AsString("S40.G01.00.002.001", message, rubrique, action);
                        string motif = activite.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubrique, action);
                        
                        //ignore si date de sortie est identique à date de fin
                        //ignore si la raison est 95 = FIN D'ACTIVITE - SORTIE SANS PAIE et motif = 96 = MM (FIN NORMALE)
                        if (raison == "95" && motif == "96" && finDuContrat == periodeDebut)
                        {
                            rubriqueErreur = null;
                            return true;
                        }

                        //ignore si nombre d'activités = 02
                        string nombreActivite = activite.FindValeurDonneeDescendant_AsString("S40.G10.00.008.002", message, rubrique, action);
                        if (nombreActivite == "02")
                        {
                            rubriqueErreur = null;
                            return true;
                        }
                        
                        //Cherche le groupe de l'activité pour connaitre la période de cette activité
                        RubriqueGroupe bulletin = rubrique.FindAncetre("S30.G01.00");
                        // With no S30.G01.00 ancestor, or with either date missing, the check
                        // passes.
                        if (bulletin != null)
                        {
                            if (finDuContrat != null && periodeDebut != null)
                            {
                                S30_G01_00 cahierBulletin = bulletin.RubriqueCahierTechnique as S30_G01_00;
                                // The payslip's S30_G01_00 definition looks up activities for the
                                // end date and the S40.G01.00.003 date. Only a count above one is
                                // an error, so the current activity on its own passes.
                                List< RubriqueGroupe> activiteDuBulletin = cahierBulletin.FindActivitesPourPeriode(bulletin, finDuContrat.Value, periodeDebut.Value, message, null, action);
                                
                                if (activiteDuBulletin.Count > 1)
                                {
                                    //Si oui, contrôle à ERREUR
                                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                            }
                        }
                    }
                }

                rubriqueErreur = null;
                return true;
            }
        }
    }
}
