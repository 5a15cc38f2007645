using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary> Controle sur SSENES </summary>
    [Serializable]
    public class S45_G01_05_001_001 : SxxDonnee
    {
        #region Constructeurs

        /// <summary> Constructeur de la rubrique</summary>
        /// <param name="parent">le groupe parent de la rubrique</param>
        /// <param name="element">XmlElement : noeud XML contenant la définition de l'objet (SxxDonnee) à créer.</param>
        public S45_G01_05_001_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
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

            #region CCH9 - motif différent de 01 : présence obligatoire d'une période de motif 01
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
            
            /// <summary> Le controle effectue le test suivant : un motif différent de 01 impose l'existence d'un groupe S45.G01.05 de motif 01</summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // An empty value passes; presence is not checked here.
                if (!String.IsNullOrEmpty(valeur)) //SSENES
                {
                    // The value "01" itself never requires anything.
                    if (valeur != "01")
                    {
                        RubriqueGroupe groupeS45G0100 = rubrique.FindAncetre("S45.G01.00");
                        // Looks through the whole S45.G01.00 ancestor for a sibling S45.G01.05
                        // group whose same field is "01".
                        if (!groupeS45G0100.ExistsGroupeDescendantContenantValeur("S45.G01.05", rubrique.Numero, "01", message, null, action))
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        
            #endregion
        }
        #endregion

        #region Classe de controle CCH 12
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
				: base(rubrique)
            {
            }

            #region CCH10 - Présence unique des motifs de suspension
            /// <summary> Controle CCH10 </summary>
            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            /// <summary>gravité 1</summary>
            internal override int Gravite
            {
                get { return 1; }
            }

            /// <summary>indice 2</summary>
            protected override int Indice
            {
                get { return 2; }
            }
            
            /// <summary> Le controle effectue le test suivant : un même motif ne peut apparaître que dans un seul groupe S45.G01.05</summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur)) //SSENES
                {
                    RubriqueGroupe groupeS45G0100 = rubrique.FindAncetre("S45.G01.00");
                    // The list includes the group of the current rubrique itself.
                    List<RubriqueGroupe> result = groupeS45G0100.FindGroupesDescendantsContenantValeur("S45.G01.05", rubrique.Numero, valeur, message, null, action);
                    // More than one match means the same value appears in another group; exactly
                    // one match is the current group.
                    if (result.Count > 1)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        
            #endregion
        }
        #endregion
        }
}
