/*
 * Defines data item S40.G25.00.025 with one control, CCH11. It checks a value of "99" against
 * siblings S40.G25.00.026 and S40.G25.00.028. Any other value passes without a lookup.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;

    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G25_00_025 : SxxDonnee
    {
        #region Liste des contrôles

        [Serializable]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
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
            /// <summary>
            /// Only the exact value "99" triggers the sibling checks. Everything else passes at
            /// once.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si et seulement si TDS S40.G25.00.025.001 = 99 (Autre versement) avec contrôle de vraisemblance supplémentaire si TDS S40.G25.00.026.001 = {99999 (Nature non identifiée ou cotisation isolée)} alors TDS S40.G25.00.028.001 différent de 99,99
                if (valeur == "99")
                {
                    const string S40_G25_00_026 = "S40.G25.00.026";
                    string nature = rubrique.FindValeurDonneeSoeur_AsString(S40_G25_00_026, message, null, action);
                    // With "99", the sibling nature code must be exactly "99999". A missing
                    // sibling fails as well.
                    if (nature != "99999")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }

                    const string S40_G25_00_028 = "S40.G25.00.028";
                    // Read only after the nature code has passed, so a wrong nature code is
                    // reported before the amount.
                    decimal? montant = rubrique.FindValeurDonneeSoeur_AsDecimal(S40_G25_00_028, message, null, action);
                    // A missing or unconvertible amount passes, and 99.99 passes. Any other
                    // amount, for example 100.00, fails.
                    if (montant.HasValue)
                    {
                        if (montant != 99.99m || montant == null)
                        {
                            rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        /// <summary>
        /// Registers CCH11. Without it, none of the checks above run for this item.
        /// </summary>
        public S40_G25_00_025(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
