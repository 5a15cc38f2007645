/*
 * Attaches two consistency controls to a data item, each tying a pair of code values to the
 * declaration's periodicity. The constructor registers both controls in the item's Controles list.
 * When a control's Validation override rejects the raw string value for the current periodicity,
 * it fills the error record through its ref parameter and returns false. Each control lets through
 * any value outside its own pair, so a value can pass one control and fail the other.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using FSalariePeriodeActivite = AlteTra.CalculsDADSU.Fiches.FSalariePeriodeActivite;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using PeriodiciteDADSU_Cahier = AlteTra.CalculsDADSU.Main.PeriodiciteDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

    [System.Serializable]
    public class S45_G05_05_001 : SxxDonnee
    {
        public S45_G05_05_001(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            // Both controls share the CCH type and severity 1 and differ only by Indice (2 and 3).
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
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
                // Only 60 and 70 are restricted here: for example, 70 passes under a monthly or
                // quarterly periodicity, fails under any other, and a value such as 10 passes
                // whatever the periodicity.
                if (valeur == "60" || valeur == "70")
                {
                    // The empty branch means accepted, so the rejection sits in the else branch.
                    if (rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Mensuelle || rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Trimestrielle)
                    { }
                    else
                    {
                        // The error record is set before returning false, so the caller gets both
                        // the failure and its details.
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
                // Mirrors CCH12 for codes 80 and 81, which pass only under the Evenementielle
                // periodicity; for example, 81 in a quarterly declaration fails.
                if (valeur == "80" || valeur == "81")
                {
                    if (rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Evenementielle)
                    { }
                    else
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
