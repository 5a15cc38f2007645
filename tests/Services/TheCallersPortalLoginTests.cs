using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Bizlog.Main;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Shared;
using PortalStandIn;
using Xunit;

namespace Backend.Tests.Services
{
    /// <summary>The running program of the declarations sent, with a data folder of its own.</summary>
    public sealed class SendingProgram : RunningProgram
    {
        public SendingProgram() : base(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backend-services-data"))
        {
        }
    }

    /// <summary>
    /// Declarations posted by an outside caller with its portal login, sent by the running program to the portal
    /// stand-in. A program of their own, after ServicesTests (name order): once the program has called the portal,
    /// under Mono its appSettings are those of the exe's own config.
    /// </summary>
    public class TheCallersPortalLoginTests : IClassFixture<SendingProgram>
    {
        private readonly RunningProgram _program;

        public TheCallersPortalLoginTests(SendingProgram program)
        {
            _program = program;
        }

        private static void _set(string name, object value) { AppDomain.CurrentDomain.SetData(name, value); }

        /// <summary>
        /// In the program: what its user has set once: a notification address for all VAT declarations, the
        /// statuses asked each 300 ms, the authorization portal's address.
        /// </summary>
        public static void DeclarationSettings()
        {
            IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
            if (shared.GetNotificationEMails(ServiceTypeEnum.EdiTva, null) == null)
                shared.CreateNotificationEmail(ServiceTypeEnum.EdiTva, "compta@example.fr", true, null);
            EaiPreferences.TimerDeclarationStatusRefresh = 300;
            // Under Mono the portal addresses of the applicationSettings come from the exe's own config.
            EaiConfigurationInfo connection = shared.LoadConnexionConfiguration();
            connection.DeclarationSageUrl = "http://127.0.0.1:18111/SagePortal/SagePortalService.Asmx";
            shared.SaveConnexionConfiguration(connection);
        }

        /// <summary>In the caller: "count" VAT declarations posted back to back with the login demo and the password "password"; their "ids", the last one's "id".</summary>
        public static void DeclarationCaller()
        {
            EaiAdaptorManager manager = new EaiAdaptorManager();
            manager.PortalInfo.Login = "demo";
            manager.PortalInfo.Password = (string)AppDomain.CurrentDomain.GetData("password");
            IDeclarationAdaptor adaptor = (IDeclarationAdaptor)manager.GetAdaptor(typeof(IDeclarationAdaptor).GUID);
            DeclarationInfo info = new DeclarationInfo { Description = "CA3 novembre", Period = new Period("2026-11-01", "2026-11-30") };
            string[] ids = new string[(int)AppDomain.CurrentDomain.GetData("count")];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = adaptor.PostDeclaration(DeclarationTypeEnum.EdiTva, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" }, "<EdiTVA><Montant>1250</Montant></EdiTVA>");
            _set("ids", ids);
            _set("id", ids[ids.Length - 1]);
        }

        /// <summary>In the program: "status", the declaration "id"'s once final or after "wait" seconds; "refusal", the notice shown of it.</summary>
        public static void DeclarationStatus()
        {
            string id = (string)AppDomain.CurrentDomain.GetData("id");
            Eai.Services.Declarations.Model.Declaration.EdiDeclaration d = EdiCacheContainer.MainManager.DeclarationManager.GetDeclaration(id);
            for (DateTime end = DateTime.Now.AddSeconds((int)AppDomain.CurrentDomain.GetData("wait")); !d.IsFinalStatus && DateTime.Now < end; Thread.Sleep(200))
                d = EdiCacheContainer.MainManager.DeclarationManager.GetDeclaration(id);
            _set("status", d.Status.ToString());
            string refusal = null;
            for (DateTime end = DateTime.Now.AddSeconds(3); d.Status == DeclarationBizlogStatusEnum.RejectedBySage && refusal == null && DateTime.Now < end; Thread.Sleep(200))
                refusal = (string)EaiMainForm.Instance.Invoke(new Func<string>(() => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Label>())
                    .Select(l => l.Text).FirstOrDefault(t => t.Contains(id) && t.Contains("Erreur : envoi annulé"))));
            _set("refusal", refusal);
        }

        /// <summary>Posts a declaration from the caller with the password; its id, and its status once final or after the wait.</summary>
        private string _post(string password, int wait, Action meanwhile = null, int count = 1)
        {
            _program.Program.DoCallBack(DeclarationSettings);
            _program.Caller.SetData("password", password);
            _program.Caller.SetData("count", count);
            _program.Caller.DoCallBack(DeclarationCaller);
            string id = (string)_program.Caller.GetData("id");
            if (meanwhile != null) meanwhile();
            _program.Program.SetData("id", id);
            _program.Program.SetData("wait", wait);
            _program.Program.DoCallBack(DeclarationStatus);
            return id;
        }

        [Fact]
        public void DeclarationsPostedBackToBackWithTheCallersLoginAreAllAcceptedByThePortal()
        {
            _post("secret", 20, null, 3);
            foreach (string id in (string[])_program.Caller.GetData("ids"))
            {
                _program.Program.SetData("id", id);
                _program.Program.DoCallBack(DeclarationStatus);
                Assert.Equal("AcceptedByDestination", _program.Program.GetData("status"));
                Assert.Equal("demo", _program.Portal.Find(id).Login);
            }
        }

        [Fact]
        public void DeclarationPostedWithAWrongPasswordIsRefusedByThePortalAndShownAsRefused()
        {
            string id = _post("wrong", 20);
            Assert.Equal("RejectedBySage", _program.Program.GetData("status"));
            Assert.NotNull(_program.Program.GetData("refusal"));
            Assert.Null(_program.Portal.Find(id));
            _program.Caller.DoCallBack(TheDeclarationsPageTests.AdaptorStatusCaller);
            Assert.Equal(DeclarationStatusEnum.RejectedBySage, _program.Caller.GetData("adaptorStatus"));
        }

        [Fact]
        public void DeclarationPostedWhileThePortalIsAwayIsSentByTheRetryOnceItIsBackAndFollowedToItsAcceptance()
        {
            // One declaration followed first: the status follow-up has asked the portal before it goes away.
            _post("secret", 20);
            Assert.Equal("AcceptedByDestination", _program.Program.GetData("status"));
            _program.Portal.Stop();
            DateTime posted = DateTime.Now;
            // The first try finds no portal; the retry comes a minute later (a fixed wait of the send).
            string id = _post("secret", 90, () => { Thread.Sleep(3000); _program.Portal = PortalServer.Start(18111, RunningProgram.PortalLogins); });
            Assert.Equal("AcceptedByDestination", _program.Program.GetData("status"));
            Assert.Equal("demo", _program.Portal.Find(id).Login);
            Assert.True(DateTime.Now - posted > TimeSpan.FromSeconds(55), "sent at the first try");
        }
    }
}
