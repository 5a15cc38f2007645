using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.Remoting;
using Eai.Shell.Adaptor;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Services.BankEbics.Model.Bank;
using Eai.Services.BankEbics.Bizlog.Bank;

namespace Eai.Services.BankEbics.Desktop
{
	/// <summary>
	/// The EBICS adaptor's agent (IEbicsAdaptorAgentRegistration.Uri): defines banks, sends the
	/// services' files to their banks and answers the banks, sessions and history of the transfers,
	/// over the bank manager of the EBICS service.
	/// </summary>
	internal class EbicsAdaptorAgent : MarshalByRefObject, IEbicsAdaptorAgent
	{
		/// <summary>
		/// Address of the EBICS server given to the banks that the wizard defines (setting
		/// BankEbics.ServerUrl of the program's .config).
		/// </summary>
		private const string DefaultServerUrl = "http://127.0.0.1:8120/ebics";

		private static BkEDesktopService _desktopService;

		public static void Register(BkEDesktopService desktopService)
		{
			_desktopService = desktopService;
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(EbicsAdaptorAgent), IEbicsAdaptorAgentRegistration.Uri, WellKnownObjectMode.Singleton);
		}

		private static BkEBankManager _manager
		{
			get { return (BkEBankManager)_desktopService.MainManager.BankManager; }
		}

		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
			_desktopService.Initialize(applicationInfo, portalInfo);
		}

		public void TestAlive()
		{
		}

		/// <summary>
		/// Defines the bank (name, bank code, BIC) on the EBICS server of the setting, the BIC as its
		/// code and host, the bank code as partner and the portal login as user, then runs its key
		/// initialisation; a bank of that name is returned as it is. Returns the bank's id; its state
		/// tells how far the initialisation went.
		/// </summary>
		public Guid WizardBankEbics(BankEbicsInfo info)
		{
			if (info == null || string.IsNullOrEmpty(info.NomBanque))
				throw new ArgumentException("The bank's name (NomBanque) is required");
			if (string.IsNullOrEmpty(info.CodeBic) || string.IsNullOrEmpty(info.CodeBanque))
				throw new ArgumentException("The bank's BIC (CodeBic) and code (CodeBanque) are required");
			BkEBankEbics bank = _manager.GetBankEbicsByBankName(info.NomBanque);
			if (bank != null)
				return bank.ClefPrimaire;
			EaiPortalInfo portal = _desktopService.PortalInfo;
			string user = portal != null && !string.IsNullOrEmpty(portal.Login) ? portal.Login : Environment.UserName;
			string url = ConfigurationManager.AppSettings["BankEbics.ServerUrl"] ?? DefaultServerUrl;
			bank = _manager.CreateBankEbics(info.CodeBic, "", info.CodeBic, info.NomBanque, info.CodeBanque, url, user, null, null, null, BkEBankState.Unknow, "FR");
			bool chain = false;
			string error = "";
			_manager.ImplementEbicsContextInitialisation(bank, null, null, ref chain, ref error);
			return bank.ClefPrimaire;
		}

		/// <summary>
		/// Sends the services of the order (by service name, session, service type or file) to their
		/// banks; returns the id that groups their history entries.
		/// </summary>
		public Guid ExecuteTransfert(BankEbicsOrder order)
		{
			List<KeyValuePair<BkEServiceBank, BkESession>> services = new List<KeyValuePair<BkEServiceBank, BkESession>>();
			string parameter = order.Parameter ?? "";
			switch (order.OrderType)
			{
				case BkEBankEbicsOrderType.Session:
					foreach (BkESession session in _manager.GetAllSessions())
						if (string.Equals(session.NomSession, parameter, StringComparison.OrdinalIgnoreCase))
							foreach (BkESessionService link in session.SessionService)
								services.Add(new KeyValuePair<BkEServiceBank, BkESession>(link.ServiceBank, session));
					break;
				case BkEBankEbicsOrderType.ServiceName:
				case BkEBankEbicsOrderType.ServiceType:
				case BkEBankEbicsOrderType.Fichier:
					foreach (BkEServiceBank service in _manager.GetAllServiceBanks())
					{
						string value = order.OrderType == BkEBankEbicsOrderType.ServiceName ? service.NomService
							: order.OrderType == BkEBankEbicsOrderType.ServiceType ? service.TypeService : service.CheminFichier;
						if (string.Equals(value, parameter, StringComparison.OrdinalIgnoreCase))
							services.Add(new KeyValuePair<BkEServiceBank, BkESession>(service, null));
					}
					break;
				default:
					throw new ArgumentException("Unknown order type " + order.OrderType);
			}
			if (services.Count == 0)
				throw new ArgumentException("No service for the " + order.OrderType + " order \"" + parameter + "\"");
			Guid idCmd = Guid.NewGuid();
			foreach (KeyValuePair<BkEServiceBank, BkESession> service in services)
				_manager.Transfer(service.Key, service.Value, "", null, order.IsTest, idCmd);
			return idCmd;
		}

		/// <summary>
		/// Sends a payroll file to the bank of the BIC by its service of that type (made, for that
		/// file, when the bank has none); returns the id of its history entry.
		/// </summary>
		public Guid ExecuteTransfertPaie(BankEbicsOrderPaie order)
		{
			BkEBankEbics bank = _bank(order.CodeBic);
			if (bank == null)
				throw new ArgumentException("No bank for the BIC " + order.CodeBic);
			if (string.IsNullOrEmpty(order.FileName) || !File.Exists(order.FileName))
				throw new ArgumentException("File not found: " + order.FileName);
			BkEServiceBank service = null;
			foreach (BkEServiceBank s in bank.ServiceBank)
				if (string.Equals(s.TypeService, order.ServiceType, StringComparison.OrdinalIgnoreCase))
					service = s;
			if (service == null)
				service = bank.CreateServiceBank(order.ServiceType, order.ServiceType, order.FileName, "FUL", order.IsTest, BkETypeSens.Emission, null, false, null, false, false, 1, false);
			Guid idCmd = Guid.NewGuid();
			_manager.Transfer(service, null, order.Comment, order.FileName, order.IsTest, idCmd);
			return idCmd;
		}

		public SessionsInfo GetSessionsInfo()
		{
			List<SessionInfo> sessions = new List<SessionInfo>();
			foreach (BkESession session in _manager.GetAllSessions())
			{
				List<ServiceInfo> services = new List<ServiceInfo>();
				foreach (BkESessionService link in session.SessionService)
					services.Add(_service(link.ServiceBank));
				sessions.Add(new SessionInfo
				{
					InstanceId = session.InstanceId.ToString(),
					NomSession = session.NomSession,
					HeureDebut = session.HeureDeb == null ? "" : session.HeureDeb.ToString(),
					HeureFin = session.HeureFin == null ? "" : session.HeureFin.ToString(),
					NombreEssais = session.NbTentative.ToString(),
					ListeService = services.ToArray()
				});
			}
			return new SessionsInfo { TabSession = sessions.ToArray() };
		}

		/// <summary>The history entries of one order (the id that the transfer gave), all when empty.</summary>
		public HistoriquesInfo GetHistoriquesInfo(string guid)
		{
			List<HistoriqueInfo> list = new List<HistoriqueInfo>();
			foreach (BkEHistoriqueConnexion h in string.IsNullOrEmpty(guid) ? _manager.GetAllHistoriqueConnexionsByTimeStamp() : _manager.GetHistoriqueConnexionByHistoriqueByCmd(new Guid(guid).ToString()))
				list.Add(new HistoriqueInfo
				{
					InstanceId = h.ClefPrimaire.ToString(),
					EtatTransfert = BkEBankBaseStrings.ResourceManager.GetString("BkEEtatTransfert" + h.EtatTransfert) ?? h.EtatTransfert.ToString(),
					FileName = h.FileName,
					LibelleConnexion = h.LibelleConnexion,
					LibelleErreur = h.LibelleErreur,
					NomBanque = h.NomBanque,
					NomService = h.NomService,
					NomSession = h.NomSession,
					Test = h.Test,
					DateModification = h.LastModificationStamp == null ? "" : h.LastModificationStamp.ToString(),
					OrderId = h.OrderId
				});
			return new HistoriquesInfo { ListHistorique = list.ToArray() };
		}

		public BanksInfo GetBanques()
		{
			List<BankInfo> banks = new List<BankInfo>();
			foreach (BkEBankEbics bank in _manager.GetAllBankEbics())
				banks.Add(_bankInfo(bank));
			return new BanksInfo { ListBankInfo = banks.ToArray() };
		}

		/// <summary>The bank of that BIC (its code), null when there is none.</summary>
		public BankInfo GetBanque(string codeBic)
		{
			BkEBankEbics bank = _bank(codeBic);
			return bank == null ? null : _bankInfo(bank);
		}

		private static BkEBankEbics _bank(string codeBic)
		{
			foreach (BkEBankEbics bank in _manager.GetAllBankEbics())
				if (string.Equals(bank.CodeBank, codeBic, StringComparison.OrdinalIgnoreCase))
					return bank;
			return null;
		}

		private static BankInfo _bankInfo(BkEBankEbics bank)
		{
			List<ServiceInfo> services = new List<ServiceInfo>();
			foreach (BkEServiceBank service in bank.ServiceBank)
				services.Add(_service(service));
			return new BankInfo
			{
				InstanceId = bank.ClefPrimaire.ToString(),
				Nom = bank.Nom,
				CodeBank = bank.CodeBank,
				Url = bank.UrlBank,
				PartnerId = bank.PartnerID,
				HostId = bank.HostID,
				DefaultUserId = bank.UserID,
				CertificatE002 = bank.CertifE002.HasValue ? bank.CertifE002.Value.ToString() : null,
				CertificatX002 = bank.CertifX002.HasValue ? bank.CertifX002.Value.ToString() : null,
				DefaultCertificatA005 = bank.CertificatA005File,
				DefaultState = bank.StatusLabelBank,
				ListService = services.ToArray()
			};
		}

		private static ServiceInfo _service(BkEServiceBank service)
		{
			return new ServiceInfo
			{
				InstanceId = service.InstanceId.ToString(),
				NomBanque = service.BankName,
				NomService = service.NomService,
				NomFichier = service.CheminFichier,
				TypeEbics = service.TypeEbics,
				TypeService = service.TypeService,
				Test = service.Test
			};
		}
	}
}
