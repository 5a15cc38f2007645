/*
 * Requires a reference value to match an existing S45.G05.00 group. The single control walks up to
 * the S45.G01.00 ancestor and searches its descendant S45.G05.00 groups for one whose
 * S45.G05.00.001 item equals the value exactly. If none does, the control fails and records an
 * error on this item.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

    [System.Serializable]
    public class S45_G10_05_001 : SxxDonnee
    {
        public S45_G10_05_001(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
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
                // An empty value passes without a search.
                if (string.IsNullOrEmpty(valeur) == false)
                {
                    RubriqueGroupe groupeAncetre = rubrique.FindAncetre("S45.G01.00");
                    if (groupeAncetre != null)
                    {
                        // The match is on the raw string. If the ancestor is not found, the value
                        // passes rather than fails.
                        if (groupeAncetre.ExistsGroupeDescendantContenantValeur("S45.G05.00", "S45.G05.00.001", valeur, message, null, action) == false)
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
