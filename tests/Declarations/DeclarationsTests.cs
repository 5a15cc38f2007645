/*
 * Runs the installed program in an AppDomain of its own, on the emptied MySql database
 * backend_decl and a fresh data folder. _domain prepares both and writes a config pointing at
 * them. _inProgram starts the program's Main on an STA thread, waits until the probe reports the
 * main window shown, runs a public static step in that domain, then closes the window and waits
 * for Main to return. The steps send their UI work through _onWindow to the main form's thread,
 * reach private members by reflection, and leave their results as strings, ints and bools in the
 * domain's data. Each test reads those with GetData and unloads the domain. PortalStep runs in the
 * domain without Main, and the purge tests build their grid sources in the test's own domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Eai.Products.Welvirix;
using Eai.Services.Declarations.Bizlog.Main;
using Eai.Services.Declarations.Desktop;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Eai.Shell.Winform;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Xunit;
using SagePortal = Eai.Shell.Model.SagePortal;

namespace Backend.Tests.Declarations
{
    /// <summary>The declarations service (Eai.Services.Declarations.Desktop) and its business layer, in a domain of their own on the database backend_decl.</summary>
    public class DeclarationsTests
    {
        /// <summary>
        /// Ends with a separator so that file names can be appended directly.
        /// </summary>
        private static readonly string Bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;

        /// <summary>A fresh backend_decl and data folder, and a domain with the program's config on them, its agents on port 18113.</summary>
        internal static AppDomain _domain()
        {
            // Dropping every table of backend_decl lets each test start on an empty database.
            PrinoraSqlConnectionInfo db = new PrinoraSqlConnectionInfo(PrinoraSqlDialect.FindByName("MySql"), "MySqlClient:Server=127.0.0.1;Port=3306;Database=backend_decl", "backend", "backend");
            using (VallaraSqlConnection cnx = db.AllocDbConnection())
                foreach (string table in db.Dialect.GetTableNames(cnx))
                    cnx.ExecuteNonQuery("DROP TABLE " + db.Dialect.BracketName(table));
            // The data folder is deleted with its contents, so nothing from an earlier run is left
            // in it.
            string data = Path.Combine(Path.GetTempPath(), "backend-decl-data");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            string config = Path.Combine(Path.GetTempPath(), "Eai.Products.Welvirix.decl.config");
            // The config is the installed one changed as text: the database name, the port "8102"
            // (matched with its quotes, so only an attribute value is replaced) and a data-folder
            // setting added as the first app setting. A pattern that is not found leaves that part
            // unchanged.
            File.WriteAllText(config, File.ReadAllText(Bin + "Eai.Products.Welvirix.exe.config")
                .Replace("Database=backend_cache", "Database=backend_decl").Replace("\"8102\"", "\"18113\"")
                .Replace("<appSettings>", "<appSettings><add key=\"Application.CommonApplicationDataFolder\" value=\"" + data + "\" />"));
            // ApplicationBase at the install folder makes the program's assemblies load from
            // there, under the config just written.
            return AppDomain.CreateDomain("Declarations", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config });
        }

        /// <summary>Starts the program (its Main) in the domain, runs the step on its window's thread, closes it; the step's results are the domain's data.</summary>
        internal static void _inProgram(AppDomain domain, CrossAppDomainDelegate step)
        {
            // ExecuteAssembly returns only when Main does, so Main runs on its own thread; Windows
            // Forms expects that thread in a single-threaded apartment.
            Thread main = new Thread(() => domain.ExecuteAssembly(Bin + "Eai.Products.Welvirix.exe", new string[0]));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            try
            {
                bool shown = false;
                // Polls every 200 ms for up to 120 s through the probe's "shown" value, and stops
                // early if Main has already ended.
                for (DateTime end = DateTime.Now.AddSeconds(120); !shown && main.IsAlive && DateTime.Now < end; Thread.Sleep(200))
                {
                    domain.DoCallBack(Backend.Tests.Program.ProgramStartTests.Probe);
                    shown = (bool)domain.GetData("shown");
                }
                // Even when this fails, the finally block still closes a running window and waits
                // for Main.
                Assert.True(shown, "main window not shown");
                domain.DoCallBack(step);
            }
            finally
            {
                // Close is asked only of a live Main, and Main then has 60 s to return.
                if (main.IsAlive) domain.DoCallBack(Backend.Tests.Program.ProgramStartTests.Close);
                Assert.True(main.Join(60000), "Main did not return");
            }
        }

        /// <summary>Runs the step on the window's thread; dialogs still open after 30 s are cancelled and fail it.</summary>
        internal static void _onWindow(MethodInvoker step)
        {
            // BeginInvoke leaves the test thread free to watch for dialogs that block the step.
            IAsyncResult done = EaiMainForm.Instance.BeginInvoke(step);
            string blocked = null;
            // The first wait lasts 30 s, each later one 2 s, up to 10 rounds. Each round that
            // finds the step unfinished records the titles of the modal forms and posts a Cancel
            // to each of them.
            for (int i = 0; i < 10 && !done.AsyncWaitHandle.WaitOne(i == 0 ? 30000 : 2000); i++)
            {
                blocked = string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Modal).Select(f => f.Text));
                EaiMainForm.Instance.BeginInvoke(new MethodInvoker(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.Cancel; }));
            }
            // Any round that ran makes the step fail, even if the cancelled dialogs then let it
            // finish.
            if (blocked != null) throw new TimeoutException("blocked by the dialogs " + blocked);
            // EndInvoke brings an exception thrown by the step back to this thread.
            EaiMainForm.Instance.EndInvoke(done);
        }

        internal static object _field(object o, string name)
        {
            // GetField returns null for an unknown name, so a wrong name ends in a
            // NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>In the program's domain: the declarations service, its page, its declaration manager.</summary>
        internal static void _service(out object service, out Control page, out IEdiDeclarationManager mgr)
        {
            // The service is found by its runtime type name; First throws if no service has that
            // name.
            service = EaiMainForm.Instance.DesktopManager.Services.First(s => s.GetType().Name == "EdiVatDesktopService");
            page = (Control)_field(service, "_declarationPage");
            mgr = ((IEdiMainManager)_field(service, "_mainManager")).DeclarationManager;
        }

        /// <summary>In the program's domain, on its window's thread: adds a VAT declaration through the service; its id.</summary>
        private static string _addDeclaration(object service, IEdiDeclarationManager mgr)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<EdiTVA><Montant>1250</Montant></EdiTVA>");
            DeclarationInfo info = new DeclarationInfo { Description = "CA3 novembre", Period = new Period("2026-11-01", "2026-11-30") };
            // The ids are listed before the add so that the new one can be found by difference:
            // Single fails unless exactly one id is new.
            List<string> before = mgr.GetAllDeclarations().Select(d => d.SBMId).ToList();
            service.GetType().GetMethod("AddDeclaration").Invoke(service, new object[] { doc, EdiDeclarationDeclarationTypeEnum.EdiTva, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" } });
            return mgr.GetAllDeclarations().Single(d => !before.Contains(d.SBMId)).SBMId;
        }

        internal static int _rows(Control page)
        {
            return ((Janus.Windows.GridEX.GridEX)_field(page, "_gridEXFollowUp")).RowCount;
        }

        public static void AddStep()
        {
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                EdiDeclaration decl = mgr.GetDeclaration(_addDeclaration(service, mgr));
                // Results are stored as plain strings, ints and bools so that the test's domain
                // can read them with GetData.
                AppDomain.CurrentDomain.SetData("status", decl.Status.ToString());
                AppDomain.CurrentDomain.SetData("document", decl.GetDeclarationDocument(false));
            });
            // The page's posted work runs first.
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                AppDomain.CurrentDomain.SetData("rows", _rows(page));
            });
        }

        [Fact]
        public void DeclarationAddedThroughTheServiceIsStoredWithItsDocumentAndShownOnTheGridPage()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, AddStep);
                Assert.Equal("ReadyToBeSent", domain.GetData("status"));
                Assert.Contains("<Montant>1250</Montant>", (string)domain.GetData("document"));
                Assert.Equal(1, domain.GetData("rows"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>In the program: a page chosen as the user does (its group item), "rows title".</summary>
        private static string _page(Control page, EdiDeclarationDeclarationTypeEnum type)
        {
            // Activates the page of that type as the group item does; Unknown gives the "Tous"
            // page.
            EaiMainForm.Instance.DesktopManager.InvokeActivatePage(type);
            // Gives, for instance, "3 Déclarations [3 éléments] - Tous": the grid's row count,
            // then the page title.
            return _rows(page) + " " + ((EaiProcessPage)page).TextTitle;
        }

        public static void PagesStep()
        {
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                // One declaration of each of the three types, so the all page expects 3 rows and
                // each type's page 1.
                foreach (EdiDeclarationDeclarationTypeEnum type in new[] { EdiDeclarationDeclarationTypeEnum.EdiTva, EdiDeclarationDeclarationTypeEnum.EdiTdfc, EdiDeclarationDeclarationTypeEnum.EdiDads })
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml("<Declaration><Montant>10</Montant></Declaration>");
                    service.GetType().GetMethod("AddDeclaration").Invoke(service, new object[] { doc, type, new DeclarationInfo { Description = type.ToString() }, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" } });
                }
            });
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                AppDomain.CurrentDomain.SetData("all", _page(page, EdiDeclarationDeclarationTypeEnum.Unknown));
                AppDomain.CurrentDomain.SetData("tdfc", _page(page, EdiDeclarationDeclarationTypeEnum.EdiTdfc));
                // The RIB page offers the RIB list's CSV import, the employer certificates' page its Attestations button.
                _page(page, EdiDeclarationDeclarationTypeEnum.EdiRibToIban);
                // Read before the next activation, which shows the page for another type.
                string commands = ((Janus.Windows.UI.CommandBars.UICommand)_field(page, "_cmdImportCsv")).Visible.ToString();
                _page(page, EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur);
                AppDomain.CurrentDomain.SetData("commands", commands + " " + ((Control)_field(page, "_btnShowAed")).Visible);
            });
        }

        [Fact]
        public void TheAllPageListsTheDeclarationsOfEveryTypeAndATypesPageItsOwnWithTheirCountInTheTitleAndItsOwnCommands()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, PagesStep);
                Assert.Equal("3 Déclarations [3 éléments] - Tous", domain.GetData("all"));
                Assert.Equal("1 Déclarations [1 éléments] - TDFC", domain.GetData("tdfc"));
                Assert.Equal("True True", domain.GetData("commands"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static void BackupDeleteImportStep()
        {
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                string id = _addDeclaration(service, mgr);
                string file = Path.Combine(Path.GetTempPath(), id + ".backup.xml");
                // The backup is written before the delete, so that the import can bring the
                // declaration back.
                mgr.BackupDeclarationOnDisk(id, file, false);

                // The delete's confirmation, then its report: each dialog is answered OK.
                int answered = 0;
                // A Windows Forms timer ticks on the window thread, so its ticks run inside the
                // message loops of the modal dialogs that DeleteItem opens. Only dialogs still at
                // DialogResult.None are answered, so each one is counted once.
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
                answer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.DialogResult == DialogResult.None);
                    if (dialog != null) { dialog.DialogResult = DialogResult.OK; answered++; }
                };
                answer.Start();
                page.GetType().GetMethod("SelectEnregistrementIdentifiant").Invoke(page, new object[] { id });
                page.GetType().GetMethod("DeleteItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
                answer.Stop();
                // The test expects 2: the confirmation and then the report.
                AppDomain.CurrentDomain.SetData("answered", answered);
                AppDomain.CurrentDomain.SetData("deleted", mgr.GetDeclaration(id) == null && _rows(page) == 0);

                // It starts at true, so the "same" result holds only if the import sets it to
                // false.
                bool alreadyExist = true;
                EdiDeclaration back = mgr.ImportBackupDeclaration(file, null, null, ref alreadyExist);
                AppDomain.CurrentDomain.SetData("same", back.SBMId == id && !alreadyExist && back.GetDeclarationDocument(false).Contains("<Montant>1250</Montant>"));
            });
        }

        [Fact]
        public void DeclarationBackedUpThenDeletedFromThePageComesBackFromItsBackup()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, BackupDeleteImportStep);
                Assert.Equal(2, domain.GetData("answered"));
                Assert.True((bool)domain.GetData("deleted"), "declaration not deleted");
                Assert.True((bool)domain.GetData("same"), "backup not imported with the same id and document");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>On the VAT page (a DUCS declaration beside), Fichier → Archiver then Désarchiver on a declaration, then Outils → Rétablir la vue par défaut: after each, the page's rows, whether the declaration is archived, the page shown and its type; then "Tout" and its Type column.</summary>
        public static void ArchiveStep()
        {
            // These locals are shared by the closures of every following _onWindow call, which all
            // run on the window thread, one after another.
            string id = null;
            List<string> steps = new List<string>();
            object service = null; Control page = null; IEdiDeclarationManager mgr = null;
            System.Windows.Forms.Timer answer = null;
            _onWindow(() =>
            {
                _service(out service, out page, out mgr);
                id = _addDeclaration(service, mgr);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Declaration><Montant>10</Montant></Declaration>");
                // A DUCS declaration beside the VAT one gives the VAT page 1 row and the all page
                // 2.
                service.GetType().GetMethod("AddDeclaration").Invoke(service, new object[] { doc, EdiDeclarationDeclarationTypeEnum.EdiDucs, new DeclarationInfo { Description = "DUCS" }, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" } });
                _page(page, EdiDeclarationDeclarationTypeEnum.EdiTva);
                // Archiver's report is answered OK.
                answer = new System.Windows.Forms.Timer { Interval = 300 };
                answer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList()) f.DialogResult = DialogResult.OK; };
            });
            // Each menu click runs in one _onWindow call and the state is read in the next, after
            // the page's posted work.
            foreach (string item in new[] { "_itemArchive", "_itemUnarchive", "_itemDefaultView" })
            {
                _onWindow(() =>
                {
                    answer.Start();
                    page.GetType().GetMethod("SelectEnregistrementIdentifiant").Invoke(page, new object[] { id });
                    ((ToolStripMenuItem)_field(EaiMainForm.Instance, item)).PerformClick();
                    answer.Stop();
                });
                // Each entry reads "rows archived visible tag": the test expects 0 rows and
                // archived after Archiver, then 1 row and not archived after Désarchiver and after
                // the default view, always on the visible VAT page.
                _onWindow(() => steps.Add(_rows(page) + " " + mgr.GetDeclaration(id).IsArchive + " " + page.Visible + " " + page.Tag));
            }
            // "Tout" then shows the Type column that the VAT page hides.
            _onWindow(() => steps.Add(_page(page, EdiDeclarationDeclarationTypeEnum.Unknown) + " " + ((Janus.Windows.GridEX.GridEX)_field(page, "_gridEXFollowUp")).RootTable.Columns["Type"].Visible));
            // This runs in the program's domain, so CurrentDomain here is that domain.
            AppDomain.CurrentDomain.SetData("steps", string.Join(", ", steps));
        }

        [Fact]
        public void DeclarationArchivedFromThePageComesBackByUnarchiveAndTheDefaultViewIsRestoredWithThePageUp()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, ArchiveStep);
                Assert.Equal("0 True True EdiTva, 1 False True EdiTva, 1 False True EdiTva, 2 Déclarations [2 éléments] - Tous True", domain.GetData("steps"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>On "Tous", Fichier → Désarchiver with an archived declaration and its archived status detail: "archived", whether each still is.</summary>
        public static void UnarchiveStatusStep()
        {
            _onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                _service(out service, out page, out mgr);
                string id = _addDeclaration(service, mgr);
                EdiStatusDetail detail;
                // The status detail and both archive flags are committed in one transaction scope.
                using (VallaraTransactionScope scope = new VallaraTransactionScope(mgr.MainManager))
                {
                    detail = mgr.CreateStatusDetail();
                    // The chained assignments give both id fields the same value.
                    detail.DeclarationSBMId = detail.DeclarationId = id;
                    detail.RecipientId = detail.RecipientName = "PostTvaDeclaration";
                    detail.FacilityId = detail.StatusId = "00000001";
                    detail.Status = DeclarationBizlogStatusEnum.AcceptedByDestination;
                    detail.StatusName = "AcceptedByDestination";
                    detail.IsArchive = true;
                    mgr.GetDeclaration(id).IsArchive = true;
                    scope.Commit();
                }
                _page(page, EdiDeclarationDeclarationTypeEnum.Unknown);
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
                answer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList()) f.DialogResult = DialogResult.OK; };
                answer.Start();
                ((ToolStripMenuItem)_field(EaiMainForm.Instance, "_itemUnarchive")).PerformClick();
                answer.Stop();
                // The test expects "False False": Désarchiver clears both the declaration's flag
                // and its status detail's flag.
                AppDomain.CurrentDomain.SetData("archived", mgr.GetDeclaration(id).IsArchive + " " + mgr.GetStatusDetail(detail.InstanceId).IsArchive);
            });
        }

        [Fact]
        public void DeclarationUnarchivedFromTheAllPageComesBackWithItsStatusDetails()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, UnarchiveStatusStep);
                Assert.Equal("False False", domain.GetData("archived"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>Clicks the page's send button with the declaration selected.</summary>
        private static void _clickSend(Control page, string id)
        {
            page.GetType().GetMethod("SelectEnregistrementIdentifiant").Invoke(page, new object[] { id });
            // The click handler is invoked directly with a null sender.
            page.GetType().GetMethod("_buttonSentDeclaration_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null, EventArgs.Empty });
        }

        private static string _statusWhenSent(IEdiDeclarationManager mgr, string id)
        {
            string s = null;
            // Polls every 300 ms for up to 60 s and returns the last status read, so after a
            // timeout the assert shows the status reached.
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && (s = mgr.GetDeclaration(id).Status.ToString()) != "ReceivedByEdiPartner"; Thread.Sleep(300)) { }
            return s;
        }

        public static void QueueStep()
        {
            // The portal server on port 18110 accepts the single login created below, and the
            // using stops it once the step ends.
            using (PortalStandIn.PortalServer portal = PortalStandIn.PortalServer.Start(18110, new Dictionary<string, string> { { "user1", "pwd1" } }))
            {
                object service = null; Control page = null; IEdiDeclarationManager mgr = null;
                string id = null;
                List<string> steps = new List<string>();
                _onWindow(() =>
                {
                    // Every dialog is answered Yes: the checksum error, and the close prompt the sent declarations raise.
                    System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
                    answer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList()) f.DialogResult = DialogResult.Yes; };
                    answer.Start();
                    // The follow-up keeps a sent declaration without asking the portal during the test.
                    EaiPreferences.TimerDeclarationStatusRefresh = 600000;
                    _service(out service, out page, out mgr);
                    // The connection settings are changed through the shared manager of the
                    // service's main manager.
                    IEaiSharedManager shared = ((IEdiMainManager)_field(service, "_mainManager")).EaiMainManager.SharedManager;
                    EaiConfigurationInfo connection = shared.LoadConnexionConfiguration();
                    // Points the declaration address at the local portal's port 18110.
                    connection.DeclarationSageUrl = "http://127.0.0.1:18110/SagePortal/SagePortalService.Asmx";
                    shared.SaveConnexionConfiguration(connection);
                    shared.CreateLogin(ServiceCapabilities.Instance.AuthorizationPortalName, "user1", "pwd1", true);
                    shared.CreateNotificationEmail(mgr.ConvertServiceTypeFromAdaptor(EdiDeclarationDeclarationTypeEnum.EdiTva), "paie@example.org", true, null);
                    string broken = _addDeclaration(service, mgr);
                    // The document is changed after the add, so the sent text no longer matches
                    // what was stored at the add; the test expects the status
                    // UnBreakable_LocalError, marked final.
                    mgr.GetDeclaration(broken).SetDeclarationDocument("<EdiTVA><Montant>9999</Montant></EdiTVA>");
                    _clickSend(page, broken);
                    EdiDeclaration b = mgr.GetDeclaration(broken);
                    AppDomain.CurrentDomain.SetData("broken", b.Status + " " + b.IsFinalStatus);
                    id = _addDeclaration(service, mgr);
                    _clickSend(page, id);
                    // The test expects "Send" right after the click.
                    steps.Add(mgr.GetDeclaration(id).Status.ToString());
                });
                // The wait runs off the window thread, which stays free for the send's work.
                steps.Add(_statusWhenSent(mgr, id));
                // Once in the follow-up, queued again and cancelled: the queued send waits for the window's thread.
                for (DateTime end = DateTime.Now.AddSeconds(60); !(bool)service.GetType().GetMethod("IsDeclarationUpdating").Invoke(service, new object[] { id }) && DateTime.Now < end; Thread.Sleep(200)) { }
                _onWindow(() =>
                {
                    service.GetType().GetMethod("SendDeclaration").Invoke(service, new object[] { mgr.GetDeclaration(id), true });
                    // The re-queued send shows "Send" at once, then the cancel takes it back to
                    // "ReadyToSend", and the last wait expects "ReceivedByEdiPartner" again.
                    steps.Add(mgr.GetDeclaration(id).Status.ToString());
                    service.GetType().GetMethod("CancelProcessStatus").Invoke(service, null);
                    steps.Add(mgr.GetDeclaration(id).Status.ToString());
                });
                steps.Add(_statusWhenSent(mgr, id));
                AppDomain.CurrentDomain.SetData("steps", string.Join(", ", steps));
            }
        }

        [Fact]
        public void DeclarationSentFromThePageIsQueuedSentTakenBackByTheCancelAndABrokenChecksumIsAFinalLocalError()
        {
            AppDomain domain = _domain();
            try
            {
                _inProgram(domain, QueueStep);
                Assert.Equal("Send, ReceivedByEdiPartner, Send, ReadyToSend, ReceivedByEdiPartner", domain.GetData("steps"));
                Assert.Equal("UnBreakable_LocalError True", domain.GetData("broken"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>In the domain: a VAT declaration with its document, through the business layer.</summary>
        private static EdiDeclaration _create(IEdiDeclarationManager dm)
        {
            DeclarationInfo info = new DeclarationInfo { Description = "CA3", Period = new Period("2026-11-01", "2026-11-30") };
            // The document is set before WriteChecksumDeclaration, so the checksum is written for
            // that document.
            EdiDeclaration decl = dm.CreateDeclaration(EdiDeclarationDeclarationTypeEnum.EdiTva, null, null, false, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" }, true, false, false, DateTime.Now);
            decl.SetDeclarationDocument("<EdiTVA><Montant>1250</Montant></EdiTVA>");
            decl.WriteChecksumDeclaration();
            // Reloaded by id, so the caller gets the stored declaration.
            return dm.GetDeclaration(decl.SBMId);
        }

        /// <summary>The document rendered through the declaration's view of that style, as HTML text.</summary>
        private static string _render(EdiDeclaration decl, string style, string file)
        {
            using (MemoryStream html = new MemoryStream())
            {
                if (!decl.TransformDeclarationTransformByXSLView(html, style, file, decl.Type))
                    throw new InvalidOperationException("not rendered: " + style);
                // Whitespace between tags is removed so that the asserts can match a cell and its
                // value, for instance "</td><td>1250".
                return System.Text.RegularExpressions.Regex.Replace(System.Text.Encoding.UTF8.GetString(html.ToArray()), @">\s+<", "><");
            }
        }

        public static void PortalStep()
        {
            // This step runs without the program's Main, so the two capability classes are
            // registered here before the managers are used.
            VallaraCapabilitiesManager.RegisterCapabilities(typeof(EaiServiceCapabilities), new EaiWelvirixServiceCapabilities());
            VallaraCapabilitiesManager.RegisterCapabilities(typeof(EdiDeclarationCapabilities), new EaiWelvirixDeclarationCapabilities());
            using (PortalStandIn.PortalServer portal = PortalStandIn.PortalServer.Start(18110, new Dictionary<string, string> { { "user1", "pwd1" } }))
            {
                IEdiMainManager main = EdiCacheContainer.MainManager;
                IEdiDeclarationManager dm = main.DeclarationManager;
                // The portal at the configured address (under Mono the applicationSettings come from the entry exe's own config).
                IEaiSharedManager shared = main.EaiMainManager.SharedManager;
                EaiConfigurationInfo connection = shared.LoadConnexionConfiguration();
                connection.DeclarationSageUrl = "http://127.0.0.1:18110/SagePortal/SagePortalService.Asmx";
                shared.SaveConnexionConfiguration(connection);
                string portalName = ServiceCapabilities.Instance.AuthorizationPortalName;
                shared.CreateLogin(portalName, "user1", "pwd1", true);

                EdiDeclaration decl = _create(dm);
                List<string> steps = new List<string>();
                EdiResult err = null;
                // The authorization received is the one the send below passes to the portal.
                SagePortal.AuthorizationInfo authorization = dm.AskPortalAutorization(decl, ref err);
                steps.Add(dm.GetDeclaration(decl.SBMId).Status.ToString());
                EdiModifyObject mod = new EdiModifyObject();
                dm.SendToEdiPortal(dm.GetDeclaration(decl.SBMId), authorization, ref mod);
                steps.Add(dm.GetDeclaration(decl.SBMId).Status.ToString());
                // Two status updates: the test expects PostedToDestination, then
                // AcceptedByDestination.
                for (int i = 0; i < 2; i++)
                {
                    dm.UpdateDeclarationStatus(new[] { decl.SBMId }, true, ref mod);
                    steps.Add(dm.GetDeclaration(decl.SBMId).Status.ToString());
                }
                decl = dm.GetDeclaration(decl.SBMId);
                // Single requires exactly one status detail after the two updates.
                EdiStatusDetail detail = decl.StatusDetails.Cast<EdiStatusDetail>().Single();
                string tracking = portal.Find(decl.SBMId).TrackingId;
                // The expected "PostTvaDeclaration True AcceptedByDestination True" means the
                // detail's FacilityId is the portal's tracking id and the detail is listed among
                // those added to mod.
                AppDomain.CurrentDomain.SetData("detail", detail.RecipientId + " " + (detail.FacilityId == tracking) + " " + detail.Status + " " + mod.ListStatusDetailAdd.Contains(detail.InstanceId));
                // An empty style renders the preview.
                AppDomain.CurrentDomain.SetData("preview", _render(decl, "", decl.GetDeclarationDocumentFileName()));
                string bilan = _render(decl, "bilan", Eai.Services.Declarations.Bizlog.Declaration.Files.EaiDeclarationFile.Create(dm, decl).BilanFileName);
                AppDomain.CurrentDomain.SetData("bilan", bilan.Contains("Bilan de retour Tva") && bilan.Contains("Acknowledgement/TrackingNumber</td><td>" + tracking));
                AppDomain.CurrentDomain.SetData("steps", string.Join(" ", steps));
                AppDomain.CurrentDomain.SetData("final", decl.IsFinalStatus && dm.HasBilan(decl));
                AppDomain.CurrentDomain.SetData("tracked", decl.InformationUrl.EndsWith("/Tracking/" + portal.Find(decl.SBMId).TrackingId));
            }
        }

        [Fact]
        public void DeclarationSentToThePortalIsFollowedToItsAcceptance()
        {
            AppDomain domain = _domain();
            try
            {
                // Called directly with DoCallBack: this test starts no window.
                domain.DoCallBack(PortalStep);
                Assert.Equal("AuthorizedBySage ReceivedByEdiPartner PostedToDestination AcceptedByDestination", domain.GetData("steps"));
                Assert.True((bool)domain.GetData("final"), "no final status with its result file");
                Assert.True((bool)domain.GetData("tracked"), "no tracking number");
                Assert.Equal("PostTvaDeclaration True AcceptedByDestination True", domain.GetData("detail"));
                Assert.Contains("Aperçu Tva", (string)domain.GetData("preview"));
                Assert.Contains("EdiTVA/Montant</td><td>1250", (string)domain.GetData("preview"));
                Assert.True((bool)domain.GetData("bilan"), "return report not rendered with its tracking number");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>A purge file's status grid, for a declaration with two statuses of the same addressee and period.</summary>
        [Fact]
        public void PurgeFileStatusesOfTheSameAddresseeAndPeriodAreEachTheirOwnRow()
        {
            // Both statuses share this prefix, so they differ only in StatusId and Status.
            string status = "<STATUS DeclarationID='D1' TaxDebtorID='T' RecipientID='R' FacilityId='F' PeriodBegin='2024-01-01' PeriodEnd='2024-01-31' ";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<DECLARATIONS><DECLARATION SBMId='D1'>" + status + "StatusId='S1' Status='Received' />" + status + "StatusId='S2' Status='Accepted' /></DECLARATION></DECLARATIONS>");

            EaiPurgeStatusGridDataSource statuses = new EaiPurgeStatusGridDataSource(null, new EaiPurgeGridDataSource(null, doc), new[] { "D1" });

            // The two statuses stay apart and in document order.
            Assert.Equal(new[] { "Received", "Accepted" }, statuses.List.Cast<EaiGridRow>().Select(r => ((XmlElement)r.UnderlyingObject).GetAttribute("Status")));
        }

        /// <summary>The icon column of a purge file's declaration row and of its status row.</summary>
        [Fact]
        public void PurgeFileRowsGiveTheirIconColumn()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<DECLARATIONS><DECLARATION SBMId='D1'><STATUS DeclarationID='D1' StatusId='S1' /></DECLARATION></DECLARATIONS>");
            EaiPurgeGridDataSource purge = new EaiPurgeGridDataSource(null, doc);

            // The declaration row and its status row both give icon index 0.
            Assert.Equal(0, ((EaiGridRow)purge.List[0]).GetField("IconIndex"));
            Assert.Equal(0, ((EaiGridRow)new EaiPurgeStatusGridDataSource(null, purge, new[] { "D1" }).List[0]).GetField("IconIndex"));
        }
    }
}
