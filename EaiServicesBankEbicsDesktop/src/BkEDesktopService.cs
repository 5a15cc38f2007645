using System;
using Eai.Shell.Adaptor;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop.Services;
using Eai.Services.BankEbics.Model.Main;
using Eai.Services.BankEbics.Bizlog.Main;

namespace Eai.Services.BankEbics.Desktop
{
	/// <summary>
	/// The bank EBICS service of the program: the EBICS world on the cache database, its group in the
	/// group bar, and the EBICS adaptor's agent for outside callers.
	/// </summary>
	public class BkEDesktopService : EaiDesktopService
	{
		private IBkEMainManager _mainManager;
		private EaiApplicationInfo _applicationInfo;
		private EaiPortalInfo _portalInfo;

		public BkEDesktopService(EaiDesktopManager desktopManager) : base(desktopManager)
		{
		}

		public override string Name { get { return "BankEbics"; } }
		public override string Version { get { return "1.0"; } }
		public override string Description { get { return "Bank EBICS"; } }

		public IBkEMainManager MainManager
		{
			get { return _mainManager; }
		}

		/// <summary>The portal info given by the last caller of the agent.</summary>
		public EaiPortalInfo PortalInfo
		{
			get { return _portalInfo; }
		}

		protected override void InitializeWorld()
		{
			base.InitializeWorld();
			BkEWorld world = BkEWorld.Instance;
		}

		protected override void InitializeMainManager()
		{
			base.InitializeMainManager();
			_mainManager = BkECacheContainer.MainManager;
		}

		/// <summary>Must be called before the agent's other calls.</summary>
		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
			_applicationInfo = applicationInfo;
			_portalInfo = portalInfo;
		}

		/// <summary>Registers the EBICS agent, then adds the service's group to the group bar.</summary>
		public override void RegisterUI()
		{
			EbicsAdaptorAgent.Register(this);
			DesktopManager.AddGroupBarItem(new EaiGroupBarItemInfo("Banques EBICS"), false, -1);
		}
	}
}
