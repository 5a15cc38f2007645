using System;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using System.Text.RegularExpressions;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_15_001 : SxxDonnee
    {
        public S48_G55_15_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
        }


        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            { }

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
                // Empty values pass this control.
                if (!string.IsNullOrEmpty(valeur))
                {
                    // The pattern is anchored and case-sensitive: "C1234" is checked, while
                    // "c1234", "C123" or "C12345" skip the check and pass.
                    Regex r = new Regex("^C[0-9]{4}$");
                    if (r.IsMatch(valeur))
                    {
                        RubriqueGroupe S40G01 = rubrique.FindAncetre("S40.G01.00");
                        if (S40G01 != null)
                        {
                            string type = S40G01.FindValeurDonneeDescendant_AsString("S40.G10.05.015.002", message, rubrique, action);
                            // An empty, missing or any other code fails; for example, "C1234" with
                            // a code of "03" is rejected. With no S40.G01.00 ancestor the value
                            // passes.
                            if (string.IsNullOrEmpty(type) || (type != "01" && type != "02"))
                            {
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }
    }
}
