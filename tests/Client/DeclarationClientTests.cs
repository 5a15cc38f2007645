using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Backend.Tests.Adaptors;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Model;
using Xunit;

namespace Backend.Tests.Client
{
    public class DeclarationClientTests
    {
        private sealed class EbicsAgent : MarshalByRefObject, IEbicsAdaptorAgent
        {
            public readonly List<string> Calls = new List<string>();
            public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { Calls.Add("Initialize"); }
            public Guid WizardBankEbics(BankEbicsInfo info) { Calls.Add("WizardBankEbics"); return Guid.NewGuid(); }
            public Guid ExecuteTransfert(BankEbicsOrder order) { Calls.Add("ExecuteTransfert"); return Guid.NewGuid(); }
            public Guid ExecuteTransfertPaie(BankEbicsOrderPaie order) { Calls.Add("ExecuteTransfertPaie"); return Guid.NewGuid(); }
            public SessionsInfo GetSessionsInfo() { return null; }
            public void TestAlive() { }
            public HistoriquesInfo GetHistoriquesInfo(string guid) { return null; }
            public BanksInfo GetBanques() { return null; }
            public BankInfo GetBanque(string codeBic) { return null; }
        }

        private static T _find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ClientFormHostsTheControlsAndDrivesTheEbicsAdaptorToTheProgramsAgent()
        {
            EbicsAgent agent = new EbicsAgent();
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(agent, IEbicsAdaptorAgentRegistration.Uri))
            using (DeclarationClient.DeclarationClientForm form = new DeclarationClient.DeclarationClientForm())
            {
                form.Show();
                Application.DoEvents();
                _find<TextBox>(form, "_textBoxLogin").Text = "user1";
                _find<TabControl>(form, "_tabControl").SelectedTab = _find<TabPage>(form, "_tabPageEbics");
                Application.DoEvents();
                Control ebics = _find<Control>(form, "_userControlEbics");
                _find<RadioButton>(ebics, "_radioBanque").Checked = true;
                _find<Button>(ebics, "_btnSend").PerformClick();

                Assert.Equal(new[] { "Initialize", "WizardBankEbics" }, agent.Calls.ToArray());
            }
        }
    }
}
