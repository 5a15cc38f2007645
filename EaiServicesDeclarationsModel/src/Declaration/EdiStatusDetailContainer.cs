/*
 * Carries one status detail of a declaration as plain values. The fields cover the debtor and
 * recipient, status and messages, period bounds, interval and version, amount, document type,
 * facilities and employee-related data. Many of its property names match columns that
 * EdiStatusDetailModel declares. Nothing is validated: every setter stores its value as given.
 */
using System;
using Eai.Services.Declarations.Protocol;
using Valdera.Kernel.DateTime;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Model.Declaration
{
    public class EdiStatusDetailContainer
    {
        private string _taxDebtorName;
        private string _taxDebtorId;
        private string _recipientName;
        private string _recipientId;
        /// <summary>
        /// False until set, so a fresh container never reports a final status.
        /// </summary>
        private bool _isFinalStatus;
        private VallaraTimestamp _lastModificationStamp;
        /// <summary>
        /// Until assigned, this holds the enum's zero value, not a status chosen by the caller.
        /// </summary>
        private DeclarationBizlogStatusEnum _status;
        private string _errorMessage;
        private string _userMessage;

        private VallaraDate _periodBegin;
        private VallaraDate _periodEnd;
        /// <summary>
        /// Zero until set; no range is enforced here.
        /// </summary>
        private int _periodInterval;
        /// <summary>
        /// These two start as empty strings, unlike the other string fields, which start null.
        /// Readers therefore get "" rather than null when nothing was assigned.
        /// </summary>
        private string _instanceIdEntite = "";
        private string _montant = "";
        /// <summary>
        /// Null until set. The setter keeps the caller's array itself, so later changes to its
        /// elements show through this container.
        /// </summary>
        private EdiFacilityContainer[] _facilities;
        private string _typeDocument;
        /// <summary>
        /// Zero until set; nothing here increments it.
        /// </summary>
        private int _version;

        public EdiStatusDetailContainer()
        {

        }

        public string TypeDocument
        {
            get { return _typeDocument; }
            set { _typeDocument = value; }
        }


        public string InstanceIdEntite
        {
            get { return _instanceIdEntite; }
            set { _instanceIdEntite = value; }
        }

        public string Montant
        {
            get { return _montant; }
            set { _montant = value; }
        }

        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }


        public int PeriodInterval
        {
            get { return _periodInterval; }
            set { _periodInterval = value; }
        }

        public VallaraDate PeriodBegin
        {
            get { return _periodBegin; }
            set { _periodBegin = value; }
        }

        public VallaraDate PeriodEnd
        {
            get { return _periodEnd; }
            set { _periodEnd = value; }
        }


        public string TaxDebtorName
        {
            get { return _taxDebtorName; }
            set { _taxDebtorName = value; }
        }

        public string TaxDebtorId
        {
            get { return _taxDebtorId; }
            set { _taxDebtorId = value; }
        }

        public string RecipientName
        {
            get { return _recipientName; }
            set { _recipientName = value; }
        }

        public string RecipientId
        {
            get { return _recipientId; }
            set { _recipientId = value; }
        }

        public bool IsFinalStatus
        {
            get { return _isFinalStatus; }
            set { _isFinalStatus = value; }
        }

        public VallaraTimestamp LastModificationStamp
        {
            get { return _lastModificationStamp; }
            set { _lastModificationStamp = value; }
        }

        public DeclarationBizlogStatusEnum Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string ErrorMessage
        {
            set { _errorMessage = value; }
            get { return _errorMessage; }
        }

        public string UserMessage
        {
            set { _userMessage = value; }
            get { return _userMessage; }
        }

        public EdiFacilityContainer[] Facilities
        {
            set { _facilities = value; }
            get { return _facilities; }
        }

        /// <summary>
        /// These auto-properties keep their type's default until assigned: null for the strings.
        /// </summary>
        public string Employee { get; set; }
        public string NIR { get; set; }
        public string Motif { get; set; }
        public string Matricule { get; set; }
        public VallaraDate DateArret { get; set; }
        public string Entreprise { get; set; }
    }
}
