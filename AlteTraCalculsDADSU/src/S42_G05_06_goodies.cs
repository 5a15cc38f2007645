/*
 * Defines when the S42.G05.06 group appears and is mandatory, and checks its amount. Both the
 * in-message hook and the mandatory hook delegate to one predicate, so the group is either present
 * and required or absent. The amount check reads hours from the enclosing S42.G05.05 group and
 * looks for an S42.G05.10 group. This ties a zero amount to the zero-hours and in-kind cases
 * handled by those groups.
 */
using System.Xml;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
// message:S42, groupe:G05, ligne:06, index:, numero:S42.G05.06, description:'EAD - Versement direct pour la protection sociale complémenatire en cas d'emploi à temps partiel'
[System.SerializableAttribute]
public class S42_G05_06 : SxxGroupe
{
    public S42_G05_06(SxxGroupe parent, XmlElement element) : base(parent, element) {}

    private bool _estDansMessageEtObligatoire(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
        // The search climbs to S40.G01.00 and then goes down from there, so the regime values come
        // from that group rather than from this one.
        AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupeDSN = rubrique.FindAncetre("S40.G01.00");
        if (groupeDSN != null)
        {
            string libelleRegime = groupeDSN.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubriquesFiltrees, action);
            if (libelleRegime == "053")
            {
                string codeCategorieProfessionnelle = groupeDSN.FindValeurDonneeDescendant_AsString("S40.G10.10.002.004", message, rubriquesFiltrees, action);
                // The comparisons are exact string matches, so a value such as "1110 " with a
                // trailing space does not match.
                if (codeCategorieProfessionnelle == "1110" || codeCategorieProfessionnelle == "1111" || codeCategorieProfessionnelle == "1120" ||
                    codeCategorieProfessionnelle == "1121" || codeCategorieProfessionnelle == "1122" || codeCategorieProfessionnelle == "1123" || 
                    codeCategorieProfessionnelle == "1131" || codeCategorieProfessionnelle == "1141" || codeCategorieProfessionnelle == "1210" || 
                    codeCategorieProfessionnelle == "1211" || codeCategorieProfessionnelle == "1220" || codeCategorieProfessionnelle == "1221" ||
                    codeCategorieProfessionnelle == "1230" || codeCategorieProfessionnelle == "1231" || codeCategorieProfessionnelle == "1232" ||
                    codeCategorieProfessionnelle == "1233" || codeCategorieProfessionnelle == "1310" || codeCategorieProfessionnelle == "1311" ||
                    codeCategorieProfessionnelle == "1320" || codeCategorieProfessionnelle == "1321" || codeCategorieProfessionnelle == "1331")

                {
                    return true;
                }                
            }
        }
        return false;
    }
    
    /// <summary>
    /// The action argument is passed through to the lookups, and the same predicate applies
    /// whatever the action.
    /// </summary>
    protected override bool EstDansMessageConditionnelBis(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
        return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
    }
    
    protected override bool EstObligatoireConditionnelBis(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
       return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
    }
    
}

// message:S42, groupe:G05, ligne:06, index:001, numero:S42.G05.06.001, description:'EAD - Versement direct pour la protection sociale - Montant '
[System.SerializableAttribute]
public class S42_G05_06_001 : SxxDonnee
{
    public S42_G05_06_001(SxxGroupe parent, XmlElement element) : base(parent, element)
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

        protected override bool Validation(string valeur, ref AlteTra.CalculsDADSU.Donnees.RubriqueErreur rubriqueErreur, AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, Action action, bool pourEclatement)
        {
            decimal valeurDecimal;
            // Only a value that parses as exactly zero reaches the extra checks; empty,
            // non-numeric or nonzero amounts pass. The parse uses decimal.TryParse without a
            // culture argument.
            if (decimal.TryParse(valeur, out valeurDecimal) && valeurDecimal == 0)
            {
                // On identifie l'assiette du versement pour la PSC ('versement employeur à un organisme extérieur')
                AlteTra.CalculsDADSU.Donnees.RubriqueGroupe assiette = rubrique.FindAncetre("S42.G05.05");
                if (assiette != null)
                {
                    // Passes null for rubriquesFiltrees, whereas the group hooks pass their
                    // filtered list.
                    decimal? nbHeuresAssiette = assiette.FindValeurDonneeDescendant_AsDecimal("S42.G05.05.008.001", message, null, action);
                    decimal? nbHeuresRetenu = assiette.FindValeurDonneeDescendant_AsDecimal("S42.G05.05.008.002", message, null, action);
                    // On retourne 'true' si le nbre d'heures figurant sur le bulletin vaut 0
                    // Même comportement si le nbre d'heures retenu pour l'assiette de cotisations vaut 0
                    if (nbHeuresAssiette == 0 || nbHeuresRetenu == 0)
                        return true;
                }
                // On retourne 'true' en présence d'une structure 'prestations en nature'
                if (rubrique.ExistsGroupeDescendant("S42.G05.10", message, null, action))
                    return true;

                // This is reached when the amount is zero, neither hours value is zero and no
                // S42.G05.10 group is found. For example, an amount of 0 with 35 hours and no
                // in-kind group produces the error.
                rubriqueErreur = CreateRubriqueErreur(rubrique);
                return false;
            }
            return true;
        }
    }

}

// message:S42, groupe:G05, ligne:06, index:002, numero:S42.G05.06.002, description:'EAD - Versement direct pour la protection sociale complémentaire - Catégorie de salariés  '
[System.SerializableAttribute]
public class S42_G05_06_002 : SxxDonnee
{
    public S42_G05_06_002(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}
}
