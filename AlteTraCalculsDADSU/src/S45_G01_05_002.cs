using System;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary> Controle sur SENUL </summary>
    [Serializable]
    public class S45_G01_05_002 : SxxDonnee
    {
        #region Constructeurs

        /// <summary> Constructeur de la rubrique</summary>
        /// <param name="parent">le groupe parent de la rubrique</param>
        /// <param name="element">XmlElement : noeud XML contenant la définition de l'objet (SxxDonnee) à créer.</param>
        public S45_G01_05_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion

        #region Classe de controle CCH 11
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
            {
            }

            #region CCH9 - conditions de cohérence entre le type de période de suspension et la durée d'absence
            /// <summary> Controle CCH9 </summary>
            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            /// <summary>gravité 1</summary>
            internal override int Gravite
            {
                get { return 1; }
            }

            /// <summary>indice 1</summary>
            protected override int Indice
            {
                get { return 1; }
            }
            
            /// <summary> Le controle effectue le test suivant : la durée d'absence doit rester inférieure à 60 ans, exprimée dans l'unité de la période</summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                decimal senulValue;
                // A missing or non-numeric value passes.
                if (Decimal.TryParse(valeur, out senulValue)) //on s'assure que la valeur est correctement fournie
                {
                    // The maximum depends on the unit code held in the sister field
                    // S45.G01.05.001.002.
                    string ssenesValue = rubrique.FindValeurDonneeSoeur_AsString("S45.G01.05.001.002", message, null, action);
                    if (!String.IsNullOrEmpty(ssenesValue))
                    {
                        String unite = "";
                        Decimal valeurMax = 0;
                        //limite selon l'unité de la période
                        if (ssenesValue == "03")
                        {
                            // 60 years, 720 months or 21960 days; the value must stay strictly
                            // below the limit.
                            valeurMax = 60;
                            unite = "années";
                        }
                        else if (ssenesValue == "02")
                        {
                            valeurMax = 60 * 12;
                            unite = "mois";
                        }
                        else if (ssenesValue == "01")
                        {
                            valeurMax = 60 * 366;//pour accepter quelques jours supplémentaires en cas de bisextile
                            unite = "jours";
                        }
                        // An unknown unit code leaves valeurMax at 0, so no limit is applied.
                        if (valeurMax > 0 && senulValue >= valeurMax)
                        {
                            // The limit, unit and code are passed to the error so the message can
                            // show them.
                            rubriqueErreur = CreateRubriqueErreur(rubrique, CodeErreur, null, valeurMax, unite, ssenesValue);
                            return false;
                        }
                    }
                }

                return true;
            }

            #endregion
        }
        #endregion
    }
}
