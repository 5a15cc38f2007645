using System;
using System.Windows.Forms;
using Valdera.Desktop.Forms;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop.Main;

namespace Eai.Shell.Desktop.Services
{
	/// <summary>What the desktop manager knows of each of its services.</summary>
	public interface IEaiDesktopManagerClient
	{
		string Name { get; }
		string Version { get; }
		string Description { get; }
		void RegisterUI();
		void DisplayUI();
		void RefreshAllPages(object from);
		void ConfigurationWindow();
	}

	/// <summary>
	/// Base of a service of the main window. The desktop manager makes one of each service found
	/// in the install folder, initializes its world and main manager, then lets it register its
	/// user interface (group bar items and pages).
	/// </summary>
	public abstract class EaiDesktopService : IEaiDesktopManagerClient
	{
		private EaiDesktopManager _desktopManager;

		protected EaiDesktopService(EaiDesktopManager desktopManager)
		{
			_desktopManager = desktopManager;
		}

		public EaiDesktopManager DesktopManager
		{
			get { return _desktopManager; }
		}

		public abstract string Name { get; }
		public abstract string Version { get; }
		public abstract string Description { get; }

		public virtual IEaiSharedManager SharedManager
		{
			get { return EaiCacheContainer.MainManager.SharedManager; }
		}

		/// <summary>Initializes the world, then the main manager, of the service.</summary>
		public void Initialize()
		{
			InitializeWorld();
			InitializeMainManager();
		}

		protected virtual void InitializeWorld()
		{
			EaiWorld shell = EaiWorld.Instance;
		}

		protected virtual void InitializeMainManager()
		{
			IEaiMainManager mainManager = EaiCacheContainer.MainManager;
		}

		public abstract void RegisterUI();

		public virtual void DisplayUI()
		{
		}

		public virtual void RefreshAllPages(object from)
		{
		}

		public virtual void ConfigurationWindow()
		{
		}
	}

	/// <summary>
	/// The shell's own service: the supervision group of the group bar, and the portal connection
	/// test.
	/// </summary>
	public class EaiShellDesktopService : EaiDesktopService
	{
		private static bool _connectionTested;

		public EaiShellDesktopService(EaiDesktopManager desktopManager) : base(desktopManager)
		{
		}

		/// <summary>Whether the portal connection was tested during this run.</summary>
		public static bool ConnectionTested
		{
			get { return _connectionTested; }
			set { _connectionTested = value; }
		}

		public override string Name { get { return "Shell"; } }
		public override string Version { get { return "1.0"; } }
		public override string Description { get { return "Shell"; } }

		public override void RegisterUI()
		{
			int tag = DesktopManager.SupervisionTag;
		}

		/// <summary>
		/// Asks the portal of the configuration for its addresses; a failure is shown to the user.
		/// </summary>
		public static bool TestConnection(EaiMainForm mainForm, IEaiSharedManager sharedManager, IWin32Window parent, EaiConfigurationInfo configuration)
		{
			try
			{
				sharedManager.GetSageService(configuration.DeclarationSageUrl).TestConnection();
				_connectionTested = true;
				return true;
			}
			catch (Exception e)
			{
				VallaraAlert.Error(sharedManager.GetProductName(), EaiShellDesktopBaseStrings.ConnectionTestFailed + "\n" + e.Message);
				return false;
			}
		}
	}
}
