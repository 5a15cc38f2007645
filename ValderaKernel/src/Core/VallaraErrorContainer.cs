/*
 * Collects errors, warnings and information entries raised during processing into one locked
 * collection, and turns them into exception text. Every public Add overload, except Add itself,
 * goes through the _addError chain. That chain turns a null ExtendedMessage or null text into
 * empty text, then drops the new entry when Lookup already finds one of equal or higher severity
 * for the same object and property. Lookup resolves underscore-joined property paths by calling
 * getters through reflection, then matches stored entries by object equality, by shared cached
 * business object and by property name. Counting, acceptance and MessageForExceptions all read the
 * same collection, and VallaraException takes its message and a reference to the container from
 * here.
 */
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Core
{
    /// <summary>The container holding all errors encountered while processing.</summary>
    //-----------------------------------------------------------------------------
    [System.Serializable]
    public sealed class VallaraErrorContainer : VallaraScriptable
    {
        #region Internal Members

        /// <summary>
        /// Builds the text used as the exception message: a header line, then at most five
        /// tab-indented entries. The header is GlobalMessage, or the Error severity label when
        /// GlobalMessage is null or empty. Errors come first, warnings only fill the slots the
        /// errors leave, and information entries are never listed. Example: three errors and four
        /// warnings give the header, three errors and two warnings; six errors give the header and
        /// the first five errors.
        /// </summary>
        internal string MessageForExceptions
        {
            get
            {
                const int maximumErrors = 5;

                StringBuilder resultingMessage = new StringBuilder();
                if (string.IsNullOrEmpty(GlobalMessage))
                {
                    resultingMessage.AppendLine(VallaraError.SeverityEnum.Error.Label);
                }
                else
                {
                    resultingMessage.AppendLine(GlobalMessage);
                }

                int errorCount = 0;
                foreach (VallaraError error in _getEvents(VallaraError.SeverityEnum.Error))
                {
                    resultingMessage.Append('\t');
                    resultingMessage.AppendLine(error.MessageForExceptions);

                    errorCount++;
                    // Returning here rather than breaking keeps the warning loop from running once
                    // errors have taken all five slots.
                    if (errorCount == maximumErrors)
                    {
                        return resultingMessage.ToString();
                    }
                }

                foreach (VallaraError warning in _getEvents(VallaraError.SeverityEnum.Warning))
                {
                    resultingMessage.Append('\t');
                    resultingMessage.AppendLine(warning.MessageForExceptions);

                    // The count carries on from the error loop, so warnings only use the slots
                    // that remain.
                    errorCount++;
                    if (errorCount == maximumErrors)
                    {
                        break;
                    }
                }

                return resultingMessage.ToString();
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Holds every entry in the order it was added; writers, Lookup and the counting members
        /// lock on its SyncRoot.
        /// </summary>
        private readonly VallaraCollection _errors;
        /// <summary>
        /// Backs GlobalMessage. It starts as an empty string, so the exception header falls back to
        /// the Error label until a message is set.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Lazily yields the entries of exactly one severity, in collection order;
        /// MessageForExceptions consumes it.
        /// </summary>
        private IEnumerable<VallaraError> _getEvents(VallaraError.SeverityEnum severity)
        {
            foreach (VallaraError error in _errors)
            {
                if (error.Severity == severity)
                {
                      yield return error;
                }
            }
        }

        #endregion

        #region Methods

        //-----------------------------------------------------------------------------
        public VallaraErrorContainer()
        {
            _errorMessage = string.Empty;
            _errors = VallaraError.Domain.NewCollection();
        }

        //-----------------------------------------------------------------------------
        /// <summary>Get or set a global error message.</summary>
        /// <remarks>If a global error message is not set nor errors are reported then VallaraException.Message is set to default message "[Error]".
        /// If a global message is not set and errors are reported then VallaraException.Message is set to default message "[Error]",
        /// followed by a 5 line summary of errors.</remarks>
        public string GlobalMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        //-----------------------------------------------------------------------------
        private void _addError(VallaraError.SeverityEnum severity, VallaraPropertyContainer obj, string property, VallaraError.ExtendedMessage message)
        {
            // A null ExtendedMessage becomes empty text with no detail, so this path never passes
            // a null message on to the stored entry.
            if (message == null)
            {
                _addError(severity, obj, property, string.Empty, null);
            }
            else
            {
                _addError(severity, obj, property, message.Message, message.DetailedMessage);
            }
        }

        //-----------------------------------------------------------------------------
        private void _addError(VallaraError.SeverityEnum severity, VallaraPropertyContainer obj, string property, string message)
        {
            // Null text is replaced by an empty string, and no detailed message is attached.
            _addError(severity, obj, property, message ?? string.Empty, null); //$NON-NLS-1$
        }

        //-----------------------------------------------------------------------------
        private //
            void _addError(VallaraError.SeverityEnum severity, VallaraPropertyContainer obj, string property, string message, string detailedMessage)
        {
            // The duplicate check only applies to entries tied to an object or a named property.
            // Free-standing messages, with a null object and a null or empty property, are always
            // appended, so the same global text can be stored twice.
            if (obj != null || !string.IsNullOrEmpty(property))
            {
                var errorInSameProper = Lookup(obj, property);
                if (errorInSameProper != null && errorInSameProper.Severity.I >= severity.I)
                {
                    return;
                }
            }

            VallaraError error = new VallaraError(severity, obj, property, message, detailedMessage);

            // Appends under SyncRoot, the same lock that Lookup, GetErrorCount and the Errors and
            // ErrorCount getters take.
            lock (_errors.SyncRoot)
            {
                _errors.Add(error);
            }
        }

        /// <summary>Add an error within error container</summary>
        public void Add(VallaraError error)
        {
            // Unlike the AddError, AddWarning and AddInformation overloads, this appends the given
            // entry as it is, with no duplicate check against stored entries.
            lock (_errors.SyncRoot)
            {
                _errors.Add(error);
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>Create a new exception from this error container.</summary>
        /// <returns>A newly created VallaraException</returns>
        public //
            VallaraException ToException()
        {
            // The exception's message is MessageForExceptions as it reads at this moment, and the
            // exception keeps a reference to this container.
            return new VallaraException(this);
        }

        #region *** AddError ***

        //-----------------------------------------------------------------------------
        //-----------------------------------------------------------------------------
        /// <summary>Adds an error to this error container. There will be no localization performed on the errors.</summary>
        /// <remarks>
        /// <para>
        /// <code>
        /// errorContainer.AddError("Accounting year does not exist.");
        /// </code>
        /// </para>
        /// </remarks>
        /// <param name="message">The error message to add to this error container.</param>
        public //
            void AddError(string message)
        {
            // Passes null for both object and property, so the entry is global and skips the
            // duplicate check in _addError.
            _addError(VallaraError.SeverityEnum.Error, null, null, message);
        }

        //-----------------------------------------------------------------------------
        public void AddError(VallaraPropertyContainer obj, string propertyName, string message)
        {
            _addError(VallaraError.SeverityEnum.Error, obj, propertyName, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddError(VallaraPropertyContainer obj, VallaraProperty property, string message)
        {
            // A null property becomes an empty name; every VallaraProperty overload below maps it
            // the same way.
            _addError(VallaraError.SeverityEnum.Error, obj, property == null ? string.Empty : property.Name, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddWarning(string message)
        {
            _addError(VallaraError.SeverityEnum.Warning, null, null, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddWarning(VallaraPropertyContainer obj, VallaraProperty property, string message)
        {
            _addError(VallaraError.SeverityEnum.Warning, obj, property == null ? string.Empty : property.Name, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddWarning(VallaraPropertyContainer obj, string propertyName, string message)
        {
            _addError(VallaraError.SeverityEnum.Warning, obj, propertyName, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddInformation(string message)
        {
            _addError(VallaraError.SeverityEnum.Information, null, null, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddInformation(VallaraPropertyContainer obj, VallaraProperty property, string message)
        {
            _addError(VallaraError.SeverityEnum.Information, obj, property == null ? string.Empty : property.Name, message);
        }

        //-----------------------------------------------------------------------------
        public //
            void AddInformation(VallaraPropertyContainer obj, string propertyName, string message)
        {
            _addError(VallaraError.SeverityEnum.Information, obj, propertyName, message);
        }

        //-----------------------------------------------------------------------------

        internal void AddError(VallaraError.ExtendedMessage message)
        {
            // The ExtendedMessage overloads keep the detailed message on the stored entry, while
            // the string overloads leave it null.
            _addError(VallaraError.SeverityEnum.Error, null, null, message);
        }

        internal void AddError(VallaraPropertyContainer obj, string propertyName, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Error, obj, propertyName, message);
        }

        internal void AddError(VallaraPropertyContainer obj, VallaraProperty property, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Error, obj, property == null ? string.Empty : property.Name, message);
        }

        internal void AddWarning(VallaraPropertyContainer obj, VallaraProperty property, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Warning, obj, property == null ? string.Empty : property.Name, message);
        }

        internal void AddWarning(VallaraPropertyContainer obj, string propertyName, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Warning, obj, propertyName, message);
        }

        internal void AddInformation(VallaraPropertyContainer obj, VallaraProperty property, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Information, obj, property == null ? string.Empty : property.Name, message);
        }

        internal void AddInformation(VallaraPropertyContainer obj, string propertyName, VallaraError.ExtendedMessage message)
        {
            _addError(VallaraError.SeverityEnum.Information, obj, propertyName, message);
        }

        #endregion

        #region *** Lookup ***
        //-----------------------------------------------------------------------------
        private //
            static bool _matchesProperty(VallaraPropertyContainer obj, string propertyName, VallaraError error)
        {
            string errorPropertyName = error.Property;
            // The first test compares the stored name with the requested one under the invariant
            // culture, ignoring case, so 'amount' matches 'Amount'.
            if (errorPropertyName.Equals(propertyName, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return true; // ok
            }

            // Otherwise the requested name is resolved to property metadata through the factory of
            // a base object or, failing that, of a serializable object. That metadata then decides
            // whether the stored name refers to it. Any other container type only matches through
            // the name test above.
            VallaraBaseObject bizObj = obj as VallaraBaseObject;
            VallaraProperty targetProperty = null;
            if (bizObj != null)
            {
                targetProperty = bizObj.GetFactory().GetPropertyByName(propertyName);
            }
            else
            {
                VallaraSerializableObject svrObj = obj as VallaraSerializableObject;
                if (svrObj != null)
                {
                    targetProperty = svrObj.GetFactory().GetPropertyByName(propertyName);
                }
            }
            if (targetProperty != null && targetProperty.MatchesError(error.Property))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>Lookup for an error related to specified property and resolve with more recent business object when possible.</summary>
        public //
            VallaraError Lookup(VallaraPropertyContainer obj, string property)
        {
            // No error is tied to a missing property name.
            if (property == null) return null;
            #region Attempt to resolve with most recent business object by removing name prefix (may help if the property to query is a computed one)

            {
                int underscoreIndex;
                // Walks an underscore path one segment at a time. For 'Customer_Address_City' it
                // looks for a parameterless get_Customer on obj's class type, evaluates it, and
                // goes on with 'Address_City' on the returned object, then with 'City'. The walk
                // stops, leaving obj and the rest of the path as they are, once obj is not a
                // VallaraClassInstance, has no factory, or lacks a matching getter.
                while ((underscoreIndex = property.IndexOf('_')) >= 0)
                {
                    string propertyNameCandidate = property.Substring(0, underscoreIndex);
                    VallaraClassInstance bizObject = obj as VallaraClassInstance;
                    if (bizObject == null)
                    {
                        break;
                    }
                    VallaraClass theCurObjClass = bizObject.GetFactory();
                    if (theCurObjClass == null)
                    {
                        break;
                    }
                    System.Reflection.MethodInfo methGetPropertyMethod = //
                        VallaraReflect.LookupMethod(theCurObjClass.Type, "get_" + propertyNameCandidate, VallaraReflect.EmptyTypeArray); //$NON-NLS-1$
                    if (methGetPropertyMethod == null)
                    {
                        break;
                    }
                    // The getter's result replaces obj before the prefix is dropped, so later
                    // matching is done against the nested object.
                    obj = (VallaraPropertyContainer)VallaraReflect.EvalMethod(obj, methGetPropertyMethod, VallaraArray.Empty);

                    property = property.Substring(underscoreIndex + 1);
                }
            }
            #endregion

            // Holds the best match so far, and stays null when no entry matches.
            VallaraError theRetVal = null;
            lock (_errors.SyncRoot)
            {
                foreach (VallaraError curErr in _errors)
                {
                    // Entries without a property name are global messages and can never match a
                    // property lookup.
                    if (string.IsNullOrEmpty(curErr.Property))
                    {
                        continue;
                    }
                    bool theValid = false;
                    object theErrorObj = curErr.Object;

                    // resolve with most recent business objects
                    if (VallaraCore.AreEqual(obj, theErrorObj) || theErrorObj == null)
                    {
                        // An entry with no object matches whatever object is queried, as long as
                        // the property matches too.
                        theValid = true;
                    }
                    // A second route applies when both the queried object and the entry's object
                    // are business-logic layer objects. They count as the same if their contexts
                    // report equal CurrentInCache objects, so two distinct instances that share
                    // one cached current object are treated alike.
                    VallaraBaseObject theCurBOBj = obj as VallaraBaseObject;
                    VallaraBaseObject theErrorBOBj = theErrorObj as VallaraBaseObject;
                    if (theCurBOBj != null
                        && theCurBOBj.Layer == VallaraBaseObject.LayerEnum.Bizlog
                        && theErrorBOBj != null
                        && theErrorBOBj.Layer == VallaraBaseObject.LayerEnum.Bizlog
                        )
                    {
                        VallaraBaseObject theCurBO = theCurBOBj.BizlogContext.CurrentInCache;
                        VallaraBaseObject theErrorBO = theErrorBOBj.BizlogContext.CurrentInCache;
                        if (theCurBO != null
                            && VallaraCore.AreEqual(theCurBO, theErrorBO)
                            )
                        {
                            theValid = true;
                        }
                    }
                    if (theValid && _matchesProperty(obj, property, curErr))
                    {
                        // keep the most severe error.
                        if (theRetVal == null || theRetVal.Severity.I < curErr.Severity.I)
                        {
                            // The comparison is strict, so among matches of equal severity the
                            // first one stored wins.
                            theRetVal = curErr;
                        }
                    }
                }
            }
            return theRetVal;
        }

        //-----------------------------------------------------------------------------
        public int GetErrorCount(VallaraError.SeverityEnum severity)
        {
            // Counts entries of exactly the given severity; other levels are not included, so the
            // Error count leaves warnings out.
            int severityCount = 0;
            lock (_errors.SyncRoot)
            {
                foreach (VallaraError err in _errors)
                {
                    if (err.Severity == severity)
                    {
                        severityCount++;
                    }
                }
            }
            return severityCount;
        }

        //-----------------------------------------------------------------------------
        public //
            bool IsAccepted(bool acceptWarnings)
        {
            // Errors always reject. Warnings reject only when acceptWarnings is false, and
            // information entries never do. Example: one warning and no errors give true for
            // IsAccepted(true) and false for IsAccepted(false).
            if (GetErrorCount(VallaraError.SeverityEnum.Error) > 0)
            {
                return false;
            }

            if (!acceptWarnings && GetErrorCount(VallaraError.SeverityEnum.Warning) > 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        //-----------------------------------------------------------------------------
        public VallaraCollection Errors
        {
            get
            {
                lock (_errors.SyncRoot)
                {
                    // Callers receive the result of MakeReadOnly, taken under the lock, rather
                    // than the field itself.
                    return _errors.MakeReadOnly();
                }
            }
        }

        //-----------------------------------------------------------------------------
        public int ErrorCount
        {
            get
            {
                lock (_errors.SyncRoot)
                {
                    return _errors.Count;
                }
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Replace the errors in this container by the errors in the specified container
        /// </summary>
        /// <param name="container">to fill from</param>
        public void CopyFrom(VallaraErrorContainer container)
        {
            // The global message is taken over together with the entries, so an exception built
            // from this container gets the source's header.
            _errorMessage = container._errorMessage;
            lock (_errors.SyncRoot)
            {
                _errors.FillFrom(container._errors);
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>Get information about this error container. This information is build from the list of errors it contains.</summary>
        public string ComplementaryInformations
        {
            get
            {
                // Joins every entry's message, each preceded by ' - '. Entries 'A' and 'B' give '
                // - A - B', and an empty container gives an empty string.
                string result = string.Empty;
                foreach (VallaraError curError in Errors)
                {
                    result = result + " - " + curError.Message; //$NON-NLS-1$
                }
                return result;
            }
        }

        #endregion
    }
}
