using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Eai.Shell.Kernel;
using Eai.Shell.Model;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// The object outside callers create: it holds the calling application's and portal's info and
	/// the options, finds the adaptors in the install folder (the folder of this assembly) and starts
	/// the program whose agents the adaptors call.
	/// </summary>
	public class EaiAdaptorManager : IEaiOptionSet
	{
		/// <summary>The program, in the install folder</summary>
		private const string ApplicationFileName = "Eai.Products.Welvirix.exe";
		/// <summary>How long LaunchEaiApplication waits for the program's agents, and how often it asks</summary>
		private const int LaunchTimeOut = 120000;
		private const int LaunchPollPeriod = 500;

		private string _folder = Path.GetDirectoryName(typeof(EaiAdaptorManager).Assembly.Location);
		private Hashtable _options = new Hashtable();
		private EaiApplicationInfo _applicationInfo = new EaiApplicationInfo();
		private EaiPortalInfo _portalInfo = new EaiPortalInfo();
		private ArrayList _adaptors;

		/// <summary>Sets an option; "launchArgs" holds the arguments the program is started with</summary>
		public void SetOption(string name, string value)
		{
			this._options[name] = value;
		}

		public EaiApplicationInfo ApplicationInfo
		{
			get { return this._applicationInfo; }
		}

		public EaiPortalInfo PortalInfo
		{
			get { return this._portalInfo; }
		}

		/// <summary>
		/// One instance of each adaptor class of the install folder (classes deriving from EaiAdaptor
		/// with a constructor taking the manager), created on first use.
		/// </summary>
		public ICollection Adaptors
		{
			get
			{
				if (this._adaptors == null)
				{
					this._adaptors = new ArrayList();
					foreach (Type t in new EaiLoader(this._folder).FindTypes(typeof(EaiAdaptor)))
					{
						ConstructorInfo ctor = t.GetConstructor(new Type[] { typeof(EaiAdaptorManager) });
						if (ctor != null)
							this._adaptors.Add(ctor.Invoke(new object[] { this }));
					}
				}
				return this._adaptors;
			}
		}

		/// <summary>
		/// The adaptor implementing the interface of the given GUID (e.g. typeof(IDeclarationAdaptor).GUID);
		/// null when the install folder holds none.
		/// </summary>
		public IEaiAdaptor GetAdaptor(Guid id)
		{
			foreach (IEaiAdaptor adaptor in this.Adaptors)
				foreach (Type itf in adaptor.GetType().GetInterfaces())
					if (itf.GUID == id)
						return adaptor;
			return null;
		}

		/// <summary>
		/// Makes sure the program serves its agents: when they don't answer, starts the program of the
		/// install folder with the "launchArgs" option and waits for them. Returns 0 when they answer,
		/// 1 when the program isn't in the install folder, 2 when it exits or its agents don't answer
		/// within the time.
		/// </summary>
		public int LaunchEaiApplication()
		{
			if (AgentsAnswer())
				return 0;
			string path = Path.Combine(this._folder, ApplicationFileName);
			if (!File.Exists(path))
				return 1;
			ProcessStartInfo startInfo = new ProcessStartInfo(path, (string)this._options["launchArgs"] ?? "");
			startInfo.UseShellExecute = false;
			startInfo.WorkingDirectory = this._folder;
			Process process = Process.Start(startInfo);
			for (int waited = 0; waited < LaunchTimeOut; waited += LaunchPollPeriod)
			{
				Thread.Sleep(LaunchPollPeriod);
				if (AgentsAnswer())
					return 0;
				if (process.HasExited)
					break;
			}
			return 2;
		}

		/// <summary>
		/// The program registers the shell utility agent once its agents are served: its answer tells
		/// the program is up (the program's own start asks it too).
		/// </summary>
		public static bool AgentsAnswer()
		{
			RegisterClientChannel();
			try
			{
				IEaiShellUtilityAdaptorAgent agent = (IEaiShellUtilityAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IEaiShellUtilityAdaptorAgent), IEaiShellAdaptorAgentRegistration.Uri);
				agent.TestAlive(Environment.GetEnvironmentVariable("USERNAME"));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Registers a TCP client channel unless one is registered</summary>
		internal static void RegisterClientChannel()
		{
			TcpClientChannel channel = new TcpClientChannel();
			if (ChannelServices.GetChannel(channel.ChannelName) == null)
				ChannelServices.RegisterChannel(channel, false);
		}
	}
}
