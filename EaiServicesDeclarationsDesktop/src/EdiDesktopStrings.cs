namespace Eai.Services.Declarations.Desktop {
    /// <summary>
    /// This class adds formatting wrappers with the same names as the base properties. Inside this
    /// class, the wrappers hide the base members, so each one names EdiDesktopStringsBase
    /// explicitly to reach the raw template rather than calling itself.
    /// </summary>
    internal sealed class EdiDesktopStrings : EdiDesktopStringsBase {
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette opération est irréversible. Voulez-vous vraiment supprimer {0} déclaration(s) ?.
        /// </summary>
        internal static string DeleteDeclarationMessage(int valeur) {
            // The placeholder is formatted with CurrentUICulture, not with the Culture override.
            // If Culture is set to a different language, the template comes from one culture while
            // the number formatting follows the other. string.Format throws ArgumentNullException
            // if the key is missing and the template comes back null.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeleteDeclarationMessage, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations DUCS associées aux déclarations suivantes : {0} vont également être supprimées. Cette opération est irréversible.Voulez-vous continuer ?.
        /// </summary>
        internal static string DeleteDeclarationDucsMessage(int valeur) {
            // The integer fills the single {0} slot. An extra placeholder such as {1} in a
            // translated template would throw FormatException here.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeleteDeclarationDucsMessage, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations suivantes ne seront pas archivées car leur date de création est postérieure à la date du jour ({0}).
        ///
        ///Voulez-vous forcer l&apos;archivage de ces déclarations ?.
        /// </summary>
        internal static string ArchiveDeclarationMessage(int valeur) {
            // The value is inserted where the template shows the date in parentheses. It is passed
            // as an int, so it appears as a plain number formatted with CurrentUICulture.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.ArchiveDeclarationMessage, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations suivantes ne seront pas sauvegardées car leur date de création est postérieure à la date du jour ({0}).
        ///Voulez-vous forcer la sauvegarde de ces déclarations ?.
        /// </summary>
        internal static string SaveDeclarationMessage(int valeur) {
            // This follows the same pattern as ArchiveDeclarationMessage: one int in {0},
            // formatted with CurrentUICulture.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.SaveDeclarationMessage, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} déclarations at été chargées avec succés..
        /// </summary>
        internal static string DeclarationRestoreOk(int valeur) {
            // For example, a value of 12 gives "12 déclarations at été chargées avec succés.".
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeclarationRestoreOk, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune déclaration ne correspond au document demandé dans le fichier EDI (Numéro normalisé {0}).
        ///.
        /// </summary>
        internal static string DeclarationNotFound(string valeur) {
            // The string is inserted as given. A null value produces an empty slot rather than an
            // exception.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeclarationNotFound, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le ficher a été généré dans le mode indirect. La confrontation de ce fichier ne peut pas se faire depuis la version de bureau..
        /// </summary>
        internal static string ErrorImportToIndirect(string valeur) {
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.ErrorImportToIndirect, valeur);
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le fichier demandé par votre administrateur a bien été importé, veuillez supprimer la partie des données {0} dans votre navigateur..
        /// </summary>
        internal static string SaveInfoDelete(string valeur) {
            // The argument replaces {0} as given, so a null value leaves the slot empty.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, EdiDesktopStringsBase.SaveInfoDelete, valeur);
        }
    }
}
