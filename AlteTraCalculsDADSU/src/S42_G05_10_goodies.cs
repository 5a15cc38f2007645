/*
 * Controls the S42.G05.10 group and two of its items. The group is admitted only when the
 * enclosing S42.G05.05 group has no nonzero hours, matching the zero-amount exemption in the
 * S42.G05.06 check. The year item is bounded by the start and end dates of the enclosing
 * S20.G01.00 group. The amount item rejects zero when the nature reads as 0. Each check that fails
 * creates its error through CreateRubriqueErreur and returns false.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
// message:S42, groupe:G05, ligne:10, index:, numero:S42.G05.10, description:'DUE - Prestations en nature'
[System.SerializableAttribute]
public class S42_G05_10 : SxxGroupe
{
    public S42_G05_10(SxxGroupe parent, XmlElement element) : base(parent, element) {}

    /// <summary>
    /// Without an S42.G05.05 ancestor, the group is always admitted.
    /// </summary>
    protected override bool EstDansMessageConditionnelBis(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
    {
        AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupeEAD = rubrique.FindAncetre("S42.G05.05");
        if (groupeEAD != null)
        {
            decimal? nbHeuresAssiette = groupeEAD.FindValeurDonneeDescendant_AsDecimal("S42.G05.05.008.001", message, rubriquesFiltrees, action);
            // The condition reduces to "present and not zero". For example, 35 hours excludes the
            // group, while 0 or a missing value moves on to the retained-hours test.
            if (nbHeuresAssiette != null && (nbHeuresAssiette != 0 || nbHeuresAssiette == null))
                return false;
            // Both values must be missing or zero for true, for example 0 hours on the bulletin
            // and 0 retained.
            decimal? nbHeuresRetenu = groupeEAD.FindValeurDonneeDescendant_AsDecimal("S42.G05.05.008.002", message, rubriquesFiltrees, action);
            if (nbHeuresRetenu != null && (nbHeuresRetenu != 0 || nbHeuresRetenu == null))
                return false;
        }        
        return true;       
    }
}

// message:S42, groupe:G05, ligne:10, index:002, numero:S42.G05.10.002, description:'DUE - Prestations en nature - Année de rattachement prestation'
[System.SerializableAttribute]
public class S42_G05_10_002 : SxxDonnee
{
    public S42_G05_10_002(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
        Controles.Add(new CCH11(this));
    }

    [System.SerializableAttribute]
    private class CCH11 : SxxControleDonnee
    {
        internal CCH11(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 1; } }

        protected override bool Validation(string valeur, ref AlteTra.CalculsDADSU.Donnees.RubriqueErreur rubriqueErreur, AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
        {
            int valeurInt;
            // Values that do not parse as integers pass this check unchanged.
            if (int.TryParse(valeur, out valeurInt))
            {
                // Without an S20.G01.00 ancestor, no bound applies.
                AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupeEtablissement = rubrique.FindAncetre("S20.G01.00");
                if (groupeEtablissement != null)
                {
                    // A year later than the start date's year fails; for example, a start in 2010
                    // and a value of 2011 give an error. A missing start date skips this bound.
                    DateTime? dateDebutPeriode = groupeEtablissement.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.006.001", message, null, action);
                    if (dateDebutPeriode != null)
                    {
                        if (valeurInt > dateDebutPeriode.Value.Year)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                    // The end date is checked only after the start bound has passed; a year equal
                    // to the end year is accepted.
                    DateTime? dateFinPeriode = groupeEtablissement.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.001", message, null, action);
                    if (dateFinPeriode != null)
                    {
                        if (valeurInt > dateFinPeriode.Value.Year)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }   
                }                         
            }
            return true;
        }
    }

}

// message:S42, groupe:G05, ligne:10, index:003_001, numero:S42.G05.10.003.001, description:'Prestations en nature - Nature'
[System.SerializableAttribute]
public class S42_G05_10_003_001 : SxxDonnee
{
    public S42_G05_10_003_001(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S42, groupe:G05, ligne:10, index:004_001, numero:S42.G05.10.004.001, description:'DUE - Prestations en nature - Montant HT'
[System.SerializableAttribute]
public class S42_G05_10_004_001 : SxxDonnee
{
    public S42_G05_10_004_001(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
        Controles.Add(new CCH11(this));
    }

    [System.SerializableAttribute]
    private class CCH11 : SxxControleDonnee
    {
        internal CCH11(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 1; } }

        protected override bool Validation(string valeur, ref AlteTra.CalculsDADSU.Donnees.RubriqueErreur rubriqueErreur, AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
        {
            decimal valeurDecimal;
            // Only an amount that parses to exactly zero is examined; other amounts pass.
            if (decimal.TryParse(valeur, out valeurDecimal) && valeurDecimal == 0)
            {
                // On identifie la nature de la prestation
                AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupePrestation = rubrique.FindAncetre("S42.G05.10");
                // If there is no S42.G05.10 ancestor, or the nature is missing, nature is null.
                // Since null == 0 is false, a zero amount is then accepted; only a nature that
                // reads as 0 triggers the error.
                decimal? nature = groupePrestation != null ? groupePrestation.FindValeurDonneeDescendant_AsDecimal("S42.G05.10.003.001", message, null, action) : null;
                if (nature == 0)
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
                }
            }
            return true;
        }
    }

}
}
