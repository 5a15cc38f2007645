/*
 * Describes one bank's connection settings: name, code, URL, partner and host ids, default user,
 * certificate strings, default state and instance id. It also holds arrays of the bank's services
 * and users. Every property stores and returns its field directly, so nothing is validated,
 * trimmed or copied.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de BankInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("FB981EC0-F95B-4467-AE27-A472582E9431")] 
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class BankInfo
	{
		private string _nom;
		private string _codeBank;
		private string _url;
		private string _partnerId;
		private string _hostId;
		/// <summary>
		/// This field name differs from the DefaultUserId property. Binary serialization keys on
		/// field names, so renaming the field breaks reading existing payloads.
		/// </summary>
		private string _defautUserId;
		private string _certificatE002;
		private string _certificatX002;
		private string _defaultCertificatA005;
		private string _defaultState;
		private string _instanceId;

		/// <summary>
		/// The arrays are held by reference, so changing an element after setting or getting the
		/// array changes this object's content as well.
		/// </summary>
		private UserInfo[] _listUser;
		private ServiceInfo[] _listService;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }
		

		public string Nom
		{
			get
			{
				return _nom;
			}
			set
			{
				_nom=value;
			}
		}
		public string CodeBank
		{
			get
			{
				return _codeBank;
			}
			set
			{
				_codeBank=value;
			}
		}
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url=value;
			}
		}
		public string PartnerId
		{
			get
			{
				return _partnerId;
			}
			set
			{
				_partnerId=value;
			}
		}
		public string HostId
		{
			get
			{
				return _hostId;
			}
			set
			{
				_hostId=value;
			}
		}
		public string DefaultUserId
		{
			get
			{
				return _defautUserId;
			}
			set
			{
				_defautUserId=value;
			}
		}
		public ServiceInfo[] ListService
		{
			get
			{
				return _listService;
			}
			set
			{
				_listService=value;
			}
		}
		/// <summary>
		/// Internal, so AutoDual leaves it out of the public COM interface. [Serializable] still
		/// covers its private field.
		/// </summary>
		internal UserInfo[] ListUser
		{
			get
			{
				return _listUser;
			}
			set 
			{
				_listUser=value;
			}
		}
		public string CertificatE002
		{
			get
			{
				return _certificatE002;
			}
			set
			{
				_certificatE002=value;
			}
		}

		public string CertificatX002
		{
			get
			{
				return _certificatX002;
			}
			set
			{
				_certificatX002=value;
			}
		}

		public string DefaultCertificatA005
		{
			get
			{
				return _defaultCertificatA005;
			}
			set
			{
				_defaultCertificatA005=value;
			}
		}
		
		public string DefaultState
		{
			get
			{
				return _defaultState;
			}
			set
			{
				_defaultState=value;
			}

		}
	}
}
