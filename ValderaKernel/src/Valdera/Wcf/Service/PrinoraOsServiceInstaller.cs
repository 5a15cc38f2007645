/*
 * Installer base that, when run by the install tooling, registers a Windows service running as
 * LocalSystem.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace Valdera.Wcf.Service
{
	/// <summary>
	/// Installer that registers a Windows service running under the LocalSystem account.
	/// </summary>
	[RunInstaller(true)]
	public abstract class PrinoraOsServiceInstaller : System.Configuration.Install.Installer
	{
		private ServiceInstaller service;

        abstract public string ServiceName { get;}

		private ServiceProcessInstaller process;

		public PrinoraOsServiceInstaller()
		{
            process = new ServiceProcessInstaller();
            process.Account = ServiceAccount.LocalSystem;

			service = new ServiceInstaller();
			// Calls the abstract property from the base constructor, so a subclass override runs
			// before that subclass's own constructor and must not rely on its fields.
			service.ServiceName = ServiceName;


			Installers.Add(process);
			Installers.Add(service);
		}
	}
}
