/*
 * Describes one service of a bank: its bank and service names, file name, type strings, test flag,
 * instance id and the users attached to it. Each property stores and returns its field unchanged.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de ServiceInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("15013B09-FC13-442e-899B-62F24B719A36")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ServiceInfo
	{
		private string _nomBanque;
		private string _nomService;
		private string _nomFichier;
		/// <summary>
		/// Both type fields are strings rather than enums, so any text is accepted.
		/// </summary>
		private string _typeEbics;
		private string _typeService;
		/// <summary>
		/// The setter keeps the array reference it is given, so later edits to that array show
		/// here. The field is null until it is set.
		/// </summary>
		private UserInfo[] _listUserInfo;
		private bool _test;
		private string _instanceId;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

		public UserInfo[] ListUserInfo
		{
			get
			{
				return _listUserInfo;
			}
			set 
			{
				_listUserInfo =value;
			}
		}

		public string NomFichier
		{
			get
			{
				return _nomFichier;
			}
			set
			{
				_nomFichier=value;
			}
		}
		public string TypeEbics
		{
			get
			{
				return _typeEbics;
			}
			set
			{
				_typeEbics=value;
			}
		}
		public string TypeService
		{
			get
			{
				return _typeService;
			}
			set
			{
				_typeService=value;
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
	}
}
