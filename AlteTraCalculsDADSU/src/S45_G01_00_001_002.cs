using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary> Controle sur Date effective retour au travail </summary>
    [Serializable]
    public class S45_G01_00_001_002 : SxxDonnee
    {
        #region Constructeurs

        /// <summary> Constructeur de la rubrique</summary>
        /// <param name="parent">le groupe parent de la rubrique</param>
        /// <param name="element">XmlElement : noeud XML contenant la définition de l'objet (SxxDonnee) à créer.</param>
        public S45_G01_00_001_002(SxxGroupe parent, XmlElement element)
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

            #region CCH10 - Date effective retour >= Date de retour prévue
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

            /// <summary>indice 1</summary>
            protected override int Indice
            {
                get { return 1; }
            }
            
            /// <summary> Le controle effectue le test suivant : la date effective de retour ne doit pas précéder la date de retour prévue</summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // An empty or unreadable date passes; the check needs both dates to be present.
                DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                //si la date est correcte
                if (date.HasValue)
                {
                    DateTime? dateRetour = rubrique.FindValeurDonneeSoeur_AsDateTime("S45.G01.00.001.001", message, null, action);
                    //si la date de retour prévue est renseignée
                    if (dateRetour.HasValue)
                    {
                        //et que la date de reprise soit inférieure à la date de reprise prévue
                        if (date < dateRetour)
                        {
                            // A return earlier than the planned date is an error; the same day is
                            // accepted.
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
    }
}
