/*
 * Cross-checks a period start date against the salaried-activity record and the sibling S45.G05.05
 * groups. An empty value passes. Otherwise the control looks up the activity record for this item
 * through the declaration. When that record's start date differs from the value, the control
 * requires some S45.G05.05 group under the S45.G05.00 ancestor to carry the same value in its
 * S45.G05.05.002 item.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using FSalariePeriodeActivite = AlteTra.CalculsDADSU.Fiches.FSalariePeriodeActivite;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

    [System.Serializable]
    public class S45_G05_10_001 : SxxDonnee
    {
        public S45_G05_10_001(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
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
                if (string.IsNullOrEmpty(valeur) == false)
                {
                    // The comparison with the record is on raw strings, so the same date written
                    // in another text form counts as different and triggers the search.
                    FSalariePeriodeActivite fiche = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                    if (fiche != null && fiche.DateDebut != valeur)
                    {// Si la date de début du contrat est différente de la date de début de la période d'occupation.
                        RubriqueGroupe groupeAncetre = rubrique.FindAncetre("S45.G05.00");
                        if (groupeAncetre != null)
                        {
                            // The match is exact on the string. If the ancestor is missing, or no
                            // record is found, the value passes.
                            if (groupeAncetre.ExistsGroupeDescendantContenantValeur("S45.G05.05", "S45.G05.05.002", valeur, message, null, action) == false)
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
