namespace Eai.Services.Declarations.Desktop {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EdiTvaResourceStr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EdiTvaResourceStr() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eai.Services.Declarations.Desktop.EdiTvaResourceStr", typeof(EdiTvaResourceStr).Assembly);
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
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La fermeture de l&apos;Editeur TVA Déclarative a été demandée.
        ///
        ///Cliquez sur OUI pour confirmer votre demande.
        ///Cliquez sur NON pour annuler la fermeture et poursuivre le remplissage  du formulaire.. 
        /// </summary>
        internal static string AlertCloseCaption {
            get {
                return ResourceManager.GetString("AlertCloseCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention : Une demande de fermeture de l&apos;Editeur TVA Déclarative a été effectuée.
        ///
        ///Cliquez sur OUI pour confirmer votre demande.
        ///Cliquez sur NON pour annuler la fermeture et poursuivre le remplissage du formulaire.. 
        /// </summary>
        internal static string AlertCloseMessage {
            get {
                return ResourceManager.GetString("AlertCloseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Août.
        /// </summary>
        internal static string Aout {
            get {
                return ResourceManager.GetString("Aout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avril.
        /// </summary>
        internal static string Avril {
            get {
                return ResourceManager.GetString("Avril", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chèque.
        /// </summary>
        internal static string Cheque {
            get {
                return ResourceManager.GetString("Cheque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Décembre.
        /// </summary>
        internal static string Decembre {
            get {
                return ResourceManager.GetString("Decembre", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Editeur TVA déclarative.
        /// </summary>
        internal static string EditorName {
            get {
                return ResourceManager.GetString("EditorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Espèce.
        /// </summary>
        internal static string Espece {
            get {
                return ResourceManager.GetString("Espece", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Février.
        /// </summary>
        internal static string Fevrier {
            get {
                return ResourceManager.GetString("Fevrier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Janvier.
        /// </summary>
        internal static string Janvier {
            get {
                return ResourceManager.GetString("Janvier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Juillet.
        /// </summary>
        internal static string Juillet {
            get {
                return ResourceManager.GetString("Juillet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Juin.
        /// </summary>
        internal static string Juin {
            get {
                return ResourceManager.GetString("Juin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mai.
        /// </summary>
        internal static string Mai {
            get {
                return ResourceManager.GetString("Mai", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mars.
        /// </summary>
        internal static string Mars {
            get {
                return ResourceManager.GetString("Mars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Novembre.
        /// </summary>
        internal static string Novembre {
            get {
                return ResourceManager.GetString("Novembre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Octobre.
        /// </summary>
        internal static string Octobre {
            get {
                return ResourceManager.GetString("Octobre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période.
        /// </summary>
        internal static string Periode {
            get {
                return ResourceManager.GetString("Periode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prélèvement.
        /// </summary>
        internal static string Prelevement {
            get {
                return ResourceManager.GetString("Prelevement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélection de la déclaration.
        /// </summary>
        internal static string SelectTypology {
            get {
                return ResourceManager.GetString("SelectTypology", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Septembre.
        /// </summary>
        internal static string Septembre {
            get {
                return ResourceManager.GetString("Septembre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Editeur TVA Déclarative.
        /// </summary>
        internal static string TooltipBar {
            get {
                return ResourceManager.GetString("TooltipBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actualiser les calculs de la déclaration.
        /// </summary>
        internal static string TooltipRefresh {
            get {
                return ResourceManager.GetString("TooltipRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Complément remise à zéro.
        /// </summary>
        internal static string TooltipReset {
            get {
                return ResourceManager.GetString("TooltipReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Formulaire validé.
        /// </summary>
        internal static string TooltipSave {
            get {
                return ResourceManager.GetString("TooltipSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remboursement de demi-TVA.
        /// </summary>
        internal static string TypologyT1 {
            get {
                return ResourceManager.GetString("TypologyT1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sortie du dispositif du &quot;Taux Réduit Privilégié&quot; (TRP).
        /// </summary>
        internal static string TypologyT2 {
            get {
                return ResourceManager.GetString("TypologyT2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Indemnisation des industries du livre, de la musique et du cinéma.
        /// </summary>
        internal static string TypologyT3 {
            get {
                return ResourceManager.GetString("TypologyT3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Régime particulier de présentation des demandes de remboursements de TVA.
        /// </summary>
        internal static string TypologyT4 {
            get {
                return ResourceManager.GetString("TypologyT4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Virement.
        /// </summary>
        internal static string Virement {
            get {
                return ResourceManager.GetString("Virement", resourceCulture);
            }
        }
    }
}
