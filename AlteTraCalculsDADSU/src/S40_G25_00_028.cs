/*
 * Defines data item S40.G25.00.028 with one control, CCH11. An amount of 99.99 is accepted only
 * when sibling S40.G25.00.025 is "99" and sibling S40.G25.00.026 is "99999". Any other amount
 * passes without a lookup, so the reverse direction is left to the controls on those two items.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;
    using AlteTra.CalculsDADSU.Tools;
    
    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G25_00_028 : SxxDonnee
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
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si et seulement si TDS S40.G25.00.028.001(dommage non applicable) = 99,99 (TDS S40.G25.00.028.001 est non déclaré) alors {TDS S40.G25.00.025.001= 99(Autre versement) ET  TDS S40.G25.00.026.001= 99999 (Nature non identifiée ou cotisation isolée)}
                decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                // Lifted comparison: a null amount never equals 99.99, so an empty or
                // unconvertible value passes. An amount of 99.990 equals 99.99 as a decimal.
                if (montant == 99.99m)
                {
                    const string S40_G25_00_025 = "S40.G25.00.025";
                    string versement = rubrique.FindValeurDonneeSoeur_AsString(S40_G25_00_025, message, null, action);
                    // The .025 sibling is checked first. When it is not "99", the .026 lookup is
                    // skipped.
                    if (versement != "99")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }

                    const string S40_G25_00_026 = "S40.G25.00.026";
                    string nature = rubrique.FindValeurDonneeSoeur_AsString(S40_G25_00_026, message, null, action);
                    // A nature code other than "99999", a missing one included, fails.
                    if (nature != "99999")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        /// <summary>
        /// Registers CCH11 for this item.
        /// </summary>
        public S40_G25_00_028(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
