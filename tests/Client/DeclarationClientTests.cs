/*
 * Drives the client form's tabs and its command wrapper against agents that AgentServer serves
 * over TCP remoting, and checks what reaches them. Each test except the invoice one serves a
 * ShellAgent for the liveness check and the agent of the tab under test. It then shows the form
 * and sets controls found by name. The send is started by a button click, or by calling the tab
 * control's private send method through reflection with a file path in place of the file dialog.
 * The agents record the calls or the posted content, and the asserts read those records. Where
 * FormTvaTests.ClosingDialogs wraps the run, its list must come back empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Backend.Tests.Adaptors;
using Backend.Tests.FormTva;
using Eai.Services.Archives.Adaptor;
using Eai.Services.Archives.Protocol;
using Eai.Services.BankEbics.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Model;
using Xunit;

namespace Backend.Tests.Client
{
    public class DeclarationClientTests
    {
        /// <summary>
        /// Records the names of Initialize and of the three Guid-returning calls, in call order;
        /// the query members return null and record nothing.
        /// </summary>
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

        /// <summary>
        /// Keeps only the SourceArchive of the last archive posted, so a second post overwrites the
        /// first.
        /// </summary>
        private sealed class ArchivesAgent : MarshalByRefObject, IArchivesAdaptorAgent
        {
            public string Source;
            public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { }
            public void PostArchive(string id, ArchivesInfo archive) { Source = archive.SourceArchive; }
            public void TestAlive() { }
        }

        /// <summary>
        /// Searches every descendant, not only the direct children, and takes the first match; if
        /// no control has the name, indexing the empty array throws, and a control of another type
        /// fails the cast.
        /// </summary>
        private static T _find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ClientFormHostsTheControlsAndDrivesTheEbicsAdaptorToTheProgramsAgent()
        {
            EbicsAgent agent = new EbicsAgent();
            // Serve returns the same server, so the calls chain; the inner using disposes the form
            // before the server withdraws the agents.
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(agent, IEbicsAdaptorAgentRegistration.Uri))
            using (DeclarationClient.DeclarationClientForm form = new DeclarationClient.DeclarationClientForm())
            {
                form.Show();
                // Lets the shown form handle its queued messages before the controls are set.
                Application.DoEvents();
                _find<TextBox>(form, "_textBoxLogin").Text = "user1";
                // Selecting the tab and pumping messages again comes before the lookup of the
                // EBICS user control inside it.
                _find<TabControl>(form, "_tabControl").SelectedTab = _find<TabPage>(form, "_tabPageEbics");
                Application.DoEvents();
                Control ebics = _find<Control>(form, "_userControlEbics");
                _find<RadioButton>(ebics, "_radioBanque").Checked = true;
                _find<Button>(ebics, "_btnSend").PerformClick();

                // With the bank radio checked, the send reaches the wizard after Initialize and
                // makes no transfer call.
                Assert.Equal(new[] { "Initialize", "WizardBankEbics" }, agent.Calls.ToArray());
            }
        }

        /// <summary>The declarations and archives tabs' sends of a file that the file dialog gives (under Mono, a path with '/').</summary>
        [Fact]
        public void DeclarationsAndArchivesTabsPostTheChosenFileToTheProgramsAgents()
        {
            // The file sits in its own temp folder because the archives send is expected to post
            // that folder, not the file.
            string file = Path.Combine(Path.GetTempPath(), "client-tabs", "tva.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<EdiTVA><Montant>1250</Montant></EdiTVA>");
            FormTvaTests.DeclarationAgent declarations = new FormTvaTests.DeclarationAgent();
            ArchivesAgent archives = new ArchivesAgent();
            List<string> dialogs;
            // The agents stay served only while the form's sends run inside ClosingDialogs.
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(declarations, IDeclarationAdaptorAgentRegistration.Uri).Serve(archives, IArchivesAdaptorAgentRegistration.Uri))
                dialogs = FormTvaTests.ClosingDialogs(() =>
                {
                    using (DeclarationClient.DeclarationClientForm form = new DeclarationClient.DeclarationClientForm())
                    {
                        form.Show();
                        Control declaratif = _find<Control>(form, "_userControlDeclaratif"), archive = _find<Control>(form, "_userControlArchive");
                        _find<RadioButton>(declaratif, "_radioButtonTva").Checked = true;
                        // Invoking the private _sendDeclaration with the path skips the file
                        // dialog that a click would open.
                        declaratif.GetType().GetMethod("_sendDeclaration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(declaratif, new object[] { file });
                        archive.GetType().GetMethod("_sendArchive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(archive, new object[] { file });
                    }
                });

            Assert.Empty(dialogs);
            Assert.Equal(DeclarationTypeEnum.EdiTva, declarations.Type);
            Assert.Contains("1250", Assert.Single(declarations.Bodies));
            // The archive's source is the file's folder, so a path with '/' must still be split
            // into its folder.
            Assert.Equal(Path.GetDirectoryName(file), archives.Source);
        }

        /// <summary>The IJSS send of a message folder: its zip reaches the agent whole, one character per byte.</summary>
        [Fact]
        public void IjssMessageFolderIsPostedAsItsZipByteForByte()
        {
            string file = Path.Combine(Path.GetTempPath(), "client-ijss", "SEH.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<SEH><Salarie>Hélène Dupré</Salarie></SEH>");
            FormTvaTests.DeclarationAgent declarations = new FormTvaTests.DeclarationAgent();
            List<string> dialogs;
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(declarations, IDeclarationAdaptorAgentRegistration.Uri))
                dialogs = FormTvaTests.ClosingDialogs(() =>
                {
                    using (DeclarationClient.DeclarationClientForm form = new DeclarationClient.DeclarationClientForm())
                    {
                        form.Show();
                        Control declaratif = _find<Control>(form, "_userControlDeclaratif");
                        _find<RadioButton>(declaratif, "_radioButtonIJSS").Checked = true;
                        declaratif.GetType().GetMethod("_sendDeclaration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(declaratif, new object[] { file });
                    }
                });

            Assert.Empty(dialogs);
            Assert.Equal(DeclarationTypeEnum.EdiIjss, declarations.Type);
            // ISO-8859-1 maps each character from 0 to 255 to the byte of the same value, so the
            // body string turns back into the zip's exact bytes; any character above 255 would
            // become '?' and the archive would not open.
            byte[] zip = Encoding.GetEncoding("iso-8859-1").GetBytes(Assert.Single(declarations.Bodies));
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
            using (StreamReader reader = new StreamReader(archive.GetEntry("SEH.xml").Open()))
                Assert.Equal(File.ReadAllText(file), reader.ReadToEnd());
        }

        /// <summary>The client wrapper's RIB to IBAN post and result, where the program's agent fails each call.</summary>
        [Fact]
        public void RibToIbanCallsThatFailInTheAdaptorGiveTheErrorCode()
        {
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(new FormTvaTests.DeclarationAgent(), IDeclarationAdaptorAgentRegistration.Uri))
            {
                // The wrapper type is loaded by name from the client's assembly, and
                // CreateInstance with true also accepts a non-public constructor.
                Type type = typeof(DeclarationClient.DeclarationClientForm).Assembly.GetType("Eai.Sage.Wrapper.Command.WelviRixWrapper");
                object wrapper = Activator.CreateInstance(type, true);
                Assert.True((bool)type.GetMethod("ConnectCOMObjectDeclaratif").Invoke(wrapper, new object[] { "12345678900011", "Société" }));
                // The last element of each array fills a by-ref slot of the method; Invoke writes
                // the value set by the method back into that array element.
                object[] post = { type.GetProperty("DeclarationInfo").GetValue(wrapper), type.GetProperty("TaxDebtorInfo").GetValue(wrapper), "RIB", 0 }, result = { "RIB1", 0 };
                type.GetMethod("PostRibToIban", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wrapper, post);
                type.GetMethod("GetResultRibToIban", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wrapper, result);

                // Both calls give the same code, 3, read from the by-ref slots.
                Assert.Equal(new object[] { 3, 3 }, new[] { post[3], result[1] });
            }
        }

        /// <summary>The invoice tab's auto-increment, for an invoice file whose number has no dash, sent twice.</summary>
        [Fact]
        public void InvoiceNumberWithoutADashCountsUpAtEachSendOfTheSameFile()
        {
            // No agent is served: the invoice number is changed locally, before any send.
            using (DeclarationClient.DeclarationClientForm form = new DeclarationClient.DeclarationClientForm())
            {
                form.Show();
                Control facture = _find<Control>(form, "_userControlFacture");
                _find<CheckBox>(facture, "_chkAutoIncrement").Checked = true;
                MethodInfo itere = facture.GetType().GetMethod("_itereFacture", BindingFlags.NonPublic | BindingFlags.Instance);
                // The same array is passed to both calls, so each sees the same path and the same
                // undashed text.
                object[] send = { Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), "<Invoice><cbc:ID>F2026</cbc:ID></Invoice>" };
                // The first pass appends a dash and a four-digit counter: F2026 becomes
                // F2026-0001.
                Assert.Equal("<Invoice><cbc:ID>F2026-0001</cbc:ID></Invoice>", itere.Invoke(facture, send));
                // The second pass, with the text still undashed, counts up to 2 and pads it to
                // eight digits.
                Assert.Equal("<Invoice><cbc:ID>F2026-00000002</cbc:ID></Invoice>", itere.Invoke(facture, send));
            }
        }
    }
}
