/*
 * Checks that a date held by a data item lies within the period bounds of its enclosing S40.G01.00
 * group. The single control parses the value and walks up to that ancestor. It then reads the
 * start and end dates from the ancestor's descendants S40.G01.00.001 and S40.G01.00.003 and
 * rejects a date outside them. S45_G05_10_001 and S45_G05_10_002 search for values of this same
 * item, so a value accepted there must also pass this range check.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using FSalariePeriodeActivite = AlteTra.CalculsDADSU.Fiches.FSalariePeriodeActivite;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

	[System.Serializable]
    public class S45_G05_05_002 : SxxDonnee
    {
        public S45_G05_05_002(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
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
                // A value that does not parse yields no date and passes without further checks.
                System.DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (date.HasValue == true)
                {
                    // If there is no such ancestor, or either bound is missing, the value passes.
                    RubriqueGroupe groupeAncetre = rubrique.FindAncetre("S40.G01.00");
                    if (groupeAncetre != null)
                    {
                        System.DateTime? dateDebut = groupeAncetre.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.001", message, null, action);
                        System.DateTime? dateFin = groupeAncetre.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.003", message, null, action);
                        if (dateDebut.HasValue == true && dateFin.HasValue == true)
                        {
                            // Both bounds are inclusive. A date equal to the start or the end
                            // passes, and one day before the start or after the end fails.
                            if ((date < dateDebut) || (date > dateFin))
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
