/*
 * Reads localized message texts from the resources embedded in this assembly. A ResourceManager is
 * built on first use and then serves every static property. Each property looks up the key spelled
 * like its own name, in the culture set through Culture, or in the current thread's UI culture
 * while Culture is null. Each read calls GetString again. VallaraMetaStrings derives from this
 * class and formats the texts that take arguments.
 */
using System;

namespace Valdera.Kernel.Meta {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The texts are in VallaraMetaStringsBase.resx (manifest name Valdera.Kernel.Meta.VallaraMetaStringsBase).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class VallaraMetaStringsBase {

        /// <summary>
        /// Created on the first read of ResourceManager and kept for the life of the process; it
        /// stays null until then.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until Culture is set. A null culture makes GetString fall back to the current
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// All members are static; this internal constructor lets VallaraMetaStrings derive from
        /// the class.
        /// </summary>
        internal VallaraMetaStringsBase() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // No lock guards this check. Threads reading together the first time may each
                // build a manager, and the one stored last is kept; each gives the same texts.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the manifest name of the embedded resources. The
                    // manager looks for per-culture texts in satellite assemblies and falls back
                    // to the neutral ones in this assembly. If the neutral resources are missing,
                    // the first GetString throws a MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdera.Kernel.Meta.VallaraMetaStringsBase", typeof(VallaraMetaStringsBase).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so a value set here changes the lookup culture of every later
            // read on any thread. Setting null returns to CurrentUICulture.
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Lookup is by the exact resource key; a key absent from the resources makes GetString
        /// return null. VallaraMetaStrings hides this property with a method that formats the text
        /// with the database and application version numbers.
        /// </summary>
        internal static string BizlogMetaModelVersionMismatch {
            get {
                return ResourceManager.GetString("BizlogMetaModelVersionMismatch", resourceCulture);
            }
        }

        /// <summary>
        /// CacheConflictsError and CacheConflictsWarning are separate keys, and this class returns
        /// both without formatting.
        /// </summary>
        internal static string CacheConflictsError {
            get {
                return ResourceManager.GetString("CacheConflictsError", resourceCulture);
            }
        }

        internal static string CacheConflictsWarning {
            get {
                return ResourceManager.GetString("CacheConflictsWarning", resourceCulture);
            }
        }

        internal static string CannotCommitIntoReadOnlyCache {
            get {
                return ResourceManager.GetString("CannotCommitIntoReadOnlyCache", resourceCulture);
            }
        }

        /// <summary>
        /// Formatted by VallaraMetaStrings.CannotConvert with the value as {0} and the domain name
        /// as {1}.
        /// </summary>
        internal static string CannotConvert {
            get {
                return ResourceManager.GetString("CannotConvert", resourceCulture);
            }
        }

        internal static string CannotValidatePrefix {
            get {
                return ResourceManager.GetString("CannotValidatePrefix", resourceCulture);
            }
        }

        internal static string CantCommitTransactionIntoOffLineCache {
            get {
                return ResourceManager.GetString("CantCommitTransactionIntoOffLineCache", resourceCulture);
            }
        }

        /// <summary>
        /// VallaraMetaStrings.CommitRaceCondition passes the instance as {0}.
        /// </summary>
        internal static string CommitRaceCondition {
            get {
                return ResourceManager.GetString("CommitRaceCondition", resourceCulture);
            }
        }

        /// <summary>
        /// When VallaraMetaStrings formats this text, {0} receives the existing instance and {1}
        /// the new one.
        /// </summary>
        internal static string CouldNotAddObjectPKConflict {
            get {
                return ResourceManager.GetString("CouldNotAddObjectPKConflict", resourceCulture);
            }
        }

        /// <summary>
        /// The EnumFilter texts down to EnumFilterStartingWith are each their own key. They are
        /// handed out as read, with no formatting method in VallaraMetaStrings.
        /// </summary>
        internal static string EnumFilterAfter {
            get {
                return ResourceManager.GetString("EnumFilterAfter", resourceCulture);
            }
        }

        internal static string EnumFilterBefore {
            get {
                return ResourceManager.GetString("EnumFilterBefore", resourceCulture);
            }
        }

        internal static string EnumFilterContaining {
            get {
                return ResourceManager.GetString("EnumFilterContaining", resourceCulture);
            }
        }

        internal static string EnumFilterEndingWith {
            get {
                return ResourceManager.GetString("EnumFilterEndingWith", resourceCulture);
            }
        }

        internal static string EnumFilterEqualTo {
            get {
                return ResourceManager.GetString("EnumFilterEqualTo", resourceCulture);
            }
        }

        internal static string EnumFilterGreaterThan {
            get {
                return ResourceManager.GetString("EnumFilterGreaterThan", resourceCulture);
            }
        }

        internal static string EnumFilterGreaterThanOrEqual {
            get {
                return ResourceManager.GetString("EnumFilterGreaterThanOrEqual", resourceCulture);
            }
        }

        internal static string EnumFilterIsNull {
            get {
                return ResourceManager.GetString("EnumFilterIsNull", resourceCulture);
            }
        }

        internal static string EnumFilterLessThan {
            get {
                return ResourceManager.GetString("EnumFilterLessThan", resourceCulture);
            }
        }

        internal static string EnumFilterLessThanOrEqual {
            get {
                return ResourceManager.GetString("EnumFilterLessThanOrEqual", resourceCulture);
            }
        }

        internal static string EnumFilterMatching {
            get {
                return ResourceManager.GetString("EnumFilterMatching", resourceCulture);
            }
        }

        internal static string EnumFilterStartingWith {
            get {
                return ResourceManager.GetString("EnumFilterStartingWith", resourceCulture);
            }
        }

        internal static string ErrorCouldNotInitializeTheCache {
            get {
                return ResourceManager.GetString("ErrorCouldNotInitializeTheCache", resourceCulture);
            }
        }

        /// <summary>
        /// VallaraMetaStrings.ErrorEncounteredWhileDeletingObject fills {0} with the instance.
        /// </summary>
        internal static string ErrorEncounteredWhileDeletingObject {
            get {
                return ResourceManager.GetString("ErrorEncounteredWhileDeletingObject", resourceCulture);
            }
        }

        /// <summary>
        /// Among the ExportManager texts, CreationsAreDisabled, InvalidFactoryName, InvalidProperty
        /// and MissingAlias are formatted by the VallaraMetaStrings methods of the same name. The
        /// others are returned as read.
        /// </summary>
        internal static string ExportManagerCollectionIsReadOnly {
            get {
                return ResourceManager.GetString("ExportManagerCollectionIsReadOnly", resourceCulture);
            }
        }

        internal static string ExportManagerCreationsAreDisabled {
            get {
                return ResourceManager.GetString("ExportManagerCreationsAreDisabled", resourceCulture);
            }
        }

        internal static string ExportManagerInstanceCreated {
            get {
                return ResourceManager.GetString("ExportManagerInstanceCreated", resourceCulture);
            }
        }

        internal static string ExportManagerInstanceUpdated {
            get {
                return ResourceManager.GetString("ExportManagerInstanceUpdated", resourceCulture);
            }
        }

        internal static string ExportManagerInvalidFactoryName {
            get {
                return ResourceManager.GetString("ExportManagerInvalidFactoryName", resourceCulture);
            }
        }

        internal static string ExportManagerInvalidProperty {
            get {
                return ResourceManager.GetString("ExportManagerInvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        /// Formatted with the factory name, the property name and the value factory name as {0},
        /// {1} and {2}.
        /// </summary>
        internal static string ExportManagerMissingAlias {
            get {
                return ResourceManager.GetString("ExportManagerMissingAlias", resourceCulture);
            }
        }

        internal static string ExportManagerNoConfiguration {
            get {
                return ResourceManager.GetString("ExportManagerNoConfiguration", resourceCulture);
            }
        }

        internal static string ExportManagerPropertyIsReadOnly {
            get {
                return ResourceManager.GetString("ExportManagerPropertyIsReadOnly", resourceCulture);
            }
        }

        /// <summary>
        /// Both migration script headers are formatted with a DateTime as {0}, by String.Format
        /// under the current culture.
        /// </summary>
        internal static string GeneratedMigrationScriptHeaderOffLine {
            get {
                return ResourceManager.GetString("GeneratedMigrationScriptHeaderOffLine", resourceCulture);
            }
        }

        internal static string GeneratedMigrationScriptHeaderOnLine {
            get {
                return ResourceManager.GetString("GeneratedMigrationScriptHeaderOnLine", resourceCulture);
            }
        }

        internal static string IdentityViewConfigurationNodeDisplayName {
            get {
                return ResourceManager.GetString("IdentityViewConfigurationNodeDisplayName", resourceCulture);
            }
        }

        /// <summary>
        /// VallaraMetaStrings formats this text with a VallaraBaseObject.LayerEnum value as {0}.
        /// </summary>
        internal static string InvalidBaseObjectLayer {
            get {
                return ResourceManager.GetString("InvalidBaseObjectLayer", resourceCulture);
            }
        }

        internal static string InvalidForeignKey {
            get {
                return ResourceManager.GetString("InvalidForeignKey", resourceCulture);
            }
        }

        /// <summary>
        /// The four Object texts from here to ObjectModifiedInCache each take one
        /// VallaraTransactable as {0} in VallaraMetaStrings.
        /// </summary>
        internal static string ObjectAlreadyExists {
            get {
                return ResourceManager.GetString("ObjectAlreadyExists", resourceCulture);
            }
        }

        internal static string ObjectDeletedInCache {
            get {
                return ResourceManager.GetString("ObjectDeletedInCache", resourceCulture);
            }
        }

        internal static string ObjectIsLocked {
            get {
                return ResourceManager.GetString("ObjectIsLocked", resourceCulture);
            }
        }

        internal static string ObjectModifiedInCache {
            get {
                return ResourceManager.GetString("ObjectModifiedInCache", resourceCulture);
            }
        }

        /// <summary>
        /// PrimaryKeyPropertyConflict and InvalidForeignKey above are returned as read; no
        /// VallaraMetaStrings method formats them.
        /// </summary>
        internal static string PrimaryKeyPropertyConflict {
            get {
                return ResourceManager.GetString("PrimaryKeyPropertyConflict", resourceCulture);
            }
        }

        /// <summary>
        /// Formatted by VallaraMetaStrings.PropertyIsMandatory with the VallaraProperty as {0}.
        /// </summary>
        internal static string PropertyIsMandatory {
            get {
                return ResourceManager.GetString("PropertyIsMandatory", resourceCulture);
            }
        }

        /// <summary>
        /// The PropertyModified texts down to PropertyModifiedOnlyLocally are returned as read.
        /// </summary>
        internal static string PropertyModified {
            get {
                return ResourceManager.GetString("PropertyModified", resourceCulture);
            }
        }

        internal static string PropertyModifiedOnBothSides {
            get {
                return ResourceManager.GetString("PropertyModifiedOnBothSides", resourceCulture);
            }
        }

        internal static string PropertyModifiedOnlyInCache {
            get {
                return ResourceManager.GetString("PropertyModifiedOnlyInCache", resourceCulture);
            }
        }

        internal static string PropertyModifiedOnlyLocally {
            get {
                return ResourceManager.GetString("PropertyModifiedOnlyLocally", resourceCulture);
            }
        }

        /// <summary>
        /// UniqueIndexViolation and UniqueIndexViolationMultiple each take the VallaraIndex as {0}
        /// when VallaraMetaStrings formats them.
        /// </summary>
        internal static string UniqueIndexViolation {
            get {
                return ResourceManager.GetString("UniqueIndexViolation", resourceCulture);
            }
        }

        internal static string UniqueIndexViolationMultiple {
            get {
                // As with every property here, GetString is called again on each read, with the
                // culture current at that moment.
                return ResourceManager.GetString("UniqueIndexViolationMultiple", resourceCulture);
            }
        }
    }
}
