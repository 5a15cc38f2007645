using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S85_G91_00_006 : SxxDonnee
    {
        public S85_G91_00_006(SxxGroupe parent, XmlElement element) : base(parent, element) 
        {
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
                // A non-empty value passes without reading the sibling.
                if (string.IsNullOrEmpty(valeur))
                {
                    string valeurSoeur = rubrique.FindValeurDonneeSoeur_AsString("S85.G91.00.002.001", message, null, action);
                    // The exact match on "05" is the only trigger; the error uses the generic
                    // mandatory-value code and message.
                    if (valeurSoeur == "05")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
