/*
 * Attaches two controls to an identifier-like data item. CCH11 first compares the two characters
 * at positions six and seven of the value with the birth year from sibling S45.G10.00.006. It
 * then, if the value parses as a date, checks it against sibling S45.G01.00.001.001. CSL11
 * overrides only its type, severity and index, so its checking is inherited whole from
 * SxxControleNir.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	using ControleRetour = AlteTra.CalculsDADSU.Donnees.RubriqueErreur;
	using FSalariePeriodeActivite = AlteTra.CalculsDADSU.Fiches.FSalariePeriodeActivite;
	using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;
	using RubriqueBase = AlteTra.CalculsDADSU.Donnees.RubriqueBase;
	using RubriqueGroupe = AlteTra.CalculsDADSU.Donnees.RubriqueGroupe;

    [System.Serializable]
    public class S45_G10_00_002 : SxxDonnee
    {
        public S45_G10_00_002(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            // The controls are registered in order, CCH11 before CSL11.
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CSL11(this));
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
                if (string.IsNullOrEmpty(valeur) == false)
                {
                    System.DateTime? dateNaissance = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G10.00.006", message, null, action);
                    // The length test keeps Substring(5, 2) in range; it takes the characters at
                    // zero-based indexes 5 and 6. An empty value, a value shorter than seven
                    // characters, or a missing birth date skips the code check.
                    if (dateNaissance.HasValue && valeur.Length >= 7)
                    {
                        switch (valeur.Substring(5, 2))
                        {
                            case "2A":
                            case "2B":
                                // These codes are allowed only from 1976 onward, as in the shared
                                // identifier check. For example, 1976 passes and 1975 fails.
                                if (dateNaissance.Value.Year < 1976)
                                {
                                    rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                                break;
                            // For example, a birth year of 1975 passes and 1976 fails.
                            case "20":
                                // This code is allowed only for years before 1976, the exact
                                // opposite of the case above.
                                if (dateNaissance.Value.Year >= 1976)
                                {
                                    rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                                break;
                            // For example, a birth year of 1967 passes and 1968 fails.
                            case "96":
                                // This code is allowed only for years before 1968.
                                if (dateNaissance.Value.Year >= 1968)
                                {
                                    rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                                break;
                            // Any other two-character code passes this part.
                            default:
                                break;
                        }                        
                    }
                }

                // A failed code check has already returned, so this date check runs only when the
                // code check passed or was skipped.
                System.DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (date.HasValue == true)
                {
                    System.DateTime? dateEntreeSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G01.00.001.001", message, null, action);
                    if (dateEntreeSoeur.HasValue == true)
                    {
                        // Strictly before fails and the same day passes. If either date does not
                        // parse, the value passes.
                        if (date < dateEntreeSoeur)
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Declares no Validation override, so the rule it applies comes from SxxControleNir.
        /// </summary>
        [System.Serializable]
        class CSL11 : SxxControleNir
        {
            internal CSL11(SxxDonnee rubrique) : base(rubrique)
            { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
        }
    }
}
