/*
 * Defines an exception that carries a message plus optional companions: an error container, a
 * detailed message, extra data, a remote traceback and a source location. Its Message getter
 * returns the deserialized text when there is one, and otherwise the base message with the
 * location appended when one was set. Static helpers walk InnerException chains to build nested
 * messages and stack traces, to find the first error container, and to unwrap reflection and
 * type-initialization wrappers. A static timestamp, recorded when an OutOfMemoryException is
 * wrapped, lets IsOutOfMemory report whether such a failure happened recently.
 */
using System;
using System.Runtime.Serialization;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    using DateTime = System.DateTime;
    /// <summary>Base class for all VALLARA exceptions.</summary>
    //-----------------------------------------------------------------------------
    [Serializable]
// ReSharper disable once InheritdocConsiderUsage
    public class VallaraException : ApplicationException
    {
        #region Fields
        //-----------------------------------------------------------------------------
        private const long UnixEpochTicks = 621355968000000000L;

        /// <summary>
        /// Set only by the constructors that take a VallaraErrorContainer, and null otherwise.
        /// </summary>
        private VallaraErrorContainer _errorContainer;
        private readonly string _detailedMessage;

        private string _remoteTraceback;

        /// <summary>
        /// Set by SetExtendedLocation; while it is false, Message ignores the location fields.
        /// </summary>
        private bool _haveExtendedLocation;
        private int _lineNumber;
        private int _charNumber;
        private string _source;
        private string _sourceString;

        /// <summary>
        /// Shared by all instances. It holds milliseconds counted from UnixEpochTicks at the last
        /// time an OutOfMemoryException was wrapped, and is zero until then.
        /// </summary>
        private static long _outOfMemoryMillis;

         private readonly object _extraData;
         #endregion

         #region Constructors & Deconstructor

        /// <summary>Default Constructor.</summary>
        /// <param name="inner">The exception wrapped by the private exception.</param>
        /// <param name="message">The message to associate with this Exception.</param>
        //-----------------------------------------------------------------------------
        public VallaraException(Exception inner, string message)
            : base(message, inner)
        {
            // Records when the wrapped failure was an out-of-memory one, for IsOutOfMemory. Ticks
            // become milliseconds by dividing by TicksPerMillisecond, which is 10,000.
            if (inner is OutOfMemoryException)
            {
                _outOfMemoryMillis = (DateTime.Now.Ticks - UnixEpochTicks)
                                     / TimeSpan.TicksPerMillisecond;
            }
        }

        //-----------------------------------------------------------------------------
        internal //
            VallaraException(Exception inner, VallaraError.ExtendedMessage message)
            : this(inner, message.Message)
        {
            // The chained constructor sets only the base message; the detailed text is kept apart
            // and exposed through DetailedMessage.
            _detailedMessage = message.DetailedMessage;
        }

        //-----------------------------------------------------------------------------
        public VallaraException(Exception inner, VallaraStringResourceDelegate message)
            : this(inner, message())
        {}

        //-----------------------------------------------------------------------------
        internal VallaraException(VallaraError.ExtendedMessage extendedMessage) : this(extendedMessage, null)
        { }

        //-----------------------------------------------------------------------------
        internal VallaraException(VallaraError.ExtendedMessage extendedMessage, object extraData) : base(extendedMessage.Message)
        {
            _detailedMessage = extendedMessage.DetailedMessage;
            _extraData = extraData;
        }

        //-----------------------------------------------------------------------------
        //-----------------------------------------------------------------------------
        /// <summary>Creates an exception with the specified message.</summary>
        /// <param name="message">Message to associate to this exception</param>

        public VallaraException(string message)
            : base(message)
        {}
        /// <summary>
        /// The message is computed once here from MessageForExceptions. Entries added to the
        /// container later do not change this exception's message, although ErrorContainer still
        /// shows them.
        /// </summary>
        public VallaraException(VallaraErrorContainer errorContainer)
            : this(errorContainer.MessageForExceptions, errorContainer)
        { }

        //-----------------------------------------------------------------------------
        //-----------------------------------------------------------------------------
        /// <summary>Creates a new <see cref="VallaraException"></see> from and error container object whose
        /// error must be localized already.</summary>
        /// <param name="message">message</param>
        /// <param name="errorContainer">An error container object the exception will encapsulate.</param>
        public //
            VallaraException(string message, VallaraErrorContainer errorContainer)
            : this(message)
        {
            _errorContainer = errorContainer;
        }

        //-----------------------------------------------------------------------------
        //  Construct an Exception object using a given format that will not be looked into the resource files.
        public VallaraException(string message, object extraData)
            : base(message)
        {
            _extraData = extraData;
        }

        //-----------------------------------------------------------------------------
        public VallaraException(VallaraStringResourceDelegate message) : base(message())
        {}

        //-----------------------------------------------------------------------------
        public VallaraException(string message, string remoteTraceback)
            : base(message)
        {
            _remoteTraceback = remoteTraceback;
        }

        //-----------------------------------------------------------------------------
        /// <summary> Constructor for Serialization</summary>
        public VallaraException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // On the receiving side the stored string is passed through
            // VallaraExceptionClientSideMessage. Whenever the result is non-empty, Message returns
            // it in place of the base text and location.
            SerializedMessage = VallaraCoreStrings.VallaraExceptionClientSideMessage(info.GetString(KeyForSerializedMessage));
        }
        #endregion
        private const string KeyForSerializedMessage = "SerializedMessage";
        protected string SerializedMessage;
        /// <summary>
        /// A static switch shared by every instance. When it is true, serialization writes the
        /// whole inner-exception chain text from GetFullMessage instead of Message alone.
        /// </summary>
        public static bool SerializeFullMessage = false;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Beyond the base data, only one string is added, under KeyForSerializedMessage, and
            // the serialization constructor reads it back.
            base.GetObjectData(info, context);
            if (SerializeFullMessage)
                info.AddValue(KeyForSerializedMessage, GetFullMessage(this));
            else
                info.AddValue(KeyForSerializedMessage, Message);
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Get the VallaraErrorContainer attached to this exception
        /// returns the objectContainer or null if none
        /// </summary>
        public VallaraErrorContainer ErrorContainer
        {
            get { return _errorContainer; }
        }

        //-----------------------------------------------------------------------------
        public string DetailedMessage
        {
            get
            {
                return _detailedMessage;
            }
        }
        //-----------------------------------------------------------------------------
        public string RemoteTraceback
        {
            get { return _remoteTraceback; }
        }

        //-----------------------------------------------------------------------------
        protected virtual bool SendMessageToRemoteClient
        {
            // Mirrors the static SerializeFullMessage flag; a derived class can override it to
            // answer per exception.
            get
            {
                return SerializeFullMessage;
            }
        }

        //-----------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                // Only the serialization constructor sets this, so a deserialized exception
                // reports that text unchanged.
                if (!string.IsNullOrEmpty(SerializedMessage))
                {
                    return SerializedMessage;
                }

                string retVal = base.Message;		// exception's Message
                // add extended location if there is one
                if (_haveExtendedLocation)
                {
                    retVal = retVal + " <" + _source;
                    if (_lineNumber >= 0)
                        retVal = retVal + ", " + _lineNumber + ", " + _charNumber;
                    if (_sourceString != null)
                    {
                        retVal = retVal + ", " + _sourceString;
                    }
                    retVal += "> ";
                }

                return retVal;		// return exception's Message
            }
        }

        [Obsolete("use ex.InnerException instead")]
        public static Exception GetInnerException(Exception ex)
        {
            return ex.InnerException;
        }

        [Obsolete("use ex.GetBaseException() instead")]
        public static Exception GetBaseException(Exception ex)
        {
            return ex.GetBaseException();
        }

        #region ExtraData
        //-----------------------------------------------------------------------------
        public object ExtraData
        {
            get
            {
                return _extraData;
            }
        }

        /// <summary>
        /// Falls back to the exception type's full name when Message is null or empty.
        /// </summary>
        private static string _getThrowableMessage(Exception ex)
        {
            string strMessage = ex.Message;
            if (strMessage == null || strMessage.Length == 0)
            {
                strMessage = ex.GetType().FullName;
            }
            return strMessage;
        }

        public static string GetMessage(Exception ex)
        {
            return _getThrowableMessage(ex);
        }

        public static string GetFullMessage(Exception ex)
        {
            // Nests messages recursively from the outermost inward: outer 'A' with inner 'B',
            // which wraps 'C', gives 'A [B [C]]'.
            Exception inner = ex.InnerException;
            string outerMessage = GetMessage(ex);
            return inner == null ? outerMessage : outerMessage + " [" + GetFullMessage(inner) + "]";
        }

        public override string ToString()
        {
            // Returns only the message through GetMessage, with no type name or stack trace.
            return GetMessage(this);
        }

        //-----------------------------------------------------------------------------
        public static string GetErrorTrace(Exception ex)
        {
            VallaraException uex = ex as VallaraException;
            if (uex != null)
            {
                // Only a VallaraException whose container holds at least one entry yields text;
                // any other exception gives an empty string.
                if (uex._errorContainer != null && uex._errorContainer.ErrorCount > 0)
                    return uex._errorContainer.MessageForExceptions;
            }

            return ""; //$NON-NLS-1$
        }

        public static string GetFullStackTrace(Exception ex)
        {
            Exception inner = ex.InnerException;
            // The inner trace is built first and placed in front, so the result reads from the
            // innermost exception outward. Each block is the message, a CRLF, the frames and
            // another CRLF.
            string innerTrace = inner == null ? "" : GetFullStackTrace(inner);
            string curFrame = ex.StackTrace;
            // StackTrace is null for an exception that was never thrown, so the current call stack
            // is used instead.
            if (curFrame == null)
            {
                curFrame = GetStackTrace();
            }
            return innerTrace + ex.Message + "\r\n" //$NON-NLS-1$
                    + curFrame + "\r\n"; //$NON-NLS-1$
        }

        //-----------------------------------------------------------------------------
        public static VallaraErrorContainer GetErrorContainer(Exception ex)
        {
            // Null ends the recursion when the chain runs out without a container being found.
            if (ex == null) return null;

            if (ex is VallaraException)
            {
                VallaraException uex = (VallaraException)ex;
                if (uex.ErrorContainer != null) return uex.ErrorContainer;
            }

            // Returns the first container found while walking the inner chain from the outermost
            // exception. VallaraExceptions that have no container are skipped.
            return GetErrorContainer(ex.InnerException);
        }

        //-----------------------------------------------------------------------------
        private //
            static Exception _unwrapThrowable(Exception ex)
        {
            // Peels wrapper exceptions repeatedly: a TargetInvocationException that wraps a
            // TypeInitializationException that wraps X returns X. If a wrapper has no inner
            // exception, the result is null.
            if ((ex is TypeInitializationException) ||
                (ex is System.Reflection.TargetInvocationException))
            {
                return _unwrapThrowable(ex.InnerException);
            }
            return ex;
        }

        //-----------------------------------------------------------------------------
        public static Exception Unwrap(Exception ex)
        {
            return _unwrapThrowable(ex);
        }

        /// <summary>
        /// Returns its argument unchanged, without looking at the inner chain.
        /// </summary>
        public static Exception TryRethrowInner(Exception ex)
        {
            return ex;
        }

        //-----------------------------------------------------------------------------

        //-----------------------------------------------------------------------------
        public //
            void SetExtendedLocation(string source, string sourceString, int lineNumber, int charNumber)
        {
            // Turns on the location suffix in Message; a negative lineNumber leaves out the line
            // and character numbers.
            _haveExtendedLocation = true;
            _lineNumber = lineNumber;
            _charNumber = charNumber;
            _source = source;
            _sourceString = sourceString;
        }

        //-----------------------------------------------------------------------------
        public //
            bool HaveExtendedLocation()
        {
            return _haveExtendedLocation;
        }
        #endregion ExtraData

        /// <summary>
        /// Gets the current stack trace.
        /// </summary>
        public static string GetStackTrace()
        {
            return System.Environment.StackTrace;
        }

        public static bool IsOutOfMemory(int slackMillis)
        {
            // True when now is within slackMillis of the last recorded out-of-memory time.
            // Recorded at 1,000,000 ms with now at 1,000,300 ms gives 300, so a slack of 500
            // returns true and a slack of 200 returns false. Before any such failure the stored
            // value is zero, so the difference is the whole current count from UnixEpochTicks.
            return Math.Abs(((DateTime.Now.Ticks - UnixEpochTicks)
                             / TimeSpan.TicksPerMillisecond) - _outOfMemoryMillis) < slackMillis;
        }

     }
}
