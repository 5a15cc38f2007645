/*
 * Carries one order of this kind: a BIC code, a service type, a file name, a comment and a test
 * flag. Each value is stored exactly as given, with no checks or derived values. It is
 * serializable and exposed to COM under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.BankEbics.Protocol
{
    /// <summary>
    /// AutoDual builds the COM interface from the order of the public members, so reordering or
    /// adding properties changes that interface for early-bound COM clients.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("8c394c32-df2e-6405-8480-bc5d4f95468c")] 
	public class BankEbicsOrderPaie
	{
        private string _codeBic;
        private string _serviceType;
        private string _fileName;
        private string _comment;
        /// <summary>
        /// Stays false until a caller sets it.
        /// </summary>
        private bool _isTest;
		public BankEbicsOrderPaie()
		{
		}

        public string CodeBic
        {
            get
            {
                return _codeBic;
            }
            set
            {
                _codeBic =value;
            }
        }
        
        public string ServiceType
        {
            get
            {
                return _serviceType;
            }
            set
            {
                _serviceType=value;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName=value;
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment=value;
            }
        }

        public bool IsTest
        {
            get
            {
                return _isTest;
            }
            set
            {
                _isTest =value;
            }
        }

	}
}
