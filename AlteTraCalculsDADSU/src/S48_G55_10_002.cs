using System;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_10_002 : SxxDonnee
    {
        public S48_G55_10_002(SxxGroupe parent, XmlElement element)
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

            /// <summary>
            /// Passes when the value or the leave start yields null, or when no S48.G55.00 ancestor
            /// exists; only a strictly earlier date fails.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (dateFin != null)
                {
                    RubriqueGroupe S48G55_00 = rubrique.FindAncetre("S48.G55.00");
                    if (S48G55_00 != null)
                    {
                        DateTime? dateDebut = S48G55_00.FindValeurDonneeDescendant_AsDateTime("S48.G55.00.002.001", message, null, action);
                        if (dateDebut != null)
                        {
                            // Example: with a leave starting on the 5th, a value of the 4th fails
                            // and the 5th passes. The sibling S48.G55.10.003 compares its own date
                            // against this one, which gives the chain leave start <= this date <=
                            // that date.
                            if (dateFin < dateDebut)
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
