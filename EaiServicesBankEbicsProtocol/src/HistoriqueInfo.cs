/*
 * Records one transfer history entry: its state, file, connection and error labels, bank, service
 * and session names, test flag, modification date, order id and instance id. Every value is a
 * plain field-backed property with no checks.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de HistoriqueInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("41727B97-6F62-4534-99BA-928EC5FDB284")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoriqueInfo
	{
		/// <summary>
		/// The state is free text rather than an enum, so no set of allowed values is enforced
		/// here.
		/// </summary>
		private string _etatTransfert;
		private string _fileName;
		private string _libelleConnexion;
		private string _libelleErreur;
		private string _nomBanque;
		private string _nomService;
		private string _nomSession;
		/// <summary>
		/// A bool, so a new entry reads as not a test until the flag is set.
		/// </summary>
		private bool _test;
		/// <summary>
		/// Kept as a string. Nothing here parses or formats it, so its format is whatever the
		/// writer supplies, and any comparison on it is textual.
		/// </summary>
		private string _dateModification;
		private string _orderId;
		private string _instanceId;


		public HistoriqueInfo()
		{
		}

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

		public string EtatTransfert
		{
			get
			{
				return _etatTransfert;
			}
			set
			{
				_etatTransfert=value;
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
		public string LibelleConnexion
		{
			get
			{
				return _libelleConnexion;
			}
			set
			{
				_libelleConnexion=value;
			}
		}
		public string LibelleErreur
		{
			get
			{
				return _libelleErreur;
			}
			set
			{
				_libelleErreur=value;
			}
		}

		public string NomBanque
		{
			get
			{
				return _nomBanque;
			}
			set
			{
				_nomBanque=value;
			}
		}
		public string NomService
		{
			get
			{
				return _nomService;
			}
			set
			{
				_nomService=value;
			}
		}
		public string NomSession
		{
			get
			{
				return _nomSession;
			}
			set
			{
				_nomSession=value;
			}
		}
		public bool Test
		{
			get
			{
				return _test;
			}
			set
			{
				_test=value;
			}
		}
		public string DateModification
		{
			get
			{
				return _dateModification;
			}
			set 
			{
				_dateModification =value;
			}
		}
		public string OrderId
		{
			get
			{
				return _orderId;
			}
			set
			{
				_orderId=value;
			}
		}
	}
}
