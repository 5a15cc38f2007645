using System;
using System.Runtime.Remoting;

using Eai.Shell.Adaptor;

using Eai.Services.Archives.Adaptor;
using Eai.Services.Archives.Protocol;

namespace Eai.Services.Archives.Desktop
{
	/// <summary>
	/// The agent that the archive adaptor (outside callers) reaches over remoting.
	/// </summary>
	internal class ArchivesAdaptorAgent : MarshalByRefObject, IArchivesAdaptorAgent
	{
		/// <summary>
		/// Shared by every instance that remoting creates; set by Register.
		/// </summary>
		private static EdiArchiveDesktopService _desktopService;

		public ArchivesAdaptorAgent()
		{
		}

		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
			_desktopService.Initialize(applicationInfo, portalInfo);
		}

		public void PostArchive(string IdAppelant, ArchivesInfo archive)
		{
			_desktopService.PostArchive(IdAppelant, archive);
		}

		public void TestAlive()
		{
		}

		public static void Register(EdiArchiveDesktopService desktopService)
		{
			// Assigned before the type is exposed, so the first remote call finds the service set.
			_desktopService = desktopService;

			RemotingConfiguration.RegisterWellKnownServiceType(
				typeof(ArchivesAdaptorAgent),
				IArchivesAdaptorAgentRegistration.Uri,
				WellKnownObjectMode.Singleton);
		}
	}
}
