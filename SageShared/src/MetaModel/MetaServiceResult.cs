/*
 * Data carriers for the outcome of a meta service call, serialized as XML or SOAP under the
 * framework namespace taken from MetaHelper. A result holds an overall severity, message and
 * identity plus an array of details, each with its own severity, message and path. The types hold
 * state only; nothing here computes, merges or checks severities.
 */
using System;
using System.Xml.Serialization;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// The result of a meta service call.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="ServiceResult", Namespace = MetaHelper.FrameworkNamespace)]
    [SoapTypeAttribute("ServiceResult", Namespace=MetaHelper.FrameworkNamespace)]
    [XmlRootAttribute("ServiceResult", Namespace=MetaHelper.FrameworkNamespace)]
    public class MetaServiceResult
    {
        /// <summary>
        /// Starts as None, the enum's zero member, until a caller sets it.
        /// </summary>
        private MetaSeverity _severity;
        private String _message;
        private String _identity;
        /// <summary>
        /// Starts null, so readers must handle a missing array as well as an empty one.
        /// </summary>
        private MetaServiceResultDetail[] _details;

        public MetaSeverity Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string Identity
        {
            get { return _identity; }
            set { _identity = value; }
        }
        public MetaServiceResultDetail[] Details
        {
            get { return _details; }
            set { _details = value; }
        }
    }

    [Serializable]
    [SoapType("ServiceResultDetail", Namespace=MetaHelper.FrameworkNamespace)]
    [XmlRoot("ServiceResultDetail", Namespace=MetaHelper.FrameworkNamespace)]
    [XmlType(TypeName="ServiceResultDetail", Namespace = MetaHelper.FrameworkNamespace)]
    public class MetaServiceResultDetail
    {
        private MetaSeverity _severity;
        private String _message;
        private String _path;

        public MetaSeverity Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
    }

    [Serializable]
    [XmlType(TypeName="Severity", Namespace=MetaHelper.FrameworkNamespace)]
    public enum MetaSeverity 
    {
        /// <summary>
        /// Declared without explicit values, so the members are numbered 0 to 3 in this order, and
        /// None is what an unset severity field holds.
        /// </summary>
        None,
        Information,
        Warning,
        Error,
    }
}
