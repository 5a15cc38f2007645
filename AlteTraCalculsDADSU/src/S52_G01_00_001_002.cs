/*
 * Data rubrique whose one control, CCH11 (code CCH-11), requires its date, when one is present, to
 * be strictly later than the date in sibling rubrique S52.G01.00.001.001.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S52_G01_00_001_002 : SxxDonnee
    {
        public S52_G01_00_001_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Registering it here makes SxxDonnee run it after the generic checks, on the value
            // already normalized by ValeurPourFichier.
            this.Controles.Add(new CCH11(this));
        }

        [Serializable()]
        private class CCH11 : SxxControleDonnee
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

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                DateTime? valeurDate = DADSUDateHelper.StringToNullableDateTime(valeur);
                // When no date comes out of the value, or the sibling yields no date, the control
                // passes; only two present dates are compared.
                if (valeurDate.HasValue)
                {
                    DateTime? valeurSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S52.G01.00.001.001", message, null, action);
                    if (valeurSoeur.HasValue)
                    {
                        // Equal dates fail too: when both dates fall on the same day, the control
                        // returns false with its default CodeErreur.
                        if (valeurDate <= valeurSoeur)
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
