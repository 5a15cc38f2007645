namespace Valdera.Kernel.DateTime {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public sealed class VallaraDateTimeStrings:VallaraDateTimeStringsBase {

        /// <summary>
        ///   Looks up a localized string similar to D.
        /// </summary>
        new public static string DateFormat {
            get {
                return VallaraDateTimeStringsBase.DateFormat;
            }
        }
    }
}
