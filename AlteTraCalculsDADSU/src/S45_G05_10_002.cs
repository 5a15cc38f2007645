/*
 * Validates a period end date with three controls, registered in the order CCH11, CCH12, CCH13.
 * CCH11 keeps the end on or after the sibling start date S45.G05.10.001. CCH12 requires both that
 * sibling start and this end to fall within the contract dates from the salaried-activity record.
 * CCH13 applies when the end differs from the record's end. It then requires an S45.G05.05.002
 * value, under the S45.G05.00 ancestor, equal to the end or to the day after it. Each failure
 * records the error on this item.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using FSalariePeriodeActivite = AlteTra.CalculsDADSU.Fiches.FSalariePeriodeActivite;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

    [System.Serializable]
    public class S45_G05_10_002 : SxxDonnee
    {
        public S45_G05_10_002(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
        }

        [System.Serializable]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(string valeur, ref ControleRetour rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                // If either this value or the sibling start does not parse, the check is skipped.
                System.DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (date.HasValue == true)
                {
                    System.DateTime? dateDebutSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G05.10.001", message, null, action);
                    if (dateDebutSoeur.HasValue == true)
                    {
                        // Equal dates pass: a period that starts and ends on the same day is
                        // accepted, and an end one day before the start fails.
                        if (date < dateDebutSoeur)
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        [System.Serializable]
        class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(string valeur, ref ControleRetour rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                // Without an activity record, the control passes.
                FSalariePeriodeActivite fiche = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                if (fiche != null)
                {
                    // The contract bounds may be null if the record's strings do not parse.
                    System.DateTime? dateDebutContrat = DADSUDateHelper.StringToNullableDateTime(fiche.DateDebut);
                    System.DateTime? dateFinContrat = DADSUDateHelper.StringToNullableDateTime(fiche.DateFin);
                    System.DateTime? dateDebutPeriode = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G05.10.001", message, null, action);
                    // Comparisons on nullable DateTime are false when either side is null. A
                    // missing contract end therefore disables only the upper bound, and a missing
                    // period start never fails here. The sibling start is tested first, so an
                    // out-of-range start reports an error on this end-date item even when the end
                    // itself is valid.
                    if (dateDebutPeriode < dateDebutContrat || dateDebutPeriode > dateFinContrat)
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                    System.DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                    // The value itself goes through the same inclusive bounds; a value that does
                    // not parse compares false and passes.
                    if (date < dateDebutContrat || date > dateFinContrat)
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }

        [System.Serializable]
        class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }
            protected override bool Validation(string valeur, ref ControleRetour rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur) == false)
                {
                    FSalariePeriodeActivite fiche = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                    // As in S45_G05_10_001, the comparison is on raw strings. An empty value or a
                    // missing record passes.
                    if (fiche != null && fiche.DateFin != valeur)
                    {// Si la date de fin du contrat est différent de la date de fin de la période d'occupation.
                        RubriqueGroupe groupeAncetre = rubrique.FindAncetre("S45.G05.00");
                        if (groupeAncetre != null)
                        {
                            // The day after the value, so an end on the last day of a month also
                            // accepts a matching value on the first of the next month.
                            System.DateTime lendemain = DADSUDateHelper.StringToDateTime(valeur).AddDays(1);
                            // Passes if any S45.G05.05 group holds either string in its
                            // S45.G05.05.002 item. It fails only when neither is found and the
                            // ancestor exists.
                            if (groupeAncetre.ExistsGroupeDescendantContenantValeurs("S45.G05.05", "S45.G05.05.002", new string[] { valeur, DADSUDateHelper.NullableDateTimeToString(lendemain) }, message, null, action) == false)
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
