/*
 * Wraps a declaration group as a form whose label is the company name read from item
 * S20.G01.00.002 through the inherited GetValeur.
 */
using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Fiches
{
    [Serializable]
    public class FDeclaration : FAncetre
    {
        public FDeclaration(DADSUBase dadsu, RubriqueGroupe groupe)
            : base(dadsu, groupe)
        {
        }

        public string RaisonSociale
        {
            get { return GetValeur("S20.G01.00.002"); }
        }

        public override string Label
        {
            get
            {
                return RaisonSociale;
            }
        }
    }
}
