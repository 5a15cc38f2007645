// Stand-in for the declaration portal's web services: the program. Starts the portal on 127.0.0.1 with the
// settings of its .config (Portal.Port, Portal.Users, Portal.EdiPath, Portal.StyleSheetFolder) and runs until
// it is stopped. Arguments: [port] [login=password ...] (logins given replace those of the .config).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;

namespace PortalStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = int.Parse(ConfigurationManager.AppSettings["Portal.Port"] ?? "8110");
			Dictionary<string, string> users = _users((ConfigurationManager.AppSettings["Portal.Users"] ?? "").Split(';'));
			List<string> given = new List<string>();
			foreach (string arg in args)
			{
				int number;
				if (int.TryParse(arg, out number))
					port = number;
				else
					given.Add(arg);
			}
			if (given.Count > 0)
				users = _users(given.ToArray());
			PortalServer server = PortalServer.Start(port, users);
			if (ConfigurationManager.AppSettings["Portal.EdiPath"] != null)
				server.EdiPath = ConfigurationManager.AppSettings["Portal.EdiPath"];
			string styleSheets = ConfigurationManager.AppSettings["Portal.StyleSheetFolder"];
			if (!string.IsNullOrEmpty(styleSheets))
				server.StyleSheetFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, styleSheets);
			Console.WriteLine("Portal stand-in on http://127.0.0.1:" + port + "/ (" + users.Count + " logins)");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
			return 0;
		}

		private static Dictionary<string, string> _users(string[] pairs)
		{
			Dictionary<string, string> users = new Dictionary<string, string>();
			foreach (string pair in pairs)
			{
				int equal = pair.IndexOf('=');
				if (equal > 0)
					users[pair.Substring(0, equal).Trim()] = pair.Substring(equal + 1);
			}
			return users;
		}
	}
}
