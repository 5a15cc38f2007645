namespace AlteTra.CalculsDADSU.VueCahierTechnique
{
    using System;

    using AlteTra.CalculsDADSU.Cahier;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    public class DADSUCahierTechnique : DADSUBase
    {
        #region DADSUBase Members

        public override PeriodiciteDADSU_Cahier Periodicite
        {
            // The period is fixed as annual regardless of the version passed in, so every instance
            // of this view reports an annual declaration.
            get { return PeriodiciteDADSU_Cahier.Annuelle; }
        }

        /// <summary>
        /// The version is the only state set here; the period is not stored.
        /// </summary>
        public DADSUCahierTechnique(VersionDADSU_Cahier version)
        {
            Version = version;
        }
        #endregion
    }
}
