namespace Valdaza.Kernel.Core.CoreStrings {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ValdazaCoreStringsBase {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static object internalSyncObject;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ValdazaCoreStringsBase() {
        }

        public static object InternalSyncObject {
            get {
                if (object.ReferenceEquals(internalSyncObject, null)) {
                    object temp = new object();
                    System.Threading.Interlocked.CompareExchange(ref internalSyncObject, temp, null);
                }
                return internalSyncObject;
            }
        }
        /// <summary>
        ///   Retourne l'instance de ResourceManager, mise en cache, utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    object syncObject = InternalSyncObject;
                    System.Threading.Monitor.Enter(syncObject);
                    try {
                        if (object.ReferenceEquals(resourceMan, null)) {
                            System.Threading.Interlocked.Exchange(ref resourceMan, new global::System.Resources.ResourceManager("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase", typeof(ValdazaCoreStringsBase).Assembly));
                        }
                    } finally {
                        System.Threading.Monitor.Exit(syncObject);
                    }
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error browser not support.
        /// </summary>
        internal static string BrowserNotSupport {
            get {
                return ResourceManager.GetString("BrowserNotSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cc:.
        /// </summary>
        internal static string Cc {
            get {
                return ResourceManager.GetString("Cc", resourceCulture);
            }
        }                
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Failed to send the e-mail..
        /// </summary>
        internal static string EmailFail {
            get {
                return ResourceManager.GetString("EmailFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à false.
        /// </summary>
        internal static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à False.
        /// </summary>
        public static string FalseS {
            get {
                return ResourceManager.GetString("FalseS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format: .
        /// </summary>
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From: .
        /// </summary>
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Icc:.
        /// </summary>
        internal static string ICc {
            get {
                return ResourceManager.GetString("ICc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid e-mail: .
        /// </summary>
        internal static string InvalidEmail {
            get {
                return ResourceManager.GetString("InvalidEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Layout: .
        /// </summary>
        internal static string Layout {
            get {
                return ResourceManager.GetString("Layout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name: .
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à No recipient!.
        /// </summary>
        internal static string NoRecipient {
            get {
                return ResourceManager.GetString("NoRecipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à not available.
        /// </summary>
        internal static string NotAvaible {
            get {
                return ResourceManager.GetString("NotAvaible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Others: .
        /// </summary>
        internal static string Others {
            get {
                return ResourceManager.GetString("Others", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progress [{0}%]....
        /// </summary>
        public static string ProgressBarMessage {
            get {
                return ResourceManager.GetString("ProgressBarMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Table format: .
        /// </summary>
        internal static string TableFormat {
            get {
                return ResourceManager.GetString("TableFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Table look: .
        /// </summary>
        internal static string TableLook {
            get {
                return ResourceManager.GetString("TableLook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Table size: .
        /// </summary>
        internal static string TableSize {
            get {
                return ResourceManager.GetString("TableSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text color: .
        /// </summary>
        internal static string TextColor {
            get {
                return ResourceManager.GetString("TextColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line through.
        /// </summary>
        public static string TextDecorationLineThrough
        {
            get
            {
                return ResourceManager.GetString("TextDecorationLineThrough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string TextDecorationNone
        {
            get
            {
                return ResourceManager.GetString("TextDecorationNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Underline.
        /// </summary>
        public static string TextDecorationUnderline
        {
            get
            {
                return ResourceManager.GetString("TextDecorationUnderline", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à To:.
        /// </summary>
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à true.
        /// </summary>
        internal static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à True.
        /// </summary>
        public static string TrueS {
            get {
                return ResourceManager.GetString("TrueS", resourceCulture);
            }
        }

    }
}
