using System;
using System.Runtime.InteropServices;
using Eai.Shell.Kernel;
using Eai.Shell.Model;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// Fixed COM identity for this interface; the manager finds the adaptor by it.
	/// </summary>
	[Guid("3F1C2A9E-6B7D-4E58-9A21-5D0C8E7B4F16")]
	public interface IEaiShellUtilityAdaptor : IEaiAdaptor
	{
		bool RetrieveFormTvaConfig();
	}

	/// <summary>
	/// Adaptor for the shell's own services, through the program's shell utility agent.
	/// </summary>
	public class EaiShellUtilityAdaptor : EaiAdaptor, IEaiShellUtilityAdaptor
	{
		/// <summary>Static, so all adaptor instances in the process share one proxy</summary>
		private static IEaiShellUtilityAdaptorAgent _agent;

		public EaiShellUtilityAdaptor(EaiAdaptorManager manager) : base(manager) { }

		public override string Name
		{
			get { return "Shell Utility Adaptor"; }
		}

		public override string LocalizedName
		{
			get { return "Adaptateur des utilitaires du shell"; }
		}

		public override string Description
		{
			get { return "Cet adaptateur permet aux applications d'utiliser les services communs du shell (configuration du formulaire de TVA)."; }
		}

		public override Version Version
		{
			get { return new Version(1, 0); }
		}

		/// <summary>
		/// Starts the program when needed, then has it fetch the VAT form configuration from the
		/// portal; true when it was retrieved.
		/// </summary>
		public bool RetrieveFormTvaConfig()
		{
			_initAgent();
			return _agent.RetrieveFormTvaConfig();
		}

		private void _initAgent()
		{
			if (_agent != null)
			{
				try { _agent.TestAlive(Environment.GetEnvironmentVariable("USERNAME")); }
				catch (Exception) { _agent = null; }
			}
			if (_agent == null)
			{
				Manager.LaunchEaiApplication();
				EaiAdaptorManager.RegisterClientChannel();
				_agent = (IEaiShellUtilityAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IEaiShellUtilityAdaptorAgent), IEaiShellAdaptorAgentRegistration.Uri);
			}
			_agent.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
		}
	}
}
