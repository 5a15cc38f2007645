using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Valdera.Kernel.Quantities {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class VallaraQuantitiesStringsBase {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected internal VallaraQuantitiesStringsBase() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager, mise en cache, utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation is not locked, so two threads can each build a manager on first
                // use; the last assignment wins and both instances read the same resources.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    // The resource base name must match the embedded .resources name, namespace
                    // plus class name; if they differ, every lookup below throws
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdera.Kernel.Quantities.VallaraQuantitiesStringsBase", typeof(VallaraQuantitiesStringsBase).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        ///   Permet de remplacer la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                // Setting this affects every lookup in this class for all threads, because the
                // field is static; null means each thread's CurrentUICulture is used.
                _resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à are.
        /// </summary>
        internal static string UnitAre {
            get {
                // Returns null if the key is missing from both the requested culture and the
                // neutral resources; callers get null, not an exception.
                return ResourceManager.GetString("UnitAre", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ares.
        /// </summary>
        internal static string UnitAres {
            get {
                return ResourceManager.GetString("UnitAres", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à byte.
        /// </summary>
        internal static string UnitByte {
            get {
                return ResourceManager.GetString("UnitByte", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à bytes.
        /// </summary>
        internal static string UnitBytes {
            get {
                return ResourceManager.GetString("UnitBytes", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cg.
        /// </summary>
        internal static string UnitCentigram {
            get {
                return ResourceManager.GetString("UnitCentigram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cg.
        /// </summary>
        internal static string UnitCentigrams {
            get {
                return ResourceManager.GetString("UnitCentigrams", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cl.
        /// </summary>
        internal static string UnitCentiliter {
            get {
                return ResourceManager.GetString("UnitCentiliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cl.
        /// </summary>
        internal static string UnitCentiliters {
            get {
                return ResourceManager.GetString("UnitCentiliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm.
        /// </summary>
        internal static string UnitCentimeter {
            get {
                return ResourceManager.GetString("UnitCentimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm.
        /// </summary>
        internal static string UnitCentimeters {
            get {
                return ResourceManager.GetString("UnitCentimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm3.
        /// </summary>
        internal static string UnitCubicCentimeter {
            get {
                return ResourceManager.GetString("UnitCubicCentimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm3.
        /// </summary>
        internal static string UnitCubicCentimeters {
            get {
                return ResourceManager.GetString("UnitCubicCentimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm3.
        /// </summary>
        internal static string UnitCubicDecimeter {
            get {
                return ResourceManager.GetString("UnitCubicDecimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm3.
        /// </summary>
        internal static string UnitCubicDecimeters {
            get {
                return ResourceManager.GetString("UnitCubicDecimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km3.
        /// </summary>
        internal static string UnitCubicKilometer {
            get {
                return ResourceManager.GetString("UnitCubicKilometer", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km3.
        /// </summary>
        internal static string UnitCubicKilometers {
            get {
                return ResourceManager.GetString("UnitCubicKilometers", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m3.
        /// </summary>
        internal static string UnitCubicMeter {
            get {
                return ResourceManager.GetString("UnitCubicMeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m3.
        /// </summary>
        internal static string UnitCubicMeters {
            get {
                return ResourceManager.GetString("UnitCubicMeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm3.
        /// </summary>
        internal static string UnitCubicMicron {
            get {
                return ResourceManager.GetString("UnitCubicMicron", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm3.
        /// </summary>
        internal static string UnitCubicMicrons {
            get {
                return ResourceManager.GetString("UnitCubicMicrons", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm3.
        /// </summary>
        internal static string UnitCubicMillimeter {
            get {
                return ResourceManager.GetString("UnitCubicMillimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm3.
        /// </summary>
        internal static string UnitCubicMillimeters {
            get {
                return ResourceManager.GetString("UnitCubicMillimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dal.
        /// </summary>
        internal static string UnitDecaliter {
            get {
                return ResourceManager.GetString("UnitDecaliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dal.
        /// </summary>
        internal static string UnitDecaliters {
            get {
                return ResourceManager.GetString("UnitDecaliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dam.
        /// </summary>
        internal static string UnitDecameter {
            get {
                return ResourceManager.GetString("UnitDecameter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dam.
        /// </summary>
        internal static string UnitDecameters {
            get {
                return ResourceManager.GetString("UnitDecameters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dg.
        /// </summary>
        internal static string UnitDecigram {
            get {
                return ResourceManager.GetString("UnitDecigram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dg.
        /// </summary>
        internal static string UnitDecigrams {
            get {
                return ResourceManager.GetString("UnitDecigrams", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dl.
        /// </summary>
        internal static string UnitDeciliter {
            get {
                return ResourceManager.GetString("UnitDeciliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dl.
        /// </summary>
        internal static string UnitDeciliters {
            get {
                return ResourceManager.GetString("UnitDeciliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm.
        /// </summary>
        internal static string UnitDecimeter {
            get {
                return ResourceManager.GetString("UnitDecimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm.
        /// </summary>
        internal static string UnitDecimeters {
            get {
                return ResourceManager.GetString("UnitDecimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à GB.
        /// </summary>
        internal static string UnitGigabyte {
            get {
                return ResourceManager.GetString("UnitGigabyte", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à GB.
        /// </summary>
        internal static string UnitGigabytes {
            get {
                return ResourceManager.GetString("UnitGigabytes", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à g.
        /// </summary>
        internal static string UnitGram {
            get {
                return ResourceManager.GetString("UnitGram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à g.
        /// </summary>
        internal static string UnitGrams {
            get {
                return ResourceManager.GetString("UnitGrams", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ha.
        /// </summary>
        internal static string UnitHectare {
            get {
                return ResourceManager.GetString("UnitHectare", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ha.
        /// </summary>
        internal static string UnitHectares {
            get {
                return ResourceManager.GetString("UnitHectares", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à hl.
        /// </summary>
        internal static string UnitHectoliter {
            get {
                return ResourceManager.GetString("UnitHectoliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à hl.
        /// </summary>
        internal static string UnitHectoliters {
            get {
                return ResourceManager.GetString("UnitHectoliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à hm.
        /// </summary>
        internal static string UnitHectometer {
            get {
                return ResourceManager.GetString("UnitHectometer", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à hm.
        /// </summary>
        internal static string UnitHectometers {
            get {
                return ResourceManager.GetString("UnitHectometers", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à KB.
        /// </summary>
        internal static string UnitKilobyte {
            get {
                return ResourceManager.GetString("UnitKilobyte", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à KB.
        /// </summary>
        internal static string UnitKilobytes {
            get {
                return ResourceManager.GetString("UnitKilobytes", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à kg.
        /// </summary>
        internal static string UnitKilogram {
            get {
                return ResourceManager.GetString("UnitKilogram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à kg.
        /// </summary>
        internal static string UnitKilograms {
            get {
                return ResourceManager.GetString("UnitKilograms", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km.
        /// </summary>
        internal static string UnitKilometer {
            get {
                return ResourceManager.GetString("UnitKilometer", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km.
        /// </summary>
        internal static string UnitKilometers {
            get {
                return ResourceManager.GetString("UnitKilometers", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à l.
        /// </summary>
        internal static string UnitLiter {
            get {
                return ResourceManager.GetString("UnitLiter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à l.
        /// </summary>
        internal static string UnitLiters {
            get {
                return ResourceManager.GetString("UnitLiters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MB.
        /// </summary>
        internal static string UnitMegabyte {
            get {
                return ResourceManager.GetString("UnitMegabyte", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MB.
        /// </summary>
        internal static string UnitMegabytes {
            get {
                return ResourceManager.GetString("UnitMegabytes", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m.
        /// </summary>
        internal static string UnitMeter {
            get {
                return ResourceManager.GetString("UnitMeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m.
        /// </summary>
        internal static string UnitMeters {
            get {
                return ResourceManager.GetString("UnitMeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µg.
        /// </summary>
        internal static string UnitMicrogram {
            get {
                return ResourceManager.GetString("UnitMicrogram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µg.
        /// </summary>
        internal static string UnitMicrograms {
            get {
                return ResourceManager.GetString("UnitMicrograms", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µl.
        /// </summary>
        internal static string UnitMicroliter {
            get {
                return ResourceManager.GetString("UnitMicroliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µl.
        /// </summary>
        internal static string UnitMicroliters {
            get {
                return ResourceManager.GetString("UnitMicroliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm.
        /// </summary>
        internal static string UnitMicron {
            get {
                return ResourceManager.GetString("UnitMicron", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm.
        /// </summary>
        internal static string UnitMicrons {
            get {
                return ResourceManager.GetString("UnitMicrons", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mg.
        /// </summary>
        internal static string UnitMilligram {
            get {
                return ResourceManager.GetString("UnitMilligram", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mg.
        /// </summary>
        internal static string UnitMilligrams {
            get {
                return ResourceManager.GetString("UnitMilligrams", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ml.
        /// </summary>
        internal static string UnitMilliliter {
            get {
                return ResourceManager.GetString("UnitMilliliter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ml.
        /// </summary>
        internal static string UnitMilliliters {
            get {
                return ResourceManager.GetString("UnitMilliliters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm.
        /// </summary>
        internal static string UnitMillimeter {
            get {
                return ResourceManager.GetString("UnitMillimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm.
        /// </summary>
        internal static string UnitMillimeters {
            get {
                return ResourceManager.GetString("UnitMillimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à qx.
        /// </summary>
        internal static string UnitQuintal {
            get {
                return ResourceManager.GetString("UnitQuintal", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à qx.
        /// </summary>
        internal static string UnitQuintals {
            get {
                return ResourceManager.GetString("UnitQuintals", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm².
        /// </summary>
        internal static string UnitSquareCentimeter {
            get {
                return ResourceManager.GetString("UnitSquareCentimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cm².
        /// </summary>
        internal static string UnitSquareCentimeters {
            get {
                return ResourceManager.GetString("UnitSquareCentimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm².
        /// </summary>
        internal static string UnitSquareDecimeter {
            get {
                return ResourceManager.GetString("UnitSquareDecimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dm².
        /// </summary>
        internal static string UnitSquareDecimeters {
            get {
                return ResourceManager.GetString("UnitSquareDecimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km².
        /// </summary>
        internal static string UnitSquareKilometer {
            get {
                return ResourceManager.GetString("UnitSquareKilometer", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à km².
        /// </summary>
        internal static string UnitSquareKilometers {
            get {
                return ResourceManager.GetString("UnitSquareKilometers", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m².
        /// </summary>
        internal static string UnitSquareMeter {
            get {
                return ResourceManager.GetString("UnitSquareMeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à m².
        /// </summary>
        internal static string UnitSquareMeters {
            get {
                return ResourceManager.GetString("UnitSquareMeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm².
        /// </summary>
        internal static string UnitSquareMicron {
            get {
                return ResourceManager.GetString("UnitSquareMicron", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à µm².
        /// </summary>
        internal static string UnitSquareMicrons {
            get {
                return ResourceManager.GetString("UnitSquareMicrons", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm².
        /// </summary>
        internal static string UnitSquareMillimeter {
            get {
                return ResourceManager.GetString("UnitSquareMillimeter", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à mm².
        /// </summary>
        internal static string UnitSquareMillimeters {
            get {
                return ResourceManager.GetString("UnitSquareMillimeters", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TB.
        /// </summary>
        internal static string UnitTerabyte {
            get {
                return ResourceManager.GetString("UnitTerabyte", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TB.
        /// </summary>
        internal static string UnitTerabytes {
            get {
                return ResourceManager.GetString("UnitTerabytes", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ton.
        /// </summary>
        internal static string UnitTon {
            get {
                return ResourceManager.GetString("UnitTon", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à tons.
        /// </summary>
        internal static string UnitTons {
            get {
                return ResourceManager.GetString("UnitTons", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike its neighbours this key has no documented default text, so what it returns
        /// depends entirely on the .ResX entry.
        /// </summary>
        internal static string UnitUnit {
            get {
                return ResourceManager.GetString("UnitUnit", _resourceCulture);
            }
        }
        
        internal static string UnitUnits {
            get {
                return ResourceManager.GetString("UnitUnits", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ?.
        /// </summary>
        internal static string UnitUnknown {
            get {
                return ResourceManager.GetString("UnitUnknown", _resourceCulture);
            }
        }
    }
}
