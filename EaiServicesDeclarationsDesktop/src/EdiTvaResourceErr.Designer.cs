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
    internal class EdiTvaResourceErr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EdiTvaResourceErr() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eai.Services.Declarations.Desktop.EdiTvaResourceErr", typeof(EdiTvaResourceErr).Assembly);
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
        ///   Recherche une chaîne localisée semblable à Dans la ligne &quot;dateCreation&quot; de l&apos;annexe 3915 , le format de la date de création de la demande doit être de la forme &quot;AAAA-MM-JJ&quot;.
        /// </summary>
        internal static string BadDateFormat3915 {
            get {
                return ResourceManager.GetString("BadDateFormat3915", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nom du formulaire est incorrect.
        /// </summary>
        internal static string BadFormName {
            get {
                return ResourceManager.GetString("BadFormName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nombre de chiffres de l&apos;intracommunautaire ou du Siren est incorrect..
        /// </summary>
        internal static string BadIntracomSirentLength {
            get {
                return ResourceManager.GetString("BadIntracomSirentLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;identification du bénéficiaire ne correspond à aucun bénéficiaire existant dans votre paramétrage..
        /// </summary>
        internal static string BadPaymentId {
            get {
                return ResourceManager.GetString("BadPaymentId", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le mode de paiement ne correspond à aucun mode existant dans votre paramétrage..
        /// </summary>
        internal static string BadPaymentMode {
            get {
                return ResourceManager.GetString("BadPaymentMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le bloc &lt;Typologie&gt; du fichier de paramétrage est incorrect..
        /// </summary>
        internal static string BadTypology {
            get {
                return ResourceManager.GetString("BadTypology", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun RIB bancaire n&apos;a été renseigné pour le transfert du remboursement..
        /// </summary>
        internal static string Empty3915 {
            get {
                return ResourceManager.GetString("Empty3915", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les informations demandées pour ce formulaire n&apos;ont pas toutes été saisies..
        /// </summary>
        internal static string ErrAnnexe3310Saisie {
            get {
                return ResourceManager.GetString("ErrAnnexe3310Saisie", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pour pouvoir enregistrer, saisissez un montant . N&apos;oubliez pas d&apos;indiquer un RIB de l&apos;entreprise de la déclaration..
        /// </summary>
        internal static string ErrAucunMontantRembourser {
            get {
                return ResourceManager.GetString("ErrAucunMontantRembourser", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le compte devant être crédité est incomplet..
        /// </summary>
        internal static string ErrCompteRemboursementIncomplet {
            get {
                return ResourceManager.GetString("ErrCompteRemboursementIncomplet", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez saisir une date dans le champ &quot;Créances cédées au travers d&apos;un contrat signé le&quot;..
        /// </summary>
        internal static string ErrDateCession3519 {
            get {
                return ResourceManager.GetString("ErrDateCession3519", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez saisir une date dans le champ &quot;Date de création&quot;..
        /// </summary>
        internal static string ErrDateCreation3519 {
            get {
                return ResourceManager.GetString("ErrDateCreation3519", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à La déclaration de Notification (DN) s&apos;effectue au cours d&apos;une déclaration de Fin de groupe (FG).
        ///Votre dossier d&apos;entreprise indique que l&apos;entreprise est membre d&apos;un groupe financier.
        ///Complétez ou créez une déclaration de Fin de groupe (FG)..
        /// </summary>
        internal static string ErrDNincompatibleFG {
            get {
                return ResourceManager.GetString("ErrDNincompatibleFG", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les informations relatives à &quot;Demandeur du remboursement&quot; sont obligatoires..
        /// </summary>
        internal static string ErrInfoDemaneurObligatoire {
            get {
                return ResourceManager.GetString("ErrInfoDemaneurObligatoire", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un lieu devant être renseigné dans l&apos;information &quot;Lieu de dépôt de la demande de remboursement&quot;..
        /// </summary>
        internal static string ErrLieuDemandeRembObligatoire {
            get {
                return ResourceManager.GetString("ErrLieuDemandeRembObligatoire", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nombre d&apos;items de type chèque est incorrect..
        /// </summary>
        internal static string ErrNbItemCheque {
            get {
                return ResourceManager.GetString("ErrNbItemCheque", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nombre d&apos;items de type espèce est incorrect..
        /// </summary>
        internal static string ErrNbItemEspece {
            get {
                return ResourceManager.GetString("ErrNbItemEspece", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nombre d&apos;items de type prélèvement est incorrect..
        /// </summary>
        internal static string ErrNbItemPrelev {
            get {
                return ResourceManager.GetString("ErrNbItemPrelev", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nombre d&apos;items de type virement est incorrect..
        /// </summary>
        internal static string ErrNbItemVirement {
            get {
                return ResourceManager.GetString("ErrNbItemVirement", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue lors du chargement.
        ///Merci de vérifier que le controle &quot;Sage EDITVA Lib&quot; version 1.2 est bien installé..
        /// </summary>
        internal static string ErrorLoadingPdf {
            get {
                return ResourceManager.GetString("ErrorLoadingPdf", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreure est survenue durant la validation de la déclaration..
        /// </summary>
        internal static string ErrorOnValidate {
            get {
                return ResourceManager.GetString("ErrorOnValidate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à La saisie de ce formulaire est incorrecte.
        ///Veuillez vérifier toutes les zones de saisie..
        /// </summary>
        internal static string ErrorSaisieOgaInvalid {
            get {
                return ResourceManager.GetString("ErrorSaisieOgaInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le RIB saisi pour le remboursement est incorrect..
        /// </summary>
        internal static string ErrRibRembNotValid {
            get {
                return ResourceManager.GetString("ErrRibRembNotValid", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le RIB est incorrect..
        /// </summary>
        internal static string RibNotValid {
            get {
                return ResourceManager.GetString("RibNotValid", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue.
        ///Veuillez contacter votre service support, s&apos;il vous plait..
        /// </summary>
        internal static string UnknowError {
            get {
                return ResourceManager.GetString("UnknowError", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rappel : le formulaire 3519 n&apos;a pas été rempli. Vous en aurez besoin par la suite pour réclamer les sommes dues : N&apos;attendez pas d&apos;avoir créé un défaut de paiement pour le remplir..
        /// </summary>
        internal static string WarningAttention3519ARemplir {
            get {
                return ResourceManager.GetString("WarningAttention3519ARemplir", resourceCulture);
            }
        }
    }
}
