/*
 * Carries the outcome of an EDI operation. The success flag, message and no-op or error flags are
 * fixed when the object is built, while Document and Url can be set by callers afterwards. The
 * class is marked serializable so instances can be serialized with the standard runtime
 * serializers.
 */
using System;

namespace Eai.Services.Declarations.Model.Declaration
{
    [Serializable]
    public class EdiResult
    {
        private bool _result;
        private bool _connectionError;
        private string _message;
        private bool _isSagePortalError;
        private string _doc;
        private string _url;
        private bool _nothingToDo;

        /// <summary>
        /// With this overload IsConnectionError keeps its default of false and the nothingToDo
        /// argument is stored.
        /// </summary>
        public EdiResult(bool result, string message, bool isSagePortalError, bool nothingToDo)
        {
            _result = result;
            _message = message;
            _nothingToDo = nothingToDo;
        }

        /// <summary>
        /// Every result built through this overload reports IsConnectionError as true, whatever the
        /// arguments. It also records the portal-error flag, and NothingToDo stays false.
        /// </summary>
        public EdiResult(bool result, string message, bool isSagePortalError)
        {
            _result = result;
            _message = message;
            _connectionError = true;
            _isSagePortalError = isSagePortalError;
        }

        public bool NothingToDo
        {
            get { return _nothingToDo; }
        }

        public bool Result
        {
            get { return _result; }
        }

        public string Message
        {
            get { return _message; }
        }

        public bool IsConnectionError
        {
            get { return _connectionError; }
        }

        public bool IsSagePortalError
        {
            get { return _isSagePortalError; }
        }

        public string Document
        {
            set { _doc = value; }
            get { return _doc; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }
}
