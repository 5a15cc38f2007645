namespace Eai.Products.Welvirix {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EaiProductsWelvirixStringsBase {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal EaiProductsWelvirixStringsBase() {
        }

        /// <summary>
        ///   Retourne l'instance ResourceManager, mise en cache, utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eai.Products.Welvirix.EaiProductsWelvirixStringsBase", typeof(EaiProductsWelvirixStringsBase).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AuthorizationPortalArchiveName {
            get {
                return ResourceManager.GetString("AuthorizationPortalArchiveName", resourceCulture);
            }
        }

        internal static string AuthorizationPortalName {
            get {
                return ResourceManager.GetString("AuthorizationPortalName", resourceCulture);
            }
        }

        internal static string AuthorizedBySageStatus {
            get {
                return ResourceManager.GetString("AuthorizedBySageStatus", resourceCulture);
            }
        }

        internal static string BankingAuthorizedBySageMessage {
            get {
                return ResourceManager.GetString("BankingAuthorizedBySageMessage", resourceCulture);
            }
        }

        internal static string BankingReceivedBySageProductMessage {
            get {
                return ResourceManager.GetString("BankingReceivedBySageProductMessage", resourceCulture);
            }
        }

        internal static string BankingRejectedBySageMessage {
            get {
                return ResourceManager.GetString("BankingRejectedBySageMessage", resourceCulture);
            }
        }

        internal static string ConnectionTestProductFailed {
            get {
                return ResourceManager.GetString("ConnectionTestProductFailed", resourceCulture);
            }
        }

        internal static string DeclarationAuthorizedBySageMessage {
            get {
                return ResourceManager.GetString("DeclarationAuthorizedBySageMessage", resourceCulture);
            }
        }

        internal static string DeclarationReceivedBySageProductMessage {
            get {
                return ResourceManager.GetString("DeclarationReceivedBySageProductMessage", resourceCulture);
            }
        }

        internal static string DeclarationRejectedBySageMessage {
            get {
                return ResourceManager.GetString("DeclarationRejectedBySageMessage", resourceCulture);
            }
        }

        internal static string ErrorDataOpen {
            get {
                return ResourceManager.GetString("ErrorDataOpen", resourceCulture);
            }
        }

        internal static string ErrorDataTranslate {
            get {
                return ResourceManager.GetString("ErrorDataTranslate", resourceCulture);
            }
        }

        internal static string ErrorDucsTestMessage {
            get {
                return ResourceManager.GetString("ErrorDucsTestMessage", resourceCulture);
            }
        }

        internal static string ReceivedBySageProductStatus {
            get {
                return ResourceManager.GetString("ReceivedBySageProductStatus", resourceCulture);
            }
        }

        internal static string RejectedBySageStatus {
            get {
                return ResourceManager.GetString("RejectedBySageStatus", resourceCulture);
            }
        }

        internal static string SageSendErrorStatus {
            get {
                return ResourceManager.GetString("SageSendErrorStatus", resourceCulture);
            }
        }
    }
}
