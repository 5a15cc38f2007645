/*
 * Starts the installed program in a dedicated application domain and drives it through static
 * callbacks that run in that domain. The callbacks report back through named AppDomain data slots:
 * "shown", "groups", "error", "id" and "status". The main test empties the database, writes a
 * config for its own database, data folder and port, and starts the program. It then checks the
 * window groups and the created tables, and makes a menu handler fail. Next it leaves a
 * declaration posted, closes the program, restarts it on the same config and waits for that
 * declaration's status to become final. Close must run before a domain is unloaded, and main.Join
 * confirms that Main returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Eai.Services.Declarations.Bizlog.Main;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Program
{
    public class ProgramStartTests
    {
        /// <summary>Runs in the program's domain: the main window's state once it shows.</summary>
        public static void Probe()
        {
            EaiMainForm form = EaiMainForm.Instance;
            // Visible is read through Invoke because the form belongs to the program's UI thread;
            // a missing form, or one without a handle yet, counts as not shown.
            bool shown = form != null && form.IsHandleCreated && (bool)form.Invoke(new Func<bool>(() => form.Visible));
            AppDomain.CurrentDomain.SetData("shown", shown);
            // Groups is read only when the window is shown, so a probe that finds no window leaves
            // "groups" as it was.
            if (shown) AppDomain.CurrentDomain.SetData("groups", (string[])form.Invoke(new Func<string[]>(() => form.Groups)));
        }

        /// <summary>Runs in the program's domain: a handler of the window's menu fails once; "error", whether the error dialog showed it (answered).</summary>
        public static void HandlerFails()
        {
            EaiMainForm form = EaiMainForm.Instance;
            form.Invoke(new MethodInvoker(() =>
            {
                PaintEventHandler fails = null;
                // The handler removes itself before it throws, so only one paint fails and later
                // repaints run normally.
                fails = delegate { form.MainMenuStrip.Paint -= fails; throw new InvalidOperationException("handler failed"); };
                form.MainMenuStrip.Paint += fails;
                // Invalidate queues a repaint, which calls the failing handler on the UI thread.
                form.MainMenuStrip.Invalidate();
            }));
            Form dialog = null;
            // Looks for the error dialog every 200 ms for up to 30 s, on the UI thread because
            // OpenForms belongs to it.
            for (DateTime end = DateTime.Now.AddSeconds(30); dialog == null && DateTime.Now < end; Thread.Sleep(200))
                dialog = (Form)form.Invoke(new Func<Form>(() => Application.OpenForms.OfType<Valdera.Desktop.Forms.VallaraErrorDialog>().FirstOrDefault()));
            AppDomain.CurrentDomain.SetData("error", dialog != null);
            // Setting DialogResult closes the modal dialog, so the program goes on.
            if (dialog != null) form.Invoke(new MethodInvoker(() => dialog.DialogResult = DialogResult.OK));
        }

        /// <summary>Runs in the program's domain: a VAT declaration sent to the portal (18110, kept login) and left PostedToDestination; "id".</summary>
        public static void LeavePosted()
        {
            IEdiDeclarationManager dm = EdiCacheContainer.MainManager.DeclarationManager;
            IEaiSharedManager shared = EdiCacheContainer.MainManager.EaiMainManager.SharedManager;
            EaiConfigurationInfo connection = shared.LoadConnexionConfiguration();
            // The URL points at port 18110 on the loopback address, where the test's portal server
            // listens.
            connection.DeclarationSageUrl = "http://127.0.0.1:18110/SagePortal/SagePortalService.Asmx";
            shared.SaveConnexionConfiguration(connection);
            shared.CreateLogin(ServiceCapabilities.Instance.AuthorizationPortalName, "user1", "pwd1", true);
            EdiDeclaration decl = dm.CreateDeclaration(EdiDeclarationDeclarationTypeEnum.EdiTva, null, null, false, new DeclarationInfo { Description = "CA3", Period = new Period("2026-11-01", "2026-11-30") }, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" }, true, false, false, DateTime.Now);
            decl.SetDeclarationDocument("<EdiTVA><Montant>1250</Montant></EdiTVA>");
            decl.WriteChecksumDeclaration();
            EdiResult err = null;
            EdiModifyObject mod = new EdiModifyObject();
            // The declaration is reloaded by SBMId both for the authorization request and for the
            // send.
            dm.SendToEdiPortal(dm.GetDeclaration(decl.SBMId), dm.AskPortalAutorization(dm.GetDeclaration(decl.SBMId), ref err), ref mod);
            // The status update on that one id follows the send; the test expects
            // PostedToDestination afterwards.
            dm.UpdateDeclarationStatus(new[] { decl.SBMId }, true, ref mod);
            AppDomain.CurrentDomain.SetData("id", decl.SBMId);
            AppDomain.CurrentDomain.SetData("status", dm.GetDeclaration(decl.SBMId).Status.ToString());
        }

        /// <summary>Runs in the program's domain: "status" of the declaration "id" once final (or after 60 s).</summary>
        public static void StatusOnceFinal()
        {
            IEdiDeclarationManager dm = EdiCacheContainer.MainManager.DeclarationManager;
            EdiDeclaration decl = null;
            // The loop body is empty: the condition reloads the declaration every 300 ms and stops
            // once IsFinalStatus is true or 60 s have passed. After a timeout, decl holds the last
            // state loaded.
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && !(decl = dm.GetDeclaration((string)AppDomain.CurrentDomain.GetData("id"))).IsFinalStatus; Thread.Sleep(300)) { }
            AppDomain.CurrentDomain.SetData("status", decl.Status.ToString());
        }

        /// <summary>Starts the program (its Main) in a domain of that config and waits for its window.</summary>
        private static AppDomain _start(string config, out Thread main)
        {
            string bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain("Welvirix", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            // The thread is assigned to the out parameter and to a local in one statement; the
            // loop below tests the local.
            Thread thread = main = new Thread(() => domain.ExecuteAssembly(bin + "Eai.Products.Welvirix.exe", new string[0]));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            bool shown = false;
            for (DateTime end = DateTime.Now.AddSeconds(120); !shown && thread.IsAlive && DateTime.Now < end; Thread.Sleep(200))
            {
                domain.DoCallBack(Probe);
                shown = (bool)domain.GetData("shown");
            }
            // Fails if the thread ended, or 120 s passed, without the window showing.
            Assert.True(shown, "main window not shown");
            return domain;
        }

        public static void Close()
        {
            EaiMainForm form = EaiMainForm.Instance;
            // A question or notice shown while closing (work in progress, a follow-up's error) is answered Yes/OK.
            System.Windows.Forms.Timer answer = null;
            // The timer is created on the UI thread, so its Tick runs there and can touch the open
            // forms.
            form.Invoke(new MethodInvoker(() => answer = new System.Windows.Forms.Timer { Interval = 300 }));
            // Every 300 ms, each modal form still without a result is answered Yes. The list is
            // copied with ToList first because setting a result can close a form and change
            // OpenForms.
            answer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList()) f.DialogResult = DialogResult.Yes; };
            // BeginInvoke returns without waiting for Close, which may block on the dialogs it
            // raises; the timer starts just before Close, on the UI thread.
            form.BeginInvoke(new MethodInvoker(() => { answer.Start(); form.Close(); }));
        }

        [Fact]
        public void ProgramStartsOnAFreshCacheDatabaseAndShowsTheMainWindowWithItsServices()
        {
            string bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;
            PrinoraSqlConnectionInfo db = new PrinoraSqlConnectionInfo(PrinoraSqlDialect.FindByName("MySql"), "MySqlClient:Server=127.0.0.1;Port=3306;Database=backend_start", "backend", "backend");
            // Every table is dropped first, so the program starts on an empty database and must
            // create its own tables.
            using (VallaraSqlConnection cnx = db.AllocDbConnection())
                foreach (string table in db.Dialect.GetTableNames(cnx))
                    cnx.ExecuteNonQuery("DROP TABLE " + db.Dialect.BracketName(table));

            // The program's own .config, on a database of its own and a free remoting port.
            string config = Path.Combine(Path.GetTempPath(), "Eai.Products.Welvirix.start.config");
            File.WriteAllText(config, File.ReadAllText(bin + "Eai.Products.Welvirix.exe.config")
                .Replace("Database=backend_cache", "Database=backend_start").Replace("\"8102\"", "\"18112\"")
                .Replace("<appSettings>", "<appSettings><add key=\"Application.CommonApplicationDataFolder\" value=\"" + Path.Combine(Path.GetTempPath(), "backend-start-data") + "\" />"));
            Thread main;
            AppDomain domain = _start(config, out main);
            try
            {
                // "groups" was left by the last probe in _start, the one that saw the window.
                Assert.NotEmpty((string[])domain.GetData("groups"));

                List<string> tables = new List<string>();
                using (VallaraSqlConnection cnx = db.AllocDbConnection())
                    foreach (string table in db.Dialect.GetTableNames(cnx)) tables.Add(table.ToLowerInvariant());
                // Matched by suffix on lower-cased names, so a table prefix or letter case does
                // not matter.
                foreach (string table in new[] { "eailogin", "eaieventlog", "eaisetting", "eaixsltransform", "edinotificationemail" })
                    Assert.Contains(tables, t => t.EndsWith(table));

                // An error in a handler of the window is shown, and the program goes on.
                domain.DoCallBack(HandlerFails);
                // The error dialog must have appeared, and a new probe must still find the window
                // shown.
                Assert.True((bool)domain.GetData("error"), "error not shown");
                domain.DoCallBack(Probe);
                Assert.True((bool)domain.GetData("shown"), "window gone after a command's error");

                // A declaration left PostedToDestination at the quit is refreshed at the next start (kept login, rows on the page).
                using (PortalStandIn.PortalServer.Start(18110, new Dictionary<string, string> { { "user1", "pwd1" } }))
                {
                    domain.DoCallBack(LeavePosted);
                    Assert.Equal("PostedToDestination", domain.GetData("status"));
                    string id = (string)domain.GetData("id");
                    domain.DoCallBack(Close);
                    // Close is asynchronous, so Join waits up to 60 s for Main to return before
                    // the domain is unloaded.
                    Assert.True(main.Join(60000), "Main did not return");
                    AppDomain.Unload(domain);
                    // Restarting on the same config reuses the same database, so the declaration
                    // saved before the quit is still there.
                    domain = _start(config, out main);
                    // The id is passed to the new domain because its data slots start empty.
                    domain.SetData("id", id);
                    domain.DoCallBack(StatusOnceFinal);
                    Assert.Equal("AcceptedByDestination", domain.GetData("status"));
                }
                domain.DoCallBack(Close);
                Assert.True(main.Join(60000), "Main did not return");
            }
            finally
            {
                // Unloads the domain currently held: the restarted one if the test got that far.
                AppDomain.Unload(domain);
            }
        }
    }
}
