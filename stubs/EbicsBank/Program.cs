// Stand-in for a bank's EBICS server: the program. Starts the server on 127.0.0.1 with the settings of its
// .config (EbicsBank.Port, EbicsBank.Users, EbicsBank.OrderFolder) and runs until it is stopped.
// Arguments: [port] [HostID/PartnerID/UserID ...] (subscribers given replace those of the .config).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;

namespace EbicsBankStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = int.Parse(ConfigurationManager.AppSettings["EbicsBank.Port"] ?? "8120");
			List<string> users = new List<string>((ConfigurationManager.AppSettings["EbicsBank.Users"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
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
				users = given;
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["EbicsBank.OrderFolder"] ?? "EbicsBankOrders");
			EbicsBankServer server = EbicsBankServer.Start(port, users, folder);
			Console.WriteLine("EBICS bank stand-in on http://127.0.0.1:" + port + "/ebics (" + users.Count + " subscribers, orders in " + folder + ")");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
