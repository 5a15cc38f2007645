/*
 * Keeps a date from falling before the start date held in its sibling item S45.G10.05.003.001. The
 * single control parses both values as dates and rejects the value only when it is strictly
 * earlier. The error record is then filled on this item.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;

    [System.Serializable]
    public class S45_G10_05_003_002 : SxxDonnee
    {
        public S45_G10_05_003_002(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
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
                // If this value does not parse, or the sibling date is missing, the value passes.
                System.DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (date.HasValue == true)
                {
                    System.DateTime? dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G10.05.003.001", message, null, action);
                    if (dateDebut.HasValue == true)
                    {
                        // The same day passes and one day earlier fails.
                        if (date < dateDebut)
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
