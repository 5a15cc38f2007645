/*
 * Builds two-level error messages for index, primary-key, cache-conflict, transaction and export
 * errors. Each is returned as a VallaraError.ExtendedMessage that pairs a short text with a
 * detailed text. The short text comes from VallaraMetaStrings formatting, from a fixed
 * VallaraMetaStringsBase resource, or from an inline literal. The detailed text always comes from
 * the world's DetailedMessageProvider, through a member of the same name. The provider keeps only
 * the world passed at construction and creates a new message on each call.
 */
using System;
using System.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core {
    #region at specific points
    /// <summary>
    /// Sealed, with an internal constructor, so only code in this assembly can create one, and each
    /// instance is bound to a single VallaraBaseWorld.
    /// </summary>
    public sealed class
        VallaraErrorMessageProvider {
        /// <summary>
        /// Read on every call to reach DetailedMessageProvider. The constructor accepts a null
        /// world, which then surfaces as a NullReferenceException at the first message request.
        /// </summary>
        private VallaraBaseWorld _world;

        internal
            VallaraErrorMessageProvider(VallaraBaseWorld world) {
            _world = world;
        }

        #region Index errors.

        internal VallaraError.ExtendedMessage
        UniqueIndexCollisionBetweenTwoInstances(VallaraIndex uniqueIndex, VallaraBaseObject instance1, VallaraBaseObject instance2) {
            // The short text names only the index, while the detailed text also receives both
            // colliding instances.
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.UniqueIndexViolation(uniqueIndex),
                _world.DetailedMessageProvider.UniqueIndexCollisionBetweenTwoInstances(uniqueIndex, instance1, instance2)
            );
        }

        internal VallaraError.ExtendedMessage
        UniqueIndexCollisionBetweenManyInstances(VallaraIndex uniqueIndex, IEnumerable instances) {
            // Takes a non-generic IEnumerable, so any collection of the colliding instances can be
            // passed straight through to the detailed provider.
            return new VallaraError.ExtendedMessage(
                VallaraMetaStrings.UniqueIndexViolationMultiple(uniqueIndex),
                _world.DetailedMessageProvider.UniqueIndexCollisionBetweenManyInstances(uniqueIndex, instances)
            );
        }

        #endregion

        #region Persistent errors. 

        internal VallaraError.ExtendedMessage
        PrimaryKeyCollision(VallaraTransactable instance, VallaraTransactable alreadyExistingInstance, VallaraProperty propertyFromPK) {
            // This overload, which also receives the conflicting primary-key property, uses a
            // fixed resource text. The two-argument overload below instead formats its short text
            // from the instance.
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStringsBase.PrimaryKeyPropertyConflict,
                _world.DetailedMessageProvider.PrimaryKeyCollision(instance, alreadyExistingInstance, propertyFromPK)
            );
        }

        internal VallaraError.ExtendedMessage
        PrimaryKeyCollision(VallaraTransactable instance, VallaraTransactable alreadyExistingInstance) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.ObjectAlreadyExists(instance),
                _world.DetailedMessageProvider.PrimaryKeyCollision(instance, alreadyExistingInstance)
            );
        }

        internal VallaraError.ExtendedMessage
        PropertyModifiedOnBothSides(VallaraTransactable instance, VallaraProperty property) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStringsBase.PropertyModifiedOnBothSides,
                _world.DetailedMessageProvider.PropertyModifiedOnBothSides(instance, property)
            );
        }

        internal VallaraError.ExtendedMessage
        ObjectModifiedOnServer(VallaraTransactable modifiedInstance) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.ObjectModifiedInCache(modifiedInstance),
                _world.DetailedMessageProvider.ObjectModifiedOnServer(modifiedInstance)
            );
        }

        internal VallaraError.ExtendedMessage
        ObjectDeletedOnServer(VallaraTransactable deletedInstance) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.ObjectDeletedInCache(deletedInstance),
                _world.DetailedMessageProvider.ObjectDeletedOnServer(deletedInstance)
            );
        }

        internal VallaraError.ExtendedMessage ExportManagerConfigurationIsNotSet {
            get {
                // Because this is a property, a new message object is built on every read rather
                // than cached.
                return new VallaraError.ExtendedMessage(
                    /* normal message = */ VallaraMetaStringsBase.ExportManagerNoConfiguration,
                    _world.DetailedMessageProvider.ExportManagerConfigurationIsNotSet
                );
            }
        }

        internal VallaraError.ExtendedMessage
        ExportManagerInvalidFactoryName(string externalName) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.ExportManagerInvalidFactoryName(externalName),
                _world.DetailedMessageProvider.ExportManagerInvalidFactoryName(externalName)
            );
        }

        internal VallaraError.ExtendedMessage
        MandatoryPropertyIsNotSet(VallaraTransactable instance, VallaraProperty mandatoryProperty) {
            return new VallaraError.ExtendedMessage(
                /* normal message = */ VallaraMetaStrings.PropertyIsMandatory(mandatoryProperty),
                _world.DetailedMessageProvider.MandatoryPropertyIsNotSet(instance, mandatoryProperty)
            );
        }

        internal VallaraError.ExtendedMessage
        PKPropertyHasItsDefaultValue(VallaraTransactable instance, VallaraProperty propertyFromPK) {
            // Unlike the resource-based messages, this short text is an inline English literal
            // built from propertyFromPK.Name, so it does not go through any resource lookup.
            return new VallaraError.ExtendedMessage(
                "The property '" + propertyFromPK.Name + "' is not set",
                _world.DetailedMessageProvider.PKPropertyHasItsDefaultValue(instance, propertyFromPK)
            );
        }

        internal VallaraError.ExtendedMessage
        PKPropertyCantBeUpdated(VallaraTransactable instance, VallaraProperty propertyFromPK) {
            // The short text uses the property's FullName, whereas PKPropertyHasItsDefaultValue
            // uses the shorter Name.
            return new VallaraError.ExtendedMessage(
                "Invalid attempt to modify primary key: " + propertyFromPK.FullName,
                _world.DetailedMessageProvider.PKPropertyCantBeUpdated(instance, propertyFromPK)
            );
        }

        internal VallaraError.ExtendedMessage
        PKPropertyCantBeUpdatedInEditMode(VallaraTransactable instance, VallaraProperty propertyFromPK) {
            // Here the short text shows the instance, rendered through its ToString by string
            // concatenation. The property reaches only the detailed text.
            return new VallaraError.ExtendedMessage(
                "invalid attempt to modify primary key in edit mode: " + instance,
                _world.DetailedMessageProvider.PKPropertyCantBeUpdatedInEditMode(instance, propertyFromPK)
            );
        }

        internal VallaraError.ExtendedMessage
        PropertyUpdateFailed(VallaraTransactable instance, VallaraProperty property) {
            return new VallaraError.ExtendedMessage(
                "cannot set " + property.FullName,
                _world.DetailedMessageProvider.PropertyUpdateFailed(instance, property)
            );
        }

        internal VallaraError.ExtendedMessage CacheConflictsError {
            get {
                // CacheConflictsError and CacheConflictsWarning differ only in the resource and
                // the detailed-provider property they read. Both build a new message on each read.
                return new VallaraError.ExtendedMessage(
                    /* normal message = */ VallaraMetaStringsBase.CacheConflictsError,
                    _world.DetailedMessageProvider.CacheConflictsError
                );
            }
        }

        internal VallaraError.ExtendedMessage CacheConflictsWarning {
            get {
                return new VallaraError.ExtendedMessage(
                    /* normal message = */ VallaraMetaStringsBase.CacheConflictsWarning,
                    _world.DetailedMessageProvider.CacheConflictsWarning
                );
            }
        }

        internal VallaraError.ExtendedMessage
        TransactionStateMismatch(VallaraBaseObject.StateEnum wrongTransactionState) {
            // String concatenation renders the enum through ToString. That gives its member name,
            // or the plain number for a value that matches no member.
            return new VallaraError.ExtendedMessage(
                "bad transaction state: " + wrongTransactionState,
                _world.DetailedMessageProvider.TransactionStateMismatch(wrongTransactionState)
            );
        }

        internal VallaraError.ExtendedMessage
        CannotDeleteAnObjectOutsideScope(VallaraTransactable instance) {
            // The short text is the same for every instance; only the detailed text identifies
            // which instance could not be deleted.
            return new VallaraError.ExtendedMessage(
                "cannot delete object: transactionScope is missing",
                _world.DetailedMessageProvider.CannotDeleteAnObjectOutsideScope(instance)
            );
        }

        internal VallaraError.ExtendedMessage
        HistorizationIsDisabled {
            get {
                // A fixed literal with no parameters. Like the other properties, it builds a new
                // message on each read.
                return new VallaraError.ExtendedMessage(
                    "Historization is not enabled.",
                    _world.DetailedMessageProvider.HistorizationIsDisabled
                );
            }
        }
        #endregion
    }
    #endregion
}
