/*
 * Turns resource texts into finished messages. Each method hides the VallaraMetaStringsBase
 * property of the same name with new, reads that text and passes it to String.Format, so the
 * arguments fill {0}, {1} and {2} in parameter order. The raw text stays reachable as
 * VallaraMetaStringsBase followed by the property name.
 */
using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A wrapper class around class VallaraMetaStringsBase: the texts that take parameters.
    /// </summary>
    internal sealed class VallaraMetaStrings : VallaraMetaStringsBase
    {
        /// <summary>
        /// The database version fills {0} and the application version fills {1}. A text with a
        /// placeholder past {1} would make String.Format throw a FormatException, and a missing
        /// resource text (null) makes it throw an ArgumentNullException.
        /// </summary>
        internal static new string BizlogMetaModelVersionMismatch(int databaseBizlogVersion, int applicationBizlogVersion)
        {
            // This overload of String.Format formats numbers with the thread's current culture,
            // not with the Culture set on the base class for resource lookup.
            return String.Format(VallaraMetaStringsBase.BizlogMetaModelVersionMismatch, databaseBizlogVersion, applicationBizlogVersion);
        }

        internal static new string CannotConvert(object val, string domainName)
        {
            return String.Format(VallaraMetaStringsBase.CannotConvert, val, domainName);
        }

        /// <summary>
        /// The instance enters the text through its ToString, as String.Format does for object
        /// arguments. A null instance leaves its placeholder empty.
        /// </summary>
        internal static new string CommitRaceCondition(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.CommitRaceCondition, instance);
        }

        /// <summary>
        /// {0} is the instance already present under that key and {1} is the one that was being
        /// added.
        /// </summary>
        internal static new string CouldNotAddObjectPKConflict(VallaraTransactable existingInstance, VallaraTransactable newInstance)
        {
            return String.Format(VallaraMetaStringsBase.CouldNotAddObjectPKConflict, existingInstance, newInstance);
        }

        internal static new string ErrorEncounteredWhileDeletingObject(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.ErrorEncounteredWhileDeletingObject, instance);
        }

        internal static new string ExportManagerCreationsAreDisabled(string factoryName, string identity)
        {
            return String.Format(VallaraMetaStringsBase.ExportManagerCreationsAreDisabled, factoryName, identity);
        }

        internal static new string ExportManagerInvalidFactoryName(string factoryName)
        {
            return String.Format(VallaraMetaStringsBase.ExportManagerInvalidFactoryName, factoryName);
        }

        internal static new string ExportManagerInvalidProperty(string factoryName, string propertyName)
        {
            return String.Format(VallaraMetaStringsBase.ExportManagerInvalidProperty, factoryName, propertyName);
        }

        internal static new string ExportManagerMissingAlias(string factoryName, string propertyName, string valueFactoryName)
        {
            return String.Format(VallaraMetaStringsBase.ExportManagerMissingAlias, factoryName, propertyName, valueFactoryName);
        }

        /// <summary>
        /// The date is formatted with the current culture's default date and time pattern, unless
        /// the resource text gives a format inside the placeholder, such as {0:d}.
        /// </summary>
        internal static new string GeneratedMigrationScriptHeaderOffLine(System.DateTime date)
        {
            return String.Format(VallaraMetaStringsBase.GeneratedMigrationScriptHeaderOffLine, date);
        }

        internal static new string GeneratedMigrationScriptHeaderOnLine(System.DateTime date)
        {
            return String.Format(VallaraMetaStringsBase.GeneratedMigrationScriptHeaderOnLine, date);
        }

        /// <summary>
        /// The enum value appears by its member name through ToString, or as its number when it
        /// matches no defined member.
        /// </summary>
        internal static new string InvalidBaseObjectLayer(VallaraBaseObject.LayerEnum layer)
        {
            return String.Format(VallaraMetaStringsBase.InvalidBaseObjectLayer, layer);
        }

        internal static new string ObjectAlreadyExists(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.ObjectAlreadyExists, instance);
        }

        internal static new string ObjectDeletedInCache(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.ObjectDeletedInCache, instance);
        }

        internal static new string ObjectIsLocked(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.ObjectIsLocked, instance);
        }

        internal static new string ObjectModifiedInCache(VallaraTransactable instance)
        {
            return String.Format(VallaraMetaStringsBase.ObjectModifiedInCache, instance);
        }

        /// <summary>
        /// The property enters the text through its ToString, as String.Format does for object
        /// arguments.
        /// </summary>
        internal static new string PropertyIsMandatory(VallaraProperty property)
        {
            return String.Format(VallaraMetaStringsBase.PropertyIsMandatory, property);
        }

        internal static new string UniqueIndexViolation(VallaraIndex index)
        {
            return String.Format(VallaraMetaStringsBase.UniqueIndexViolation, index);
        }

        internal static new string UniqueIndexViolationMultiple(VallaraIndex index)
        {
            return String.Format(VallaraMetaStringsBase.UniqueIndexViolationMultiple, index);
        }
    }
}
