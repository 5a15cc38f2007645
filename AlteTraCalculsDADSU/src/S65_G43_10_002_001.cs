/*
 * Validates an amount whose expected value depends on two sibling fields. When S65.G43.10.001 is
 * "10" and S65.G43.10.005 is "03", the amount must be exactly zero; in every other case it must be
 * present and non-zero. A single CCH control of gravity 1 and Indice 1 carries this rule.
 */
using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_002_001 : SxxDonnee
    {
        public S65_G43_10_002_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #region Controles
        #region CCH
        #region CCH11
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }

            protected override bool Validation(
                String valeur,
                ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique,
                MessageDADSU_Cahier message,
                SxxBase.Action action,
                Boolean pourEclatement)
            {
                // The string is converted first, and a null result fails in both branches below.
                Decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                Boolean condition = false;

                // S65.G43.10.001
                // Code type de rupture
                // type 10
                String codeTS65G4310001 =
                    rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.001" ,
                    message ,
                    null ,
                    action);
                // S65.G43.10.005 is read only when the type code is "10"; any other type code
                // leaves condition false.
                if (codeTS65G4310001 == "10")
                {
                    // S65.G43.10.005
                    // type = 03
                    String codeTS65G4310005 =
                    rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.005",
                    message ,
                    null ,
                    action);
                    if (codeTS65G4310005 == "03")
                    {
                        condition = true;
                    }
                }

                if (condition)
                {
                    // Zero is required here: "0" passes, while "12.50" or a null amount fails.
                    if (montant == null || montant != 0)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                else
                {
                    // Outside that case zero is refused: with S65.G43.10.001 at "20", "0" fails
                    // and "150" passes.
                    if (montant == null || montant == 0)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion CCH11
        #endregion CCH
        #endregion Controles
    }
}
