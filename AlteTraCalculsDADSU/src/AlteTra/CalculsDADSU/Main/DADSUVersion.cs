/*
 * Holds the library's current version constants; CurrentVersion is parsed from the string constant
 * when the type initialises, and the assembly-info form appends ".*" to it.
 */
using System;


namespace AlteTra.CalculsDADSU.Main
{
    public static class DADSUVersion
    {
        public const String CurrentVersionAsString = "1.06.0000";
        public const String CurrentCommentaire = "Dll d'éclatement DADSU V01X06.";
        public const String CurrentVersionForAssemblyInfo = CurrentVersionAsString + ".*";
        public static Version CurrentVersion = new Version(CurrentVersionAsString);
        public static VersionDADSU_Cahier CurrentCahierVersion = VersionDADSU_Cahier.V01X06;
        
    }
}
