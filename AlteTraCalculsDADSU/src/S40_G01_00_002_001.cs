using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G01_00_002_001 : SxxDonnee
    {
        public S40_G01_00_002_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH13(this));
        }

        /// <summary>
        /// As for S40.G01.00.001, the new value is recorded on the S40.G01.00 ancestor under this
        /// item's number, and nothing happens without one.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
            if (activite != null)
            {
                activite.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                //Si la raison = 97
                if (valeur == "097" && message != MessageDADSU_Cahier.AttestationEmployeur)
                {
                    RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
                    if( activite != null )
                    {
                        RubriqueGroupe activitePrecedente = null;
                        // Activities are scanned in the order returned from the parent, keeping
                        // the one just before the current activity.
                        List<RubriqueGroupe> activites = activite.Parent.FindGroupesDescendants("S40.G01.00", message, null, action);
                        foreach (RubriqueGroupe item in activites)
                        {
                            //Si l'activité courant est trouvée, sortir de la boucle
                            if( item == activite )
                            {
                                // If the current activity is first, activitePrecedente stays null
                                // and the check passes. If the current activity is not in the list
                                // at all, the last activity is used.
                                break;
                            }
                            activitePrecedente = item;
                        }

                        if( activitePrecedente != null )
                        {
                            string motif = activitePrecedente.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubrique, action);
                            if (motif == "098")
                            {
                                //Le nico Bis de l'activité courant doit être 02
                                //ET
                                //Le nico Bis de l'activité précédente doit être 02
                                string nico = activite.FindValeurDonneeDescendant_AsString("S40.G10.00.008.002", message, rubrique, action);
                                string nicoPrecedent = activitePrecedente.FindValeurDonneeDescendant_AsString("S40.G10.00.008.002", message, rubrique, action);
                                if (nico != "02" || nicoPrecedent != "02")
                                {
                                    //Erreur sinon
                                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                            }
                        }
                    }
                }
                
                rubriqueErreur = null;
                return true;
            }
        }

        /// <summary>
        /// Any other reason passes. For 111 or 113, the check fails only when S40.G10.00.005 is
        /// non-empty and its first character is 4; for example, a code 41 fails and 31 passes.
        /// </summary>
        [Serializable]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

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
                get { return 3; }
            }

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                //Si la raison = 111 ou 113
                if (valeur == "111" || valeur == "113")
                {
                    RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
                    if (activite != null)
                    {
                        string code = activite.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
                        // The emptiness test guards the first-character read, which would
                        // otherwise throw on an empty string.
                        if (!string.IsNullOrEmpty(code) && code[0] == '4')
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                rubriqueErreur = null;
                return true;
            }
        }
    }
}
