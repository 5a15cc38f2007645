namespace Valdaza.Kernel.Core.CoreEnums {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ValdazaEnumStringsBase {
        private static global::System.Resources.ResourceManager resourceManager;
        private static global::System.Globalization.CultureInfo resourceCulture;
        /// <summary>
        ///   Constructeur de classe vide empêchant les applications d'instancier les classes
        ///   de ressource utilisant System.Windows.Markup.XamlReader.
        /// </summary>
        public ValdazaEnumStringsBase() 
        {
        }

        /// <summary>
        ///   Retourne l'instance de ResourceManager, mise en cache, utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdaza.Kernel.Core.CoreEnums.ValdazaEnumStringsBase", typeof(ValdazaEnumStringsBase).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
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
        ///   Recherche une chaîne localisée semblable à Any.
        /// </summary>
        public static string AlignAny {
            get {
                return ResourceManager.GetString("AlignAny", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Center.
        /// </summary>
        public static string AlignCenter {
            get {
                return ResourceManager.GetString("AlignCenter", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Justify.
        /// </summary>
        public static string AlignJustify {
            get {
                return ResourceManager.GetString("AlignJustify", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Left.
        /// </summary>
        public static string AlignLeft {
            get {
                return ResourceManager.GetString("AlignLeft", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Right.
        /// </summary>
        public static string AlignRight {
            get {
                return ResourceManager.GetString("AlignRight", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Both.
        /// </summary>
        public static string BGREPEAT_BOTH {
            get {
                return ResourceManager.GetString("BGREPEAT_BOTH", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à None.
        /// </summary>
        public static string BGREPEAT_NONE {
            get {
                return ResourceManager.GetString("BGREPEAT_NONE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horizontal.
        /// </summary>
        public static string BGREPEAT_X {
            get {
                return ResourceManager.GetString("BGREPEAT_X", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vertical.
        /// </summary>
        public static string BGREPEAT_Y {
            get {
                return ResourceManager.GetString("BGREPEAT_Y", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Check.
        /// </summary>
        public static string CKRA_APP_CHECK {
            get {
                return ResourceManager.GetString("CKRA_APP_CHECK", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Cross.
        /// </summary>
        public static string CKRA_APP_CROSS {
            get {
                return ResourceManager.GetString("CKRA_APP_CROSS", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Diamond.
        /// </summary>
        public static string CKRA_APP_DIAMOND {
            get {
                return ResourceManager.GetString("CKRA_APP_DIAMOND", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Normal.
        /// </summary>
        public static string CKRA_APP_NORMAL {
            get {
                return ResourceManager.GetString("CKRA_APP_NORMAL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Radio.
        /// </summary>
        public static string CKRA_APP_RADIO {
            get {
                return ResourceManager.GetString("CKRA_APP_RADIO", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Square.
        /// </summary>
        public static string CKRA_APP_SQUARE {
            get {
                return ResourceManager.GetString("CKRA_APP_SQUARE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarkWhite.Star.
        /// </summary>
        public static string CKRA_APP_STAR {
            get {
                return ResourceManager.GetString("CKRA_APP_STAR", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DefaultEnum.
        /// </summary>
        public static string DefaultEnum {
            get {
                return ResourceManager.GetString("DefaultEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Large.
        /// </summary>
        public static string FONTSIZE_LARGE {
            get {
                return ResourceManager.GetString("FONTSIZE_LARGE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Medium.
        /// </summary>
        public static string FONTSIZE_MEDIUM {
            get {
                return ResourceManager.GetString("FONTSIZE_MEDIUM", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Small.
        /// </summary>
        public static string FONTSIZE_SMALL {
            get {
                return ResourceManager.GetString("FONTSIZE_SMALL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à X-Large.
        /// </summary>
        public static string FONTSIZE_XLARGE {
            get {
                return ResourceManager.GetString("FONTSIZE_XLARGE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à X-Small.
        /// </summary>
        public static string FONTSIZE_XSMALL {
            get {
                return ResourceManager.GetString("FONTSIZE_XSMALL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XX-Large.
        /// </summary>
        public static string FONTSIZE_XXLARGE {
            get {
                return ResourceManager.GetString("FONTSIZE_XXLARGE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XX-Small.
        /// </summary>
        public static string FONTSIZE_XXSMALL {
            get {
                return ResourceManager.GetString("FONTSIZE_XXSMALL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Italic.
        /// </summary>
        public static string FONTSTYLE_ITALIC {
            get {
                return ResourceManager.GetString("FONTSTYLE_ITALIC", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Normal.
        /// </summary>
        public static string FONTSTYLE_NORMAL {
            get {
                return ResourceManager.GetString("FONTSTYLE_NORMAL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bold.
        /// </summary>
        public static string FONTWEIGHT_BOLD {
            get {
                return ResourceManager.GetString("FONTWEIGHT_BOLD", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bolder.
        /// </summary>
        public static string FONTWEIGHT_BOLDER {
            get {
                return ResourceManager.GetString("FONTWEIGHT_BOLDER", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 100.
        /// </summary>
        public static string FONTWEIGHT_FIX100 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX100", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 200.
        /// </summary>
        public static string FONTWEIGHT_FIX200 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX200", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 300.
        /// </summary>
        public static string FONTWEIGHT_FIX300 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX300", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 400.
        /// </summary>
        public static string FONTWEIGHT_FIX400 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX400", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 500.
        /// </summary>
        public static string FONTWEIGHT_FIX500 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX500", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 600.
        /// </summary>
        public static string FONTWEIGHT_FIX600 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX600", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 700.
        /// </summary>
        public static string FONTWEIGHT_FIX700 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX700", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 800.
        /// </summary>
        public static string FONTWEIGHT_FIX800 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX800", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 900.
        /// </summary>
        public static string FONTWEIGHT_FIX900 {
            get {
                return ResourceManager.GetString("FONTWEIGHT_FIX900", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lighter.
        /// </summary>
        public static string FONTWEIGHT_LIGHTER {
            get {
                return ResourceManager.GetString("FONTWEIGHT_LIGHTER", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Normal.
        /// </summary>
        public static string FONTWEIGHT_NORMAL {
            get {
                return ResourceManager.GetString("FONTWEIGHT_NORMAL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Include.
        /// </summary>
        public static string INCLUDE_STD {
            get {
                return ResourceManager.GetString("INCLUDE_STD", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Subsection.
        /// </summary>
        public static string INCLUDE_SUBSEC {
            get {
                return ResourceManager.GetString("INCLUDE_SUBSEC", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NavigateOnlyEnum.
        /// </summary>
        public static string NavigateOnlyEnum {
            get {
                return ResourceManager.GetString("NavigateOnlyEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No.
        /// </summary>
        public static string NoDisplay {
            get {
                return ResourceManager.GetString("NoDisplay", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No.
        /// </summary>
        public static string NoPreview {
            get {
                return ResourceManager.GetString("NoPreview", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Absolute.
        /// </summary>
        public static string POSITION_ABSOLUTE {
            get {
                return ResourceManager.GetString("POSITION_ABSOLUTE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fixed.
        /// </summary>
        public static string POSITION_FIX {
            get {
                return ResourceManager.GetString("POSITION_FIX", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relative.
        /// </summary>
        public static string POSITION_RELATIVE {
            get {
                return ResourceManager.GetString("POSITION_RELATIVE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Maximized.
        /// </summary>
        public static string PreviewFullScreen {
            get {
                return ResourceManager.GetString("PreviewFullScreen", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ResetFormEnum.
        /// </summary>
        public static string ResetFormEnum {
            get {
                return ResourceManager.GetString("ResetFormEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SkipSequenceAndValidateEnum.
        /// </summary>
        public static string SkipSequenceAndValidateEnum {
            get {
                return ResourceManager.GetString("SkipSequenceAndValidateEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SkipSequenceChekEnum.
        /// </summary>
        public static string SkipSequenceChekEnum {
            get {
                return ResourceManager.GetString("SkipSequenceChekEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SkipValidateEnum.
        /// </summary>
        public static string SkipValidateEnum {
            get {
                return ResourceManager.GetString("SkipValidateEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Standard.
        /// </summary>
        public static string Standard {
            get {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Centimeters.
        /// </summary>
        public static string UNIT_CENTIMETERS {
            get {
                return ResourceManager.GetString("UNIT_CENTIMETERS", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ems.
        /// </summary>
        public static string UNIT_EMS {
            get {
                return ResourceManager.GetString("UNIT_EMS", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exes.
        /// </summary>
        public static string UNIT_EXS {
            get {
                return ResourceManager.GetString("UNIT_EXS", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inch.
        /// </summary>
        public static string UNIT_INCH {
            get {
                return ResourceManager.GetString("UNIT_INCH", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Millimeters.
        /// </summary>
        public static string UNIT_MILLIMETERS {
            get {
                return ResourceManager.GetString("UNIT_MILLIMETERS", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Norm.
        /// </summary>
        public static string UNIT_NORM {
            get {
                return ResourceManager.GetString("UNIT_NORM", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Picas.
        /// </summary>
        public static string UNIT_PICA {
            get {
                return ResourceManager.GetString("UNIT_PICA", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pixel.
        /// </summary>
        public static string UNIT_PIXEL {
            get {
                return ResourceManager.GetString("UNIT_PIXEL", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Points.
        /// </summary>
        public static string UNIT_POINT {
            get {
                return ResourceManager.GetString("UNIT_POINT", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à %.
        /// </summary>
        public static string UNIT_POURCENTAGE {
            get {
                return ResourceManager.GetString("UNIT_POURCENTAGE", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ValidateEnum.
        /// </summary>
        public static string ValidateEnum {
            get {
                return ResourceManager.GetString("ValidateEnum", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AbsMiddle.
        /// </summary>
        public static string VAlignAbsMiddle {
            get {
                return ResourceManager.GetString("VAlignAbsMiddle", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Baseline.
        /// </summary>
        public static string VAlignBaseline {
            get {
                return ResourceManager.GetString("VAlignBaseline", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bottom.
        /// </summary>
        public static string VAlignBottom {
            get {
                return ResourceManager.GetString("VAlignBottom", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inherit.
        /// </summary>
        public static string VAlignInherit {
            get {
                return ResourceManager.GetString("VAlignInherit", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Middle.
        /// </summary>
        public static string VAlignMiddle {
            get {
                return ResourceManager.GetString("VAlignMiddle", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sub.
        /// </summary>
        public static string VAlignSub {
            get {
                return ResourceManager.GetString("VAlignSub", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Super.
        /// </summary>
        public static string VAlignSuper {
            get {
                return ResourceManager.GetString("VAlignSuper", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TextBottom.
        /// </summary>
        public static string VAlignTextBottom {
            get {
                return ResourceManager.GetString("VAlignTextBottom", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TextTop.
        /// </summary>
        public static string VAlignTextTop {
            get {
                return ResourceManager.GetString("VAlignTextTop", resourceCulture);
            }
        }
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top.
        /// </summary>
        public static string VAlignTop {
            get {
                return ResourceManager.GetString("VAlignTop", resourceCulture);
            }
        }
    }
}
