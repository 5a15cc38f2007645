/*
 * Gives a declaration object whose only input is a specification version, so the technical
 * specification can be browsed. The constructor sets only that version, and each override shown
 * returns a fixed value or does nothing.
 */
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
            get { return PeriodiciteDADSU_Cahier.Annuelle; }
        }

        // A view of the technical specification alone: it holds no declaration, so it has no
        // period, builds no declaration tree and loads or saves no data.

        public override DateTime DebutPeriode
        {
            // MinValue here and MaxValue for the end give a period that spans every representable
            // date, so no date falls outside it.
            get { return DateTime.MinValue; }
        }

        public override DateTime FinPeriode
        {
            get { return DateTime.MaxValue; }
        }

        public override TypeDeclarationDADSU_Cahier TypeDeclaration
        {
            // A fixed normal, complete, annual setting is reported because there is no real
            // declaration to take these values from.
            get { return TypeDeclarationDADSU_Cahier.Normale; }
        }

        public override MessageDADSU_Cahier MessageInitial
        {
            get { return MessageDADSU_Cahier.Complete; }
        }

        protected override void GenereNoeudsDADSU(SxxGroupe noeud) { }

        protected override void ChargerDonnees(MessageDADSU_Cahier message) { }

        public override void SauvegarderDonnees(MessageDADSU_Cahier message) { }

        /// <summary>
        /// Only the version is stored, and it decides which specification is shown.
        /// </summary>
        public DADSUCahierTechnique(VersionDADSU_Cahier version)
        {
            Version = version;
        }
        #endregion
    }
}
