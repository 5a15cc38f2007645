using System;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// Assertion helper for the meta model.
    /// </summary>
    public class MetaDebug
    {
        /// <summary>
        /// The private constructor leaves only the static Assert for use.
        /// </summary>
        private MetaDebug()
        {
        }

        /// <summary>
        /// Unlike Debug.Assert, this check stays active in release builds and throws
        /// ApplicationException instead of showing a dialog.
        /// </summary>
        public static void Assert(bool expr)
        {
            if (! expr)
            {
                throw new System.ApplicationException("Assertion failed");
            }
        }
    }
}
