namespace Eai.Products.Welvirix.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eai.Products.Welvirix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap AboutBackgroundImage {
            get {
                object obj = ResourceManager.GetObject("AboutBackgroundImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }

        internal static string FullApplicationName {
            get {
                return ResourceManager.GetString("FullApplicationName", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap Ico_Assist_Config {
            get {
                object obj = ResourceManager.GetObject("Ico_Assist_Config", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap InfoWizard {
            get {
                object obj = ResourceManager.GetObject("InfoWizard", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LabelCopyright {
            get {
                return ResourceManager.GetString("LabelCopyright", resourceCulture);
            }
        }
        
        internal static string NomEbcisImageFiller {
            get {
                return ResourceManager.GetString("NomEbcisImageFiller", resourceCulture);
            }
        }
        
        internal static string NomEbicsImageBandeau {
            get {
                return ResourceManager.GetString("NomEbicsImageBandeau", resourceCulture);
            }
        }
        
        internal static string NomEbicsImageLogo {
            get {
                return ResourceManager.GetString("NomEbicsImageLogo", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon Pilote {
            get {
                object obj = ResourceManager.GetObject("Pilote", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap SplashSage {
            get {
                object obj = ResourceManager.GetObject("SplashSage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ToasterBackground {
            get {
                object obj = ResourceManager.GetObject("ToasterBackground", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ToasterPanelBackground {
            get {
                object obj = ResourceManager.GetObject("ToasterPanelBackground", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap WizardSmallImage {
            get {
                object obj = ResourceManager.GetObject("WizardSmallImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
