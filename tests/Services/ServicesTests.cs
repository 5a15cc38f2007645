using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Backend.Tests.Declarations;
using Eai.Services.Archives.Adaptor;
using Eai.Services.Archives.Model.Archive;
using Eai.Services.Archives.Protocol;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Model.Services;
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

    /// <summary>
    /// The declarations page of a running program of its own (one that has called the portal: see
    /// TheCallersPortalLoginTests), its user's portal login demo kept, the portal stand-in away for longer than the
    /// send's one retry.
    /// </summary>
    public class TheDeclarationsPageTests : IClassFixture<SendingProgram>
    {
        private readonly RunningProgram _program;

        public TheDeclarationsPageTests(SendingProgram program)
        {
            _program = program;
        }

        private static void _set(string name, object value) { AppDomain.CurrentDomain.SetData(name, value); }

        /// <summary>In the caller: "adaptorStatus", the declaration adaptor's status of the declaration "id".</summary>
        public static void AdaptorStatusCaller()
        {
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            manager.PortalInfo.Password = (string)AppDomain.CurrentDomain.GetData("password");
            IDeclarationAdaptor adaptor = (IDeclarationAdaptor)manager.GetAdaptor(typeof(IDeclarationAdaptor).GUID);
            _set("adaptorStatus", adaptor.GetDeclarationStatus((string)AppDomain.CurrentDomain.GetData("id")));
        }

        /// <summary>
        /// In the program, on its window's thread: the declaration "id" (without one, the user's settings, the statuses
        /// asked each "timer" ms, and a new VAT declaration added through the service) selected on the page, and its
        /// Envoyer clicked; "enabled", whether it was enabled and could be clicked.
        /// </summary>
        public static void ClickSend()
        {
            DeclarationsTests._onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                DeclarationsTests._service(out service, out page, out mgr);
                if (AppDomain.CurrentDomain.GetData("id") == null)
                {
                    TheCallersPortalLoginTests.DeclarationSettings();
                    EaiCacheContainer.MainManager.SharedManager.CreateLogin(ServiceCapabilities.Instance.AuthorizationPortalName, "demo", "secret", true);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml("<EdiTVA><Montant>1250</Montant></EdiTVA>");
                    List<string> before = mgr.GetAllDeclarations().Select(d => d.SBMId).ToList();
                    service.GetType().GetMethod("AddDeclaration").Invoke(service, new object[] { doc, EdiDeclarationDeclarationTypeEnum.EdiTva, new DeclarationInfo { Description = "CA3 novembre", Period = new Period("2026-11-01", "2026-11-30") }, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" } });
                    _set("id", mgr.GetAllDeclarations().Single(d => !before.Contains(d.SBMId)).SBMId);
                }
                EaiPreferences.TimerDeclarationStatusRefresh = (int)AppDomain.CurrentDomain.GetData("timer");
                EaiMainForm.Instance.DesktopManager.InvokeActivatePage(EdiDeclarationDeclarationTypeEnum.EdiTva);
            });
            // The page's posted work runs first.
            DeclarationsTests._onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                DeclarationsTests._service(out service, out page, out mgr);
                page.GetType().GetMethod("SelectEnregistrementIdentifiant").Invoke(page, new object[] { AppDomain.CurrentDomain.GetData("id") });
                // The selection changed, as the user's click on the row tells it (a selection by program tells none).
                typeof(EaiGridPage).GetMethod("OnGridSelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { DeclarationsTests._field(page, "_gridEXFollowUp"), EventArgs.Empty });
                Button send = (Button)DeclarationsTests._field(page, "_buttonSentDeclaration");
                _set("enabled", send.Enabled + " " + send.CanSelect);
                send.PerformClick();
            });
        }

        /// <summary>
        /// In the program, its statuses asked each "timer" ms from the next follow-up on: "status", the declaration
        /// "id"'s once its send has ended (and, with "followed", once it is in the status follow-up) or after "wait"
        /// seconds; a notice shown meanwhile is answered.
        /// </summary>
        public static void Settle()
        {
            object service; Control page; IEdiDeclarationManager mgr;
            DeclarationsTests._service(out service, out page, out mgr);
            EaiPreferences.TimerDeclarationStatusRefresh = (int)AppDomain.CurrentDomain.GetData("timer");
            string id = (string)AppDomain.CurrentDomain.GetData("id");
            bool followed = AppDomain.CurrentDomain.GetData("followed") != null;
            Func<string, bool> ask = name => (bool)service.GetType().GetMethod(name).Invoke(service, new object[] { id });
            for (DateTime end = DateTime.Now.AddSeconds((int)AppDomain.CurrentDomain.GetData("wait")); DateTime.Now < end; Thread.Sleep(300))
            {
                EaiMainForm.Instance.Invoke(new MethodInvoker(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList()) f.DialogResult = DialogResult.OK; }));
                if (!ask("IsDeclarationSending") && mgr.GetDeclaration(id).Status != DeclarationBizlogStatusEnum.Send && (!followed || ask("IsDeclarationUpdating")))
                    break;
            }
            _set("status", mgr.GetDeclaration(id).Status.ToString());
        }

        /// <summary>
        /// In the program, on its window's thread: the followed declaration "id" queued again, and the window closed;
        /// the wait dialog's Annuler is clicked, the question then asked answered No. "steps": the status in the
        /// dialog, then after it, whether sends stay queued and the window open.
        /// </summary>
        public static void QuitWithTheSendQueued()
        {
            DeclarationsTests._onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                DeclarationsTests._service(out service, out page, out mgr);
                string id = (string)AppDomain.CurrentDomain.GetData("id");
                List<string> steps = new List<string>();
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
                answer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList())
                    {
                        Button cancel = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Annuler");
                        if (f.GetType().Name != "EdiFormWaitEnd")
                            f.DialogResult = DialogResult.No;
                        else if (cancel != null && !steps.Any())
                        {
                            steps.Add(mgr.GetDeclaration(id).Status.ToString());
                            cancel.PerformClick();
                        }
                    }
                };
                answer.Start();
                service.GetType().GetMethod("SendDeclaration").Invoke(service, new object[] { mgr.GetDeclaration(id), true });
                EaiMainForm.Instance.Close();
                answer.Stop();
                steps.Add(mgr.GetDeclaration(id).Status.ToString());
                steps.Add(service.GetType().GetMethod("IsDeclarationInQueue").Invoke(service, null) + " " + EaiMainForm.Instance.Visible);
                _set("steps", string.Join(", ", steps));
            });
        }

        [Fact]
        public void DeclarationLeftReadyToSendByAPortalAwayLongerThanTheRetryIsSentAgainWithEnvoyer()
        {
            _program.Portal.Stop();
            _program.Program.SetData("id", null);
            _program.Program.SetData("followed", null);
            _program.Program.SetData("timer", 300);
            _program.Program.DoCallBack(ClickSend);
            Assert.Equal("True True", _program.Program.GetData("enabled"));
            // The first try and the retry a minute later find no portal.
            _program.Program.SetData("wait", 90);
            _program.Program.DoCallBack(Settle);
            Assert.Equal("ReadyToSend", _program.Program.GetData("status"));

            _program.Portal = PortalServer.Start(18111, RunningProgram.PortalLogins);
            _program.Program.DoCallBack(ClickSend);
            Assert.Equal("True True", _program.Program.GetData("enabled"));
            _program.Program.SetData("wait", 30);
            _program.Program.DoCallBack(Settle);
            _program.Program.DoCallBack(TheCallersPortalLoginTests.DeclarationStatus);
            Assert.Equal("AcceptedByDestination", _program.Program.GetData("status"));
            Assert.Equal("demo", _program.Portal.Find((string)_program.Program.GetData("id")).Login);
        }

        [Fact]
        public void QuittingWithASendQueuedShowsTheWaitDialogWhoseAnnulerTakesTheSendBackToReadyToSend()
        {
            // A declaration sent and followed, its statuses asked each ten minutes.
            _program.Program.SetData("id", null);
            _program.Program.SetData("followed", true);
            _program.Program.SetData("timer", 600000);
            _program.Program.DoCallBack(ClickSend);
            Assert.Equal("True True", _program.Program.GetData("enabled"));
            _program.Program.SetData("wait", 30);
            _program.Program.DoCallBack(Settle);
            Assert.Equal("ReceivedByEdiPartner", _program.Program.GetData("status"));

            // Sent again while the portal is away: the send waits for its retry.
            _program.Portal.Stop();
            _program.Program.DoCallBack(QuitWithTheSendQueued);
            Assert.Equal("Send, ReadyToSend, False True", _program.Program.GetData("steps"));

            // The queued send ends (its retry finds the portal back) and its follow-up with it, before the next test.
            _program.Portal = PortalServer.Start(18111, RunningProgram.PortalLogins);
            _program.Program.SetData("followed", null);
            _program.Program.SetData("timer", 300);
            _program.Program.SetData("wait", 90);
            _program.Program.DoCallBack(Settle);
            _program.Program.SetData("wait", 20);
            _program.Program.DoCallBack(TheCallersPortalLoginTests.DeclarationStatus);
        }
    }
}
