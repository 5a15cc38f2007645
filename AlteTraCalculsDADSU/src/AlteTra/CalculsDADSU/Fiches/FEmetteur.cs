/*
 * Wraps a record group as the issuer sheet, whose company name is read from the owning declaration
 * rather than from the group.
 */
namespace AlteTra.CalculsDADSU.Fiches
{
    using System;

    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    [Serializable]
    public class FEmetteur : FAncetre
    {
        public FEmetteur(DADSUBase dadsu, RubriqueGroupe groupe)
            : base(dadsu, groupe)
        {
        }

        public string RaisonSociale
        {
            get { return Dadsu.RaisonSocialeEmetteur; }
        }

        /// <summary>
        /// The issuer sheet has no label of its own, so null is returned.
        /// </summary>
        public override string Label
        {
            get { return null; }
        }

    }
}
