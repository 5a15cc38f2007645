/*
 * Wraps an establishment group of the declaration as a fiche, reading its NIC and company name
 * from fixed rubric numbers through GetValeur and using the name as its label.
 */
using System;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Fiches
{
    [Serializable]
    public class FEtablissement : FAncetre
    {
        public FEtablissement(DADSUBase dadsu, Donnees.RubriqueGroupe groupe)
            : base(dadsu, groupe)
        { }

        public string Nic => GetValeur("S80.G01.00.001.002");

        public string RaisonSociale => GetValeur("S80.G01.00.002");

        public override string Label => RaisonSociale;
    }
}
