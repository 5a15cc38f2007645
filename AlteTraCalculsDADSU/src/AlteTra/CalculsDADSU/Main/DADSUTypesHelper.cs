/*
 * Converts cahier version enum values to and from their names, so a version can be stored as text
 * and read back.
 */
using System;

namespace AlteTra.CalculsDADSU.Main
{
    public static class DADSUTypesHelper
    {
        #region CS2D

        public static string VersionToString(VersionDADSU_Cahier value)
        {
            return value.ToString();
        }
        /// <summary>
        /// Matching against each enum name is exact and case-sensitive; null, empty or unknown
        /// input falls back to DADSUVersion.CurrentCahierVersion instead of throwing.
        /// </summary>
        public static VersionDADSU_Cahier StringToVersion(string value)
        {
            foreach (VersionDADSU_Cahier version in Enum.GetValues(typeof(VersionDADSU_Cahier)))
            {
                if (version.ToString() == value)
                    return version;
            }
            return DADSUVersion.CurrentCahierVersion;
        }

        #endregion
    }
}
