using System;
using System.IO;
using System.Threading;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Adaptor;
using EbicsBankStandIn;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Services
{
    /// <summary>
    /// The shell's command line: the program started with an EBICS order /F_file hands it, once its agents are
    /// served, to the capabilities' ByCommandLine, which sends the file by the bank service that names it; a second
    /// start with the order while the program runs hands it to the running program the same way and ends.
    /// </summary>
    public class ShellCommandLineTests
    {
        private static readonly string Bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;

        /// <summary>In the program: a bank on the bank stand-in and its payroll service for the file (sent once).</summary>
        public static void DefineBank()
        {
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            IEbicsAdaptor ebics = (IEbicsAdaptor)manager.GetAdaptor(typeof(IEbicsAdaptor).GUID);
            ebics.WizardBank(new BankEbicsInfo { NomBanque = "Banque de test", CodeBanque = "1", CodeBic = "EBIXQUAL" });
            ebics.ExecuteTransfertPaie(new BankEbicsOrderPaie { CodeBic = "EBIXQUAL", ServiceType = "PAIE", FileName = (string)AppDomain.CurrentDomain.GetData("file") });
        }

        /// <summary>Starts the program with the arguments, runs the step once its window shows, closes it.</summary>
        private static void _run(string config, string[] args, Action<AppDomain> step)
        {
            AppDomain domain = AppDomain.CreateDomain("Welvirix", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config });
            Thread main = new Thread(() => domain.ExecuteAssembly(Bin + "Eai.Products.Welvirix.exe", args));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            try
            {
                bool shown = false;
                for (DateTime end = DateTime.Now.AddSeconds(120); !shown && main.IsAlive && DateTime.Now < end; Thread.Sleep(200))
                {
                    domain.DoCallBack(Backend.Tests.Program.ProgramStartTests.Probe);
                    shown = (bool)domain.GetData("shown");
                }
                Assert.True(shown, "main window not shown");
                step(domain);
            }
            finally
            {
                if (main.IsAlive) domain.DoCallBack(Backend.Tests.Program.ProgramStartTests.Close);
                main.Join(60000);
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void FileOrderOfTheCommandLineIsSentToTheBankOfTheServiceNamingTheFile()
        {
            PrinoraSqlConnectionInfo db = new PrinoraSqlConnectionInfo(PrinoraSqlDialect.FindByName("MySql"), "MySqlClient:Server=127.0.0.1;Port=3306;Database=backend_services", "backend", "backend");
            using (VallaraSqlConnection cnx = db.AllocDbConnection())
                foreach (string table in db.Dialect.GetTableNames(cnx))
                    cnx.ExecuteNonQuery("DROP TABLE " + db.Dialect.BracketName(table));
            string data = Path.Combine(Path.GetTempPath(), "backend-commandline-data");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            string config = Path.Combine(Path.GetTempPath(), "Eai.Products.Welvirix.commandline.config");
            File.WriteAllText(config, File.ReadAllText(Bin + "Eai.Products.Welvirix.exe.config")
                .Replace("Database=backend_cache", "Database=backend_services").Replace("\"8102\"", "\"18124\"")
                .Replace("<appSettings>", "<appSettings><add key=\"BankEbics.ServerUrl\" value=\"http://127.0.0.1:18121/ebics\" /><add key=\"Application.CommonApplicationDataFolder\" value=\"" + data + "\" />"));
            string file = Path.Combine(Path.GetTempPath(), "virements-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Document>virements</Document>");
            EbicsBankServer bank = EbicsBankServer.Start(18121, new[] { "EBIXQUAL/1/demo" }, Path.Combine(Path.GetTempPath(), "EbicsBankOrders-commandline"));
            try
            {
                _run(config, new string[0], domain => { domain.SetData("file", file); domain.DoCallBack(DefineBank); });
                Assert.Single(bank.Orders);

                _run(config, new[] { "/F_" + file }, domain =>
                {
                    for (DateTime end = DateTime.Now.AddSeconds(60); bank.Orders.Length < 2 && DateTime.Now < end; Thread.Sleep(500)) { }
                    // A second start with the order, while this program serves the agents, hands it to this program and ends.
                    Thread second = new Thread(() => AppDomain.CreateDomain("Second", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config }).ExecuteAssembly(Bin + "Eai.Products.Welvirix.exe", new[] { "/F_" + file }));
                    second.SetApartmentState(ApartmentState.STA);
                    second.Start();
                    Assert.True(second.Join(60000), "second start not ended");
                });
                Assert.Equal(3, bank.Orders.Length);
                string order = bank.Orders[1];
                Assert.StartsWith("EBIXQUAL/1/demo ", order);
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(order.Substring(order.LastIndexOf(' ') + 1)));
            }
            finally
            {
                bank.Stop();
            }
        }
    }
}
