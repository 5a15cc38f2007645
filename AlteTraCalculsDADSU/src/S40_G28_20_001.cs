/*
 * Defines data item S40.G28.20.001 with one control, CCH11. It rejects a non-empty value that
 * appears in the .001 item of more than one S40.G28.20 group under the same S40.G01.00 ancestor.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_20_001 : SxxDonnee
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
                // Sxx-CCH-11 : Si TDS S40.G28.20.001.001 non nul alors la valeur TDS S40.G28.20.001.001 doit être unique par TDS S40.G01.00
                if (!string.IsNullOrEmpty(valeur))
                {
                    // An empty value passes, as does an item with no S40.G01.00 ancestor.
                    RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                    if (s40_g01_00 != null)
                    {
                        // Collects every S40.G28.20 group below the ancestor whose S40.G28.20.001
                        // holds this value.
                        System.Collections.Generic.List<RubriqueGroupe> matricule = s40_g01_00.FindGroupesDescendantsContenantValeur("S40.G28.20", "S40.G28.20.001", valeur, message, null, action);
                        // A count of 1 passes. A count of 2 or more, for example the same value in
                        // two groups, fails, and each duplicated item reports its own error when
                        // its control runs.
                        if (matricule.Count > 1)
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

        public S40_G28_20_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Registers CCH11, the only control on this item.
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
