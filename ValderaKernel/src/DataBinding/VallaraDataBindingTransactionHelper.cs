/*
 * Drives the edit lifecycle of a data binding manager around a single transaction scope stored on
 * the manager. NewObject and EditObject open the scope for insert or update and set
 * CurrentEditMode. SubmitTransaction commits according to that mode, and CancelTransaction closes
 * the scope without committing. DeleteObject opens, deletes and commits in one call unless a scope
 * is already open, in which case the delete joins it. An assertion allows only one open scope per
 * manager, and closing always restores CurrentEditMode to InitialEditMode.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.DataBinding
{
    public static class VallaraDataBindingTransactionHelper
    {
        private static void _beginTransaction(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject, bool forInsert)
        {
            // Opening a second scope, for example calling NewObject twice without Submit or
            // Cancel, fails this assertion.
            VallaraCore.Assert(dataBindingManager.TransactionScope == null);
            dataBindingManager.TransactionScope = dataBindingObject.OpenTransactionScope(forInsert);
        }

        private static void _endTransaction(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject)
        {
            if (dataBindingManager.TransactionScope != null)
            {
                // When a binding object is given, it closes the scope itself; otherwise the scope
                // is disposed directly. Both fields are reset either way.
                if (dataBindingObject != null)
                    dataBindingObject.CloseTransactionScope(dataBindingManager.TransactionScope);
                else
                    dataBindingManager.TransactionScope.Dispose();
            }
            dataBindingManager.TransactionScope = null;
            dataBindingManager.CurrentEditMode = dataBindingManager.InitialEditMode;
        }

        private static VallaraErrorContainer _commitTransactionScope(VallaraTransactionScope scope, VallaraErrorContainer errorContainer)
        {
            const bool autoAccept = true;
            // Commits with autoAccept. A failed commit and a container that is not accepted both
            // throw VallaraException carrying the container; only an accepted commit returns it.
            if (scope.Commit(errorContainer, autoAccept))
            {
                if(errorContainer.IsAccepted(autoAccept))
                    return errorContainer;
                else
                    throw new VallaraException(errorContainer);
            }
            else
                throw new VallaraException(errorContainer);
        }

        private static void _commitTransaction(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject, VallaraErrorContainer errorContainer)
        {
            VallaraCore.Assert(dataBindingManager.TransactionScope != null);
            try
            {
                _commitTransactionScope(dataBindingManager.TransactionScope, errorContainer);
                // Runs only after a successful commit. On failure the scope stays open and the
                // edit mode is unchanged, so the caller can correct the data and submit again or
                // cancel.
                _endTransaction(dataBindingManager, dataBindingObject);
            }
            catch(VallaraException exception)
            {
                if (exception.ErrorContainer != null)
                    errorContainer = exception.ErrorContainer;
                else
                {
                    // For an exception without a container, the message becomes the global message
                    // if no error was recorded yet, and it is also added as an error.
                    if (errorContainer.ErrorCount == 0)
                        errorContainer.GlobalMessage = exception.Message;
                    errorContainer.AddError(exception.Message);
                }
            }
        }

        public static VallaraDataBindingObject NewObject(VallaraDataBindingManager dataBindingManager)
        {
            VallaraDataBindingObject dataBindingObject = dataBindingManager.NewBindingObject(null);
            _beginTransaction(dataBindingManager, dataBindingObject, true);
            dataBindingManager.CurrentEditMode = VallaraDataBindingManager.EditMode.Insert;
            return dataBindingObject;
        }

        public static VallaraErrorContainer DeleteObject(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject)
        {
            VallaraErrorContainer errorContainer = new VallaraErrorContainer();
            // With no open scope, the delete gets its own scope. If the commit failed, the scope
            // is still open, so it is closed here and the errors remain in the returned container.
            // With a scope already open, the delete is only committed by a later
            // SubmitTransaction.
            if (dataBindingManager.TransactionScope == null)
            {
                _beginTransaction(dataBindingManager, dataBindingObject, false);
                dataBindingObject.Transactable.Delete();
                _commitTransaction(dataBindingManager, dataBindingObject, errorContainer);
                if (dataBindingManager.TransactionScope != null)
                    _endTransaction(dataBindingManager, dataBindingObject);
            }
            else
            {
                dataBindingObject.Transactable.Delete();
            }
            return errorContainer;
        }

        /// <summary>
        /// Permet de passer en mode édition manuelleement 
        /// </summary>
        public static void EditObject(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject)
        {
            VallaraCore.Assert(dataBindingManager.TransactionScope == null);
            _beginTransaction(dataBindingManager, dataBindingObject, false);
            dataBindingManager.CurrentEditMode = VallaraDataBindingManager.EditMode.Update;
        }

        public static void AutoEdit(VallaraDataBindingManager dataBindingManager)
        {
            // Setting InitialEditMode as well makes _endTransaction return the manager to AutoEdit
            // after every transaction. Submit and Cancel treat AutoEdit as having nothing to do.
            dataBindingManager.CurrentEditMode = VallaraDataBindingManager.EditMode.AutoEdit;
            dataBindingManager.InitialEditMode = VallaraDataBindingManager.EditMode.AutoEdit;
        }

        private static void _insertObject(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject, VallaraErrorContainer errorContainer)
        {
            _commitTransaction(dataBindingManager, dataBindingObject, errorContainer);
        }

        private static void _updateObject(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject, VallaraErrorContainer errorContainer)
        {
            _commitTransaction(dataBindingManager, dataBindingObject, errorContainer);
        }

        public static void CancelTransaction(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject)
        {
            // Only Insert and Update have an open scope to close; any other mode leaves the
            // manager unchanged.
            switch (dataBindingManager.CurrentEditMode)
            {
                case VallaraDataBindingManager.EditMode.Insert:
                    _endTransaction(dataBindingManager, dataBindingObject);
                    break;
                case VallaraDataBindingManager.EditMode.Update:
                    _endTransaction(dataBindingManager, dataBindingObject);
                    break;
                default:
                    //Rien à traiter dans ce cas
                    break;
            }
        }

        public static VallaraErrorContainer SubmitTransaction(VallaraDataBindingManager dataBindingManager, VallaraDataBindingObject dataBindingObject)
        {
            VallaraErrorContainer errorContainer = new VallaraErrorContainer();
            // In any mode other than Insert or Update, an empty error container is returned and
            // nothing is committed.
            switch (dataBindingManager.CurrentEditMode)
            {
                case VallaraDataBindingManager.EditMode.Insert:
                    _insertObject(dataBindingManager, dataBindingObject, errorContainer);
                    break;
                case VallaraDataBindingManager.EditMode.Update:
                    _updateObject(dataBindingManager, dataBindingObject, errorContainer);
                    break;
                default:
                    //Rien à traiter dans ce cas
                    break;
            }
            return errorContainer;
        }
    }
}
