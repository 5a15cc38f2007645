/*
 * Describes a session: its name, start and end times, number of attempts, instance id and the
 * services it runs. It is plain serializable, COM-visible data with no logic.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de SessionInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("2B25174A-E6ED-47f7-999A-938DFF34C6CD")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SessionInfo
	{
		private string _nomSession;
		/// <summary>
		/// The times and the attempt count are strings. No parsing, range check or start-before-end
		/// rule is applied here.
		/// </summary>
		private string _heureDebut;
		private string _heureFin;
		private string _nombreEssais;
		/// <summary>
		/// Holds the caller's array by reference and stays null until it is set.
		/// </summary>
		private ServiceInfo[] _listeService;
		private string _instanceId;

		public SessionInfo()
		{
		}

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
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
		public string HeureDebut
		{
			get
			{
				return _heureDebut;
			}
			set
			{
				_heureDebut=value;
			}
		}
		public string HeureFin
		{
			get
			{
				return _heureFin;
			}
			set
			{
				_heureFin=value;
			}
		}
		public string NombreEssais
		{
			get
			{
				return _nombreEssais;
			}
			set 
			{
				_nombreEssais=value;
			}
		}
		public ServiceInfo[] ListeService
		{
			get
			{
				return _listeService;
			}
			set
			{
				_listeService=value;
			}
		}
	}
}
