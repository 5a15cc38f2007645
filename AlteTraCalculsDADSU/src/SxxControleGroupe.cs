namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using AlteTra.CalculsDADSU.Donnees;
    using AlteTra.CalculsDADSU.Main;

    /// <summary>
    /// Contrôle sur un groupe.
    /// </summary>
    [Serializable]
    internal abstract class SxxControleGroupe : SxxControle
    {
        #region Méthodes d'instance

        /// <summary>
        /// Constructeur standard d'une instance de la classe <see cref="SxxControleGroupe"/>.
        /// </summary>
        /// <param name="rubrique">la rubrique à contrôler.</param>
        internal SxxControleGroupe(SxxGroupe rubrique) : base(rubrique) { }

        /// <summary>
        /// Appelle la validation du contrôle.
        /// </summary>
        /// <param name="rubriqueErreur">[OUT]la rubrique en erreur (null si pas d'erreur).</param>
        /// <param name="rubrique">la rubrique à contrôler en cohérence avec le contrôle.</param>
        /// <param name="message">le message de la DADS-U à prendre en compte.</param>
        /// <returns>true si contrôle passé avec succès, false sinon.</returns>
        internal bool Valide(ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            // The split flag is derived from the declaration for this message, and the action is
            // always Controle here, so callers cannot choose either value.
            return this.Validation(ref rubriqueErreur, rubrique, message, SxxBase.Action.Controle, rubrique.Dadsu.PourEclatement(message));
        }

        /// <summary>
        /// Implementations return false and set rubriqueErreur to report a failure; on success
        /// rubriqueErreur is left as passed in.
        /// </summary>
        protected abstract bool Validation(ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement);

        #endregion Méthodes d'instance
    }
}
