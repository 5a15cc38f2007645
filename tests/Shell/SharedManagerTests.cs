/*
 * Exercises the shared manager's login and VAT form configuration calls, each inside a fresh
 * AppDomain built from the test domain's setup. Each fact runs a static method through DoCallBack
 * in that domain. The method reports its checks as one space-joined string of booleans in the
 * domain data "result". The fact compares that string and unloads the domain in a finally block,
 * so whatever the callback registers or changes does not outlive the fact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eai.Products.Welvirix;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Valdera.Kernel.Core;
using Xunit;

namespace Backend.Tests.Shell
{
    public class SharedManagerTests
    {
        /// <summary>
        /// Runs in a domain of its own: under Mono the portal client's settings empty the domain's
        /// appSettings, which the other tests read.
        /// </summary>
        public static void FetchVatFormConfiguration()
        {
            IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
            string portalFiles = Path.Combine(Path.GetTempPath(), "portal-files");
            Directory.CreateDirectory(portalFiles);
            // Removing any earlier form file makes the first fetch find nothing on the portal, so
            // it must report False.
            File.Delete(Path.Combine(portalFiles, "FormTvaConfig.xml"));
            using (new Backend.Tests.FormTva.KeptFormFile())
            using (PortalStandIn.PortalServer portal = PortalStandIn.PortalServer.Start(18113, new Dictionary<string, string>()))
            {
                portal.StyleSheetFolder = portalFiles;
                string url = "http://127.0.0.1:18113/SagePortal/SagePortalService.Asmx";
                bool withoutData = shared.RetrieveFormTvaConfig(url);
                File.WriteAllText(Path.Combine(portalFiles, "FormTvaConfig.xml"), "<FormSolution Version=\"2\"><FormDeclarations /></FormSolution>");
                // Once a version 2 configuration is on the portal, the fetch reports True. The
                // kept form file must then hold Version="2", which gives the expected "False True
                // True".
                bool withData = shared.RetrieveFormTvaConfig(url);
                AppDomain.CurrentDomain.SetData("result", withoutData + " " + withData + " " + File.ReadAllText(Backend.Tests.FormTva.KeptFormFile.Name).Contains("Version=\"2\""));
            }
        }

        /// <summary>
        /// In a domain of its own (the program's capabilities): the volatile logins of two declarations, one whose
        /// send is done, one still queued that was given an empty password; "result": the first's gone, the second's
        /// there, its password asked.
        /// </summary>
        public static void VolatileLogins()
        {
            // The program's capabilities are registered before the shared manager and
            // AuthorizationPortalName are read in this domain.
            VallaraCapabilitiesManager.RegisterCapabilities(typeof(EaiServiceCapabilities), new EaiWelvirixServiceCapabilities());
            IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
            // A login's service name is the portal name followed by a declaration's id. Fresh
            // GUIDs keep each run's logins apart.
            string portal = ServiceCapabilities.Instance.AuthorizationPortalName, sent = Guid.NewGuid().ToString(), queued = Guid.NewGuid().ToString();
            shared.CreateLogin(portal + sent, "demo", "secret", false);
            shared.CreateLogin(portal + queued, "demo", "", false);
            // Only the sent declaration's id is passed, so the queued declaration's login must
            // remain.
            shared.RemoveVolatileLogins(sent);
            // Three checks are joined: the sent login is gone, the queued one is still there, and
            // its empty password makes NeedVerifyLoginPassword true.
            AppDomain.CurrentDomain.SetData("result", (shared.GetLoginByServiceName(portal + sent) == null) + " " + (shared.GetLoginByServiceName(portal + queued) != null) + " " + shared.NeedVerifyLoginPassword(queued, portal));
            // Deletes the queued login this test created.
            shared.DeleteLogin(portal + queued);
        }

        [Fact]
        public void ADeclarationsVolatileLoginGoesOnceItsSendIsDoneTheQueuedOnesStayAndAnEmptyPasswordIsAsked()
        {
            // The new domain reuses the test domain's setup information, so it loads from the same
            // base folder and configuration.
            AppDomain domain = AppDomain.CreateDomain("Logins", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(VolatileLogins);
                Assert.Equal("True True True", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void VatFormConfigurationIsFetchedFromThePortalIntoTheToolsFormFile()
        {
            AppDomain domain = AppDomain.CreateDomain("Portal", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(FetchVatFormConfiguration);
                Assert.Equal("False True True", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
