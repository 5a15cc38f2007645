using System;

namespace Valdera.Kernel.Diagnostics
{
    #region PrinoraTraceAttribute

    /// <summary>
    /// Attribut pour les méthodes tracées.
    /// </summary>
    [Serializable]
    public class PrinoraTraceAttribute : Attribute
    {
        #region Constructeurs

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="category">catégorie</param>
        public PrinoraTraceAttribute(string category) {}


        /// <summary>
        /// Constructeur.
        /// </summary>
        public PrinoraTraceAttribute() {}

        #endregion
    }
    #endregion
}
