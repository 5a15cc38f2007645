using System;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.SourceTxt.Donnees
{
    /// <summary>
    /// Rubrique de donnée.
    /// </summary>
    public class RubriqueDonneeTxt : RubriqueDonnee
    {
        #region Propriétés membres

        /// <summary>
        /// Raw text line this field is loaded from and saved back to; may be null, in which case
        /// Load and Save leave the value untouched.
        /// </summary>
        private DADSUTxt.LigneDADSU _rubriqueStockee;

        #endregion
        #region Constructeurs

        /// <summary>
        /// Constructeur de RubriqueDonnee.
        /// </summary>
        /// <param name="rubriqueStockee">Ligne DADSU Txt.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="rubriqueCahierTechnique">RubriqueCahierTechnique.</param>
        public RubriqueDonneeTxt(
            DADSUTxt.LigneDADSU rubriqueStockee,
            RubriqueGroupe parent, 
            SxxBase rubriqueCahierTechnique) : base(parent, rubriqueCahierTechnique)   
        {
            _rubriqueStockee = rubriqueStockee;
        }

        #endregion
        #region Méthodes

        /// <summary>
        /// Always accepts: text-backed data carries no checks of its own here, so every control
        /// list and severity passed in is ignored.
        /// </summary>
        internal override bool Validation(
            List<ControleGenerique> controlesGeneriques,
            List<Int32> gravites,
            MessageDADSU_Cahier message)
        {
            return true;
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Charge la valeur de la donnée brute.
        /// </summary>
        protected void LoadValeur()
        {
            // A null stored line keeps the current Valeur rather than clearing it.
            if (null != _rubriqueStockee)
                this.Valeur = _rubriqueStockee.Valeur;
        }

        /// <summary>
        /// Sauvegarde la valeur de la donnée brute.
        /// </summary>
        protected void SaveValeur()
        {
            // Writes back into the shared line object, so the change is visible to anything else
            // holding that line.
            if (null != _rubriqueStockee)
                _rubriqueStockee.Valeur = this.Valeur;
        }

        #endregion

        // Service
        #region Service public

        /// <summary>
        /// Chargement depuis les données brutes.
        /// </summary>
        public void Load()
        {
            // Load and Save only move Valeur; no validation runs on either path.
            LoadValeur();
        }

        /// <summary>
        /// Sauvegarde vers les données brutes.
        /// </summary>
        public void Save()
        {
            SaveValeur();
        }

        #endregion
    }
}
