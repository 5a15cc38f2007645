using System.Globalization;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Base class of the SQL message strings. The properties return unformatted templates;
    /// VallaraSqlStrings adds the formatting overloads.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public class VallaraSqlStringsBase
    {
        private static global::System.Resources.ResourceManager _resourceManager;

        private static object _internalSyncObject;

        static global::System.Globalization.CultureInfo _resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal VallaraSqlStringsBase() { }

        /// <summary>
        ///   Returns static object used to synchronize threads in class members access.
        /// </summary>
        public static object InternalSyncObject
        {
            // Creates the lock object once without a lock. CompareExchange keeps the first
            // instance even if threads race, so every caller gets the same object.
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    object temporaryObject = new object();
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, temporaryObject, null);
                }
                return _internalSyncObject;
            }
        }


        /// <summary>
        ///   Returns the cached Resource Manager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            // Double-checked creation: the second null test inside the lock stops two threads from
            // both building a manager.
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    System.Threading.Monitor.Enter(InternalSyncObject);
                    try
                    {
                        if (object.ReferenceEquals(_resourceManager, null))
                        {
                            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdera.Kernel.Sql.VallaraSqlStringsBase", typeof(VallaraSqlStringsBase).Assembly);
                            _resourceManager = temp;
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }

                return _resourceManager;
            }
        }

        /// <summary>
        ///   Returns the Culture informations.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            // A null culture makes GetString use the current UI culture of the thread.
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'AutoCommitError'.
        /// </summary>
        public static string AutoCommitError
        {
            get
            {
                return ResourceManager.GetString("AutoCommitError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'CommitFailed'.
        /// </summary>
        public static string CommitFailed
        {
            get
            {
                return ResourceManager.GetString("CommitFailed", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'ConnectionCloseError'.
        /// </summary>
        public static string ConnectionCloseError
        {
            get
            {
                return ResourceManager.GetString("ConnectionCloseError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'DatabaseBusyError'.
        /// </summary>
        public static string DatabaseBusyError
        {
            get
            {
                return ResourceManager.GetString("DatabaseBusyError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'RecordIsLockedError'.
        /// </summary>
        public static string RecordIsLockedError
        {
            get
            {
                return ResourceManager.GetString("RecordIsLockedError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'DatabaseCorruptedWithTrashMessage'.
        /// </summary>
        public static string DatabaseCorruptedWithTrashMessage
        {
            get
            {
                return ResourceManager.GetString("DatabaseCorruptedWithTrashMessage", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'DatabaseOdbcError'.
        /// </summary>
        public static string DatabaseOdbcError
        {
            get
            {
                return ResourceManager.GetString("DatabaseOdbcError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'InvalidSouche'.
        /// </summary>
        public static string InvalidSouche
        {
            get
            {
                return ResourceManager.GetString("InvalidSouche", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'LoginPasswordIncorrect'.
        /// </summary>
        public static string LoginPasswordIncorrect
        {
            get
            {
                return ResourceManager.GetString("LoginPasswordIncorrect", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'OdbcDatasourceMissing'.
        /// </summary>
        public static string OdbcDatasourceMissing
        {
            get
            {
                return ResourceManager.GetString("OdbcDatasourceMissing", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'ResultSetScanError'.
        /// </summary>
        public static string ResultSetScanError
        {
            get
            {
                return ResourceManager.GetString("ResultSetScanError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'RollbackFailed'.
        /// </summary>
        public static string RollbackFailed
        {
            get
            {
                return ResourceManager.GetString("RollbackFailed", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'SqlError'.
        /// </summary>
        public static string SqlError
        {
            get
            {
                return ResourceManager.GetString("SqlError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'StatementCloseError'.
        /// </summary>
        public static string StatementCloseError
        {
            get
            {
                return ResourceManager.GetString("StatementCloseError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'StatementUpdateCountError'.
        /// </summary>
        public static string StatementUpdateCountError
        {
            get
            {
                return ResourceManager.GetString("StatementUpdateCountError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'Table inconsistency will be fixed'.
        /// </summary>
        public static string TableInconsistency
        {
            get
            {
                return ResourceManager.GetString("TableInconsistency", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'TableQueryError'.
        /// </summary>
        public static string TableQueryError
        {
            get
            {
                return ResourceManager.GetString("TableQueryError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'TableVerificationError'.
        /// </summary>
        public static string TableVerificationError
        {
            get
            {
                return ResourceManager.GetString("TableVerificationError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'TCPProviderError'.
        /// </summary>
        public static string TCPProviderError
        {
            get
            {
                return ResourceManager.GetString("TCPProviderError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'WarningNeedSamePasswordInAccountingAndLegerDb'.
        /// </summary>
        public static string WarningNeedSamePasswordInAccountingAndLegerDb
        {
            get
            {
                return ResourceManager.GetString("WarningNeedSamePasswordInAccountingAndLegerDb", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'Back office database version is incompatible with ODBC version'.
        /// </summary>
        public static string BackofficeDbVersionIncompatibleWithODBCVersion
        {
            get
            {
                return ResourceManager.GetString("BackofficeDbVersionIncompatibleWithODBCVersion", _resourceCulture);
            }
        }
    }

    /// <summary>
    /// Hides the base members that take placeholders with methods that fill them in using
    /// string.Format. The format throws FormatException when the resource has more placeholders
    /// than the arguments passed.
    /// </summary>
    public sealed class VallaraSqlStrings : VallaraSqlStringsBase
    {
        /// <summary>
        ///   Returns the formatted resource string for 'DatabaseOdbcError'.
        /// </summary>
        internal static string DatabaseOdbcError(string url, string login)
        {
            return string.Format(VallaraSqlStringsBase.DatabaseOdbcError, url, login);
        }

        /// <summary>
        ///   Returns the formatted resource string for 'StatementUpdateCountError'.
        /// </summary>
        internal static string StatementUpdateCountError(string sqlRequest, int modifiedCount, int expectedCount)
        {
            return string.Format(VallaraSqlStringsBase.StatementUpdateCountError, sqlRequest, modifiedCount, expectedCount);
        }

        /// <summary>
        ///   Returns the resource string for 'DatabaseBusyError'.
        /// </summary>
        public static string DatabaseBusyError
        {
            get
            {
                return VallaraSqlStringsBase.DatabaseBusyError;
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'OdbcDatasourceMissing'.
        /// </summary>
        public static string OdbcDatasourceMissing(string message)
        {
            return string.Format(VallaraSqlStringsBase.OdbcDatasourceMissing, message);
        }
    }
}
