/*
 * Base class for the detailed messages used on unique-index, primary-key, concurrency,
 * mandatory-property, transaction-state and export errors. Every member here returns null except
 * BizlogMetaModelVersionMismatch, which forwards to VallaraMetaStrings. A subclass supplies text
 * by overriding the members it needs. The constructor is protected internal, so instances come
 * only from subclasses or from code in the same assembly.
 */
using System.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Core
{
    public class VallaraDetailedMessageProvider
    {
        protected internal VallaraDetailedMessageProvider()
        {

        }

        protected internal virtual string UniqueIndexCollisionBetweenTwoInstances(VallaraIndex uniqueIndex, VallaraBaseObject instance1, VallaraBaseObject instance2)
        {
            return null;
        }

        protected internal virtual string UniqueIndexCollisionBetweenManyInstances(VallaraIndex uniqueIndex, IEnumerable instances)
        {
            return null;
        }

        /// <summary>
        /// This overload also receives the primary-key property; the one below gets only the two
        /// instances.
        /// </summary>
        protected internal virtual string PrimaryKeyCollision(VallaraTransactable instance, VallaraTransactable alreadyExistingInstance, VallaraProperty propertyFromPK)
        {
            return null;
        }
        protected internal virtual string PrimaryKeyCollision(VallaraTransactable instance, VallaraTransactable alreadyExistingInstance)
        {
            return null;
        }

        protected internal virtual string PropertyModifiedOnBothSides(VallaraTransactable instance, VallaraProperty property)
        {
            return null;
        }
        protected internal virtual string ObjectModifiedOnServer(VallaraTransactable modifiedInstance)
        {
            return null;
        }
        protected internal virtual string ObjectDeletedOnServer(VallaraTransactable deletedInstance)
        {
            return null;
        }

        protected internal virtual string ExportManagerConfigurationIsNotSet { get { return null; } }
        protected internal virtual string ExportManagerInvalidFactoryName(string externalName)
        {
            return null;
        }

        protected internal virtual string MandatoryPropertyIsNotSet(VallaraTransactable instance, VallaraProperty mandatoryProperty)
        {
            return null;
        }

        /// <summary>
        /// Each primary-key message here gets the instance and the key property concerned.
        /// </summary>
        protected internal virtual string PKPropertyHasItsDefaultValue(VallaraTransactable instance, VallaraProperty propertyFromPK)
        {
            return null;
        }

        protected internal virtual string PKPropertyCantBeUpdated(VallaraTransactable instance, VallaraProperty propertyFromPK)
        {
            return null;
        }

        protected internal virtual string PKPropertyCantBeUpdatedInEditMode(VallaraTransactable instance, VallaraProperty propertyFromPK)
        {
            return null;
        }

        protected internal virtual string PropertyUpdateFailed(VallaraTransactable instance, VallaraProperty property)
        {
            return null;
        }

        //Called when transactive cache contains some queries with conflicts
        protected internal virtual string CacheConflictsError { get { return null; } }
        /// <summary>
        /// Property counterpart of CacheConflictsError, also null here.
        /// </summary>
        protected internal virtual string CacheConflictsWarning { get { return null; } }
        
        /// <summary>
        /// Receives the state value that did not match.
        /// </summary>
        protected internal virtual string TransactionStateMismatch(VallaraBaseObject.StateEnum wrongTransactionState)
        {
            return null;
        }

        protected internal virtual string CannotDeleteAnObjectOutsideScope(VallaraTransactable instance)
        {
            return null;
        }

        /// <summary>
        /// The only member with a non-null default: it passes the database and application version
        /// numbers, in that order, to VallaraMetaStrings.
        /// </summary>
        protected internal virtual string BizlogMetaModelVersionMismatch(int databaseBizlogVersion, int applicationBizlogVersion)
        {
            return VallaraMetaStrings.BizlogMetaModelVersionMismatch(databaseBizlogVersion, applicationBizlogVersion);
        }

        /// <summary>
        /// Null like the others until a subclass overrides it.
        /// </summary>
        protected internal virtual string HistorizationIsDisabled
        {
            get { return null; }
        }
    }
}
