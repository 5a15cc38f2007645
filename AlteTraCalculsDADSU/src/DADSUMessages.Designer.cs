namespace AlteTra.CalculsDADSU.Cahier {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis relancez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DADSUMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DADSUMessages() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlteTra.CalculsDADSU.Cahier.DADSUMessages", typeof(DADSUMessages).Assembly);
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
        ///   Recherche une chaîne localisée semblable à ({0}) : valeur de la rubrique [{3}:{1}] erronée : {2}.
        /// </summary>
        internal static string ___DateIncorrecte {
            get {
                return ResourceManager.GetString("___DateIncorrecte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ({0}) : La devise de la rubrique [{2}:{1}] [{3}:{4}] n&apos;est pas autorisée : {5}.
        /// </summary>
        internal static string ___DeviseNonAutorisee {
            get {
                return ResourceManager.GetString("___DeviseNonAutorisee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ({0}) : e-mail de la rubrique [{3}:{1}] erronée : {2}.
        /// </summary>
        internal static string ___EMailIncorrecte {
            get {
                return ResourceManager.GetString("___EMailIncorrecte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [{1}:{0}]{;} ou rubriques liées : [{2}:{3}]{.} [{4}:{5}]{.}.
        /// </summary>
        internal static string ___RubriquesLiees {
            get {
                return ResourceManager.GetString("___RubriquesLiees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse doit être composée de caractères alphanumériques consécutifs séparés par un seul espace..
        /// </summary>
        internal static string AdresseCaracteresConsecutifInvalide {
            get {
                return ResourceManager.GetString("AdresseCaracteresConsecutifInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse ne doit pas se terminer par un blanc.
        /// </summary>
        internal static string AdresseDernierCaractereInvalide {
            get {
                return ResourceManager.GetString("AdresseDernierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse ne doit pas commencer par un blanc.
        /// </summary>
        internal static string AdressePremierCaractereInvalide {
            get {
                return ResourceManager.GetString("AdressePremierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur nulle est interdite pour la rubrique [{2}:{1}] : {0}.
        /// </summary>
        internal static string ChaineAZero {
            get {
                return ResourceManager.GetString("ChaineAZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Derniers caractères de la chaîne invalides : [{0}:{1}] à l&apos;indice [{2}] valeur [{3}]..
        /// </summary>
        internal static string ChaineInvalide {
            get {
                return ResourceManager.GetString("ChaineInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurAdresseCaracteresConsecutifsInvalide {
            get {
                return ResourceManager.GetString("CodeErreurAdresseCaracteresConsecutifsInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurAdresseDernierCaractereInvalide {
            get {
                return ResourceManager.GetString("CodeErreurAdresseDernierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurAdressePremierCaractereInvalide {
            get {
                return ResourceManager.GetString("CodeErreurAdressePremierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurChaineAZero {
            get {
                return ResourceManager.GetString("CodeErreurChaineAZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurChaineInvalide {
            get {
                return ResourceManager.GetString("CodeErreurChaineInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurContenuInvalide {
            get {
                return ResourceManager.GetString("CodeErreurContenuInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurDateDebutDateFinInvalide {
            get {
                return ResourceManager.GetString("CodeErreurDateDebutDateFinInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurDateInvalide {
            get {
                return ResourceManager.GetString("CodeErreurDateInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurIdentiteDernierCaractereInvalide {
            get {
                return ResourceManager.GetString("CodeErreurIdentiteDernierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurIdentiteNomCaracteresConsecutifsInvalide {
            get {
                return ResourceManager.GetString("CodeErreurIdentiteNomCaracteresConsecutifsInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurIdentiteNomDebutCiviliteInvalide {
            get {
                return ResourceManager.GetString("CodeErreurIdentiteNomDebutCiviliteInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurIdentitePremierCaractereInvalide {
            get {
                return ResourceManager.GetString("CodeErreurIdentitePremierCaractereInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurLongueurFixeInvalide {
            get {
                return ResourceManager.GetString("CodeErreurLongueurFixeInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurLongueurMaxInvalide {
            get {
                return ResourceManager.GetString("CodeErreurLongueurMaxInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurLongueurMinInvalide {
            get {
                return ResourceManager.GetString("CodeErreurLongueurMinInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurNICInvalide {
            get {
                return ResourceManager.GetString("CodeErreurNICInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurNIRInvalide {
            get {
                return ResourceManager.GetString("CodeErreurNIRInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurNumeriqueIntervalInvalide {
            get {
                return ResourceManager.GetString("CodeErreurNumeriqueIntervalInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurNumeriqueInvalide {
            get {
                return ResourceManager.GetString("CodeErreurNumeriqueInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurRubriqueNonAutorisee {
            get {
                return ResourceManager.GetString("CodeErreurRubriqueNonAutorisee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurSIRENInvalide {
            get {
                return ResourceManager.GetString("CodeErreurSIRENInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurValeurNonAutorisee {
            get {
                return ResourceManager.GetString("CodeErreurValeurNonAutorisee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string CodeErreurValeurObligatoire {
            get {
                return ResourceManager.GetString("CodeErreurValeurObligatoire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] doit être complétée par des zéros à gauche : {0}.
        /// </summary>
        internal static string CompleteInvalide {
            get {
                return ResourceManager.GetString("CompleteInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] n&apos;est pas dans la liste de la nomenclature : {0}.
        /// </summary>
        internal static string ContenuInvalide {
            get {
                return ResourceManager.GetString("ContenuInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ({0}) : La date de début dans la rubrique [{3}:{4}] [{5}:{6}] doit être inférieure ou égale à la date de fin dans la rubrique [{1}:{2}] : {7}.
        /// </summary>
        internal static string DateDebutDateFinInvalide {
            get {
                return ResourceManager.GetString("DateDebutDateFinInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ({0}) : valeur de la rubrique [{3}:{1}] erronée : {2}.
        /// </summary>
        internal static string DateInvalide {
            get {
                return ResourceManager.GetString("DateInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur dans l&apos;expression régulière.
        /// </summary>
        internal static string ErreurExpressionReguliere {
            get {
                return ResourceManager.GetString("ErreurExpressionReguliere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les adresses RFC 5322 déclare deux valeurs de symboles Latin-1 qui sont diacritiques tels que tréma..
        /// </summary>
        internal static string IdentiteIncorrecte {
            get {
                return ResourceManager.GetString("IdentiteIncorrecte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] doit être d&apos;une longueur exacte : {0}.
        /// </summary>
        internal static string LongueurFixeInvalide {
            get {
                return ResourceManager.GetString("LongueurFixeInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] doit au moins faire {3} caractères : {0}.
        /// </summary>
        internal static string LongueurMaxInvalide {
            get {
                return ResourceManager.GetString("LongueurMaxInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] doit au plus faire {3} caractères : {0}.
        /// </summary>
        internal static string LongueurMinInvalide {
            get {
                return ResourceManager.GetString("LongueurMinInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] [{4}:{5}] [{6}:{7}] doit comprendre deux parties : tout d&apos;abord un code contrôlé remplissant les positions de 1 à 3, l&apos;indice de structure pouvant être omis (&apos;)&apos;, puis une chaîne remplissant les autres positions dont la saisie est obligatoire, comprise entre 3 à 14 caractères composant les sous-chaînes suivantes : caractè [valeur: {0}].
        /// </summary>
        internal static string NICInvalide {
            get {
                return ResourceManager.GetString("NICInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] [{4}:{5}] [{6}:{7}] doit être composée exclusivement de chiffres {.} Le numéro est invalide s&apos;il ne vérifie pas les critéres suivants {:}: l&apos;année de naissance se situe entre 0 et 99 ; le mois de naissance se situe entre 01 et 12 (y compris codes &quot;20&quot; , &quot;30&quot; et &quot;40&quot;) ; le classement est codé &quot;1&quot; pour les personnes du sexe masculin et &quot;2&quot; pour les personnes du sexe féminin ; l&apos;année d’inscription au répertoire national d’identification des personnes physiques se situe entre 0 et 99 {;} le département de naissance se situe entre 01 et 19, 2A , 2B , 21 à 95, ou 97x ; l&apos;ordre (identifiant chaque personne ayant les mêmes lettres clefs, sexe, année et mois de naissance, département et lieu de naissance) se situe entre 1 et 999 , la clef de contrôle est basée sur le modulo 97 du numéro de l&apos;intéressé (de 1 à 97) {;} numéro invalide : [{0}]{.}.
        /// </summary>
        internal static string NIRInvalide {
            get {
                return ResourceManager.GetString("NIRInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] doit être comprise entre {3} et {4} : {0}.
        /// </summary>
        internal static string NumeriqueIntervalInvalide {
            get {
                return ResourceManager.GetString("NumeriqueIntervalInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] est erronée : {0}.
        /// </summary>
        internal static string NumeriqueInvalide {
            get {
                return ResourceManager.GetString("NumeriqueInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}_E{1}.
        /// </summary>
        internal static string RubriqueErreurFormatStandard {
            get {
                return ResourceManager.GetString("RubriqueErreurFormatStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ERREUR {0}_E{1}.
        /// </summary>
        internal static string RubriqueErreurMessageStandard {
            get {
                return ResourceManager.GetString("RubriqueErreurMessageStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La rubrique [{2}:{1}] correspondant au groupe [{3}:{4}] n&apos;est pas autorisée : {0}.
        /// </summary>
        internal static string RubriqueNonAutorisee {
            get {
                return ResourceManager.GetString("RubriqueNonAutorisee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] [{4}:{5}] [{6}:{7}] doit être composée de 9 chiffres ou de l&apos;un des codes suivants : {&apos;}11111111&apos;, &apos;00000001&apos;, &apos;22222222&apos; , &apos;33333333&apos; et l&apos;algorithme de Luhn est vérifié : valeur [{0}], résultat [{8}]..
        /// </summary>
        internal static string SIRENInvalide {
            get {
                return ResourceManager.GetString("SIRENInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] [{4}:{5}] [{6}:{7}] doit être un SIRET se construisant avec les 9 chiffres du SIREN qui doivent suivre des règles de validation spécifiques, les 5 derniers chiffres d&apos;un rang de 1 à 99999, l&apos;algorithme de Luhn étant vérifié : valeur [{0}], résultat [{8}]..
        /// </summary>
        internal static string SIRETInvalide {
            get {
                return ResourceManager.GetString("SIRETInvalide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La valeur de la rubrique [{2}:{1}] n&apos;est pas autorisée par la DADSU : {0}.
        /// </summary>
        internal static string ValeurNonAutorisee {
            get {
                return ResourceManager.GetString("ValeurNonAutorisee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La rubrique [{2}:{1}] est obligatoire mais a une valeur non renseignée : {0}.
        /// </summary>
        internal static string ValeurObligatoire {
            get {
                return ResourceManager.GetString("ValeurObligatoire", resourceCulture);
            }
        }
    }
}
