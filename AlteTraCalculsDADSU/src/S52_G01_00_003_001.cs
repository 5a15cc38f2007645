/*
 * Data rubrique that registers one control, CCH11 (code CCH-11, gravity 1, index 1), at
 * construction; its Validation returns true for every value, so it never produces an error.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S52_G01_00_003_001 : SxxDonnee
    {
        public S52_G01_00_003_001(SxxGroupe parent, XmlElement element) : base(parent, element) 
        {
            // Being in Controles puts it in the sorted run of SxxDonnee's specific-control step.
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
                return true;
            }
        }
    }
}
