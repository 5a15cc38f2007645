/*
 * Runs the installed program in its own application domain on a copied config, which gives it a
 * separate database, a data folder under the temp path and remoting port 18112. The test waits for
 * the program's main window, then uses a second domain as an outside caller that launches through
 * the adaptor manager and posts a declaration. Results pass between domains only through AppDomain
 * data slots: Caller stores "launch" and "status", and the test reads them. The program's window
 * is closed before either domain is unloaded.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Kernel;
using Eai.Shell.Model;
using Xunit;

namespace Backend.Tests.Program
{
    public class ProgramAgentsTests
    {
        /// <summary>Runs in an outside caller's domain, whose config names the program's remoting port.</summary>
        public static void Caller()
        {
            // Unanswered, the manager would start a second program: the shell agent is asked first.
            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            ((IEaiShellUtilityAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IEaiShellUtilityAdaptorAgent), IEaiShellAdaptorAgentRegistration.Uri)).TestAlive(Environment.GetEnvironmentVariable("USERNAME"));
            // The login is set before launching; the launch result is stored as "launch", and the
            // test expects it to be 0.
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            AppDomain.CurrentDomain.SetData("launch", manager.LaunchEaiApplication());

            IDeclarationAdaptor adaptor = (IDeclarationAdaptor)manager.GetAdaptor(typeof(IDeclarationAdaptor).GUID);
            DeclarationInfo info = new DeclarationInfo { Description = "posted by an outside caller", Period = new Period("2026-11-01", "2026-11-30") };
            string id = adaptor.PostDeclaration(DeclarationTypeEnum.EdiTva, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" }, "<EdiTVA/>");
            // The status is read right after the post and left in "status" for the test domain.
            AppDomain.CurrentDomain.SetData("status", adaptor.GetDeclarationStatus(id));
        }

        [Fact]
        public void OutsideCallerReachesTheRunningProgramAndPostsADeclarationThroughTheDeclarationAdaptor()
        {
            string bin = Backend.Tests.Plugins.PluginsTests.InstallFolder + Path.DirectorySeparatorChar;
            string config = Path.Combine(Path.GetTempPath(), "Eai.Products.Welvirix.agents.config");
            // Three text replacements: the database name, the quoted port "8102" becomes "18112",
            // and an appSettings entry for the data folder is inserted. A Replace that finds
            // nothing leaves the text as it was, so the run would then use the original values.
            File.WriteAllText(config, File.ReadAllText(bin + "Eai.Products.Welvirix.exe.config")
                .Replace("Database=backend_cache", "Database=backend_start").Replace("\"8102\"", "\"18112\"")
                .Replace("<appSettings>", "<appSettings><add key=\"Application.CommonApplicationDataFolder\" value=\"" + Path.Combine(Path.GetTempPath(), "backend-agents-data") + "\" />"));
            string callerConfig = Path.Combine(Path.GetTempPath(), "Backend.Tests.caller.config");
            // The caller's config is this test assembly's own, with "18102" swapped for "18112",
            // so the caller targets the port the program was given.
            File.WriteAllText(callerConfig, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("\"18102\"", "\"18112\""));
            AppDomain domain = AppDomain.CreateDomain("Welvirix", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            AppDomain caller = AppDomain.CreateDomain("Caller", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = callerConfig });
            // The program's Main runs on an STA thread, as Windows Forms needs; ExecuteAssembly
            // blocks that thread until Main returns.
            Thread main = new Thread(() => domain.ExecuteAssembly(bin + "Eai.Products.Welvirix.exe", new string[0]));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            try
            {
                bool shown = false;
                // Polls every 200 ms for up to 120 s, and stops early if the program's thread
                // ends.
                for (DateTime end = DateTime.Now.AddSeconds(120); !shown && main.IsAlive && DateTime.Now < end; Thread.Sleep(200))
                {
                    domain.DoCallBack(ProgramStartTests.Probe);
                    shown = (bool)domain.GetData("shown");
                }
                Assert.True(shown, "main window not shown");

                caller.DoCallBack(Caller);
                // Launch is expected to return 0 while the program is already running.
                Assert.Equal(0, (int)caller.GetData("launch"));
                // Not sent yet (ReadyToBeSent), or queued by the program's send (Send): statuses the adaptor's enum lacks.
                Assert.Equal(DeclarationStatusEnum.Invalide, caller.GetData("status"));
            }
            finally
            {
                // The program's window is closed before its domain goes (unloading it with the window open ends the run).
                domain.DoCallBack(ProgramStartTests.Close);
                // Waits at most 60 s for Main to return; both domains are unloaded either way.
                main.Join(60000);
                AppDomain.Unload(caller);
                AppDomain.Unload(domain);
            }
        }
    }
}
