using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Eai.Services.Archives.Adaptor;
using Eai.Services.Archives.Model.Archive;
using Eai.Services.Archives.Protocol;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Model.Shared;
using EbicsBankStandIn;
using PortalStandIn;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Services
{
    /// <summary>
    /// The program in its own domain, on a database of its own (backend_services), its agents on port 18122,
    /// its EBICS banks (BankEbics.ServerUrl) on the bank stand-in (8120, the program's default: under Mono its domain may read the exe's own appSettings; subscriber EBIXQUAL/1/demo) and its
    /// declaration and archive portals on the portal stand-in (18111, login demo), its data folder a temporary
    /// one; the outside caller in a domain of its own.
    /// </summary>
    public class RunningProgram : IDisposable
    {
        public readonly EbicsBankServer Bank = EbicsBankServer.Start(8120, new[] { "EBIXQUAL/1/demo" }, Path.Combine(Path.GetTempPath(), "EbicsBankOrders-tests"));
        public static readonly Dictionary<string, string> PortalLogins = new Dictionary<string, string> { { "demo", "secret" } };
        public PortalServer Portal = PortalServer.Start(18111, PortalLogins);
        public readonly AppDomain Program, Caller;
        private readonly Thread _main;

        public RunningProgram() : this(Path.Combine(Path.GetTempPath(), "backend-services-program-data"))
        {
        }

        protected RunningProgram(string data)
        {
            string bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;
            PrinoraSqlConnectionInfo db = new PrinoraSqlConnectionInfo(PrinoraSqlDialect.FindByName("MySql"), "MySqlClient:Server=127.0.0.1;Port=3306;Database=backend_services", "backend", "backend");
            using (VallaraSqlConnection cnx = db.AllocDbConnection())
                foreach (string table in db.Dialect.GetTableNames(cnx))
                    cnx.ExecuteNonQuery("DROP TABLE " + db.Dialect.BracketName(table));
            if (data != null && Directory.Exists(data)) Directory.Delete(data, true);
            string config = Path.Combine(Path.GetTempPath(), "Eai.Products.Welvirix.services.config");
            File.WriteAllText(config, File.ReadAllText(bin + "Eai.Products.Welvirix.exe.config")
                .Replace("Database=backend_cache", "Database=backend_services").Replace("\"8102\"", "\"18122\"").Replace(":8110/", ":18111/")
                .Replace("<appSettings>", "<appSettings><add key=\"BankEbics.ServerUrl\" value=\"http://127.0.0.1:8120/ebics\" />" + (data == null ? "" : "<add key=\"Application.CommonApplicationDataFolder\" value=\"" + data + "\" />")));
            string callerConfig = Path.Combine(Path.GetTempPath(), "Backend.Tests.services-caller.config");
            File.WriteAllText(callerConfig, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("\"18102\"", "\"18122\""));
            Program = AppDomain.CreateDomain("Welvirix", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            Caller = AppDomain.CreateDomain("Caller", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = callerConfig });
            _main = new Thread(() => Program.ExecuteAssembly(bin + "Eai.Products.Welvirix.exe", new string[0]));
            _main.SetApartmentState(ApartmentState.STA);
            _main.Start();
            bool shown = false;
            for (DateTime end = DateTime.Now.AddSeconds(120); !shown && _main.IsAlive && DateTime.Now < end; Thread.Sleep(200))
            {
                Program.DoCallBack(Backend.Tests.Program.ProgramStartTests.Probe);
                shown = (bool)Program.GetData("shown");
            }
            Assert.True(shown, "main window not shown");
        }

        public void Dispose()
        {
            if (_main.IsAlive)
                Program.DoCallBack(Backend.Tests.Program.ProgramStartTests.Close);
            _main.Join(60000);
            AppDomain.Unload(Caller);
            AppDomain.Unload(Program);
            Bank.Stop();
            Portal.Stop();
        }
    }

    public class ServicesTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram _program;

        public ServicesTests(RunningProgram program)
        {
            _program = program;
        }

        private static void _set(string name, object value) { AppDomain.CurrentDomain.SetData(name, value); }

        /// <summary>In the caller: a bank defined, a payroll file sent to it, a BIC that names no bank.</summary>
        public static void EbicsCaller()
        {
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            IEbicsAdaptor ebics = (IEbicsAdaptor)manager.GetAdaptor(typeof(IEbicsAdaptor).GUID);
            ebics.WizardBank(new BankEbicsInfo { NomBanque = "Banque de test", CodeBanque = "1", CodeBic = "EBIXQUAL" });
            BankInfo bank = ebics.GetBanque("EBIXQUAL");
            _set("bank", bank.Nom + " " + bank.HostId + "/" + bank.PartnerId + "/" + bank.DefaultUserId + " " + bank.DefaultState);

            string file = Path.Combine(Path.GetTempPath(), "paie-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Document>virements de paie</Document>");
            Guid id = ebics.ExecuteTransfertPaie(new BankEbicsOrderPaie { CodeBic = "EBIXQUAL", ServiceType = "PAIE", FileName = file, Comment = "paie" });
            List<string> history = new List<string>();
            foreach (HistoriqueInfo h in ebics.GetHistoriquesInfo(id.ToString()).ListHistorique)
                history.Add(h.NomBanque + " " + h.EtatTransfert + " " + h.FileName);
            _set("history", history.ToArray());
            _set("file", file);
            try { ebics.ExecuteTransfertPaie(new BankEbicsOrderPaie { CodeBic = "NOBANK", ServiceType = "PAIE", FileName = file }); }
            catch (Exception e) { _set("refused", e.InnerException == null ? e.GetType().Name : e.InnerException.GetType().Name); }
        }

        [Fact]
        public void EbicsAgentDefinesTheBankOnTheBankServerAndSendsAPayrollFileRecordedInTheHistory()
        {
            _program.Caller.DoCallBack(EbicsCaller);

            Assert.Equal("Banque de test EBIXQUAL/1/demo BkEBankStateHpbResponse", _program.Caller.GetData("bank"));
            string file = (string)_program.Caller.GetData("file");
            Assert.Equal(new[] { "Banque de test BkEEtatTransfertFini " + file }, (string[])_program.Caller.GetData("history"));
            string order = Assert.Single(_program.Bank.Orders);
            Assert.StartsWith("EBIXQUAL/1/demo ", order);
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(order.Substring(order.LastIndexOf(' ') + 1)));
            Assert.Equal("ArgumentException", _program.Caller.GetData("refused"));
        }

        /// <summary>In the program: the event log entries of the two archives, "id severity".</summary>
        public static void ReadEvents()
        {
            List<string> events = new List<string>();
            foreach (string id in new[] { "archive-1", "archive-2" })
                foreach (EaiEventLog e in EaiCacheContainer.MainManager.SharedManager.GetEventLogByByIdentifiant(id))
                    events.Add(id + " " + e.Severity);
            _set("events", events.ToArray());
        }

        /// <summary>In the program: "saved", the login that its user saved (kept) for the archive portal, saved at the first call.</summary>
        public static void SavedArchiveLogin()
        {
            IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
            string name = ((EdiArchiveCapabilities)VallaraCapabilitiesManager.GetCapabilities(typeof(EdiArchiveCapabilities))).AuthorizationPortalArchiveName;
            if (AppDomain.CurrentDomain.GetData("saved") == null)
                shared.CreateLogin(name, "saved", "kept", true);
            EaiLogin login = shared.GetLoginByServiceName(name);
            _set("saved", login.Login + " " + login.DecryptPassword + " " + login.KeepPassword);
        }

        /// <summary>In the caller: an archive posted with the login demo and the password "password", as "archive-1", then as "archive-2"; "posted" names the last one taken.</summary>
        public static void ArchiveCaller()
        {
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            manager.PortalInfo.Password = (string)AppDomain.CurrentDomain.GetData("password");
            IArchiveAdaptor adaptor = (IArchiveAdaptor)manager.GetAdaptor(typeof(IArchiveAdaptor).GUID);
            ArchivesInfo info = adaptor.CreateArchiveInfo();
            info.Period = adaptor.CreatePeriod("2026-01-01", "2026-03-31");
            string id = AppDomain.CurrentDomain.GetData("posted") == null ? "archive-1" : "archive-2";
            try { adaptor.PostArchive(id, info); _set("posted", id); }
            catch (Exception) { _set("posted", "refused " + id); }
        }

        [Fact]
        public void ArchivesAgentPostsTheArchiveWithTheCallersLoginToTheArchivePortalAndLogsItAWrongPasswordRaisesAndIsLogged()
        {
            _program.Program.DoCallBack(SavedArchiveLogin);
            _program.Caller.SetData("password", "secret");
            _program.Caller.DoCallBack(ArchiveCaller);
            Assert.Equal("archive-1", _program.Caller.GetData("posted"));
            PostedArchive posted = Assert.Single(_program.Portal.Archives("demo"));
            Assert.Equal("archive-1", posted.IdAppelant);
            Assert.Contains("2026-01-01", posted.Archive);

            _program.Caller.SetData("password", "wrong");
            _program.Caller.DoCallBack(ArchiveCaller);
            Assert.Equal("refused archive-2", _program.Caller.GetData("posted"));
            Assert.Single(_program.Portal.Archives("demo"));

            _program.Program.DoCallBack(ReadEvents);
            Assert.Equal(new[] { "archive-1 " + EaiEventLogSeverityEnum.ArchiveInformation, "archive-2 " + EaiEventLogSeverityEnum.ArchiveError }, (string[])_program.Program.GetData("events"));
            _program.Program.DoCallBack(SavedArchiveLogin);
            Assert.Equal("saved kept True", _program.Program.GetData("saved"));
        }
    }
}
