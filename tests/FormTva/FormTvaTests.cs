/*
 * Runs the VAT form tool against agents served over TCP remoting and checks what it posts and what
 * dialogs it shows. KeptFormFile snapshots the shared form solution file so that fetching it for a
 * test leaves the machine as it was, and DeclarationAgent records each post. ClosingDialogs runs
 * tool code on an STA thread while a timer closes and records every open window. _post writes an
 * edited copy of the company file, serves the agents, fetches the form solution in a separate
 * domain, then runs the tool without its window; the tests check the posted body, its period and
 * SIRET, the error dialogs of failing checks and Main's message for a missing file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Backend.Tests.Adaptors;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Model;
using Tools.FormTvaAx.App;
using Tools.FormTvaAx.Desktop;
using Tools.FormTvaAx.Model;
using Xunit;

namespace Backend.Tests.FormTva
{
    /// <summary>The common data folder's form solution of the VAT tool: kept when created, put back (or removed) when disposed.</summary>
    internal sealed class KeptFormFile : IDisposable
    {
        /// <summary>
        /// Name is the form solution under CommonApplicationData/Sage/FormTvaAx; Sage is two
        /// directory levels above the file, the Sage folder itself.
        /// </summary>
        public static readonly string Name = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sage", "FormTvaAx", "F3310CA3.xml");
        private static readonly string Sage = Path.GetDirectoryName(Path.GetDirectoryName(Name));
        /// <summary>
        /// Field initializers run in the constructor, so the file's bytes and whether the Sage
        /// folder exists are captured when the object is created, before any fetch writes the file.
        /// </summary>
        private readonly byte[] _content = File.Exists(Name) ? File.ReadAllBytes(Name) : null;
        private readonly bool _sageExisted = Directory.Exists(Sage);

        public void Dispose()
        {
            // Three cases: the file existed, so its bytes are written back; only the Sage folder
            // existed, so just the file is deleted; neither existed, so the whole Sage tree made
            // since is removed.
            if (_content != null) File.WriteAllBytes(Name, _content);
            else if (_sageExisted) File.Delete(Name);
            else if (Directory.Exists(Sage)) Directory.Delete(Sage, true);
        }
    }

    public class FormTvaTests
    {
        internal sealed class DeclarationAgent : MarshalByRefObject, IDeclarationAdaptorAgent
        {
            /// <summary>
            /// Bodies keeps every posted body, while Type, Info and Debtor keep only those of the
            /// last post.
            /// </summary>
            public readonly List<string> Bodies = new List<string>();
            public DeclarationTypeEnum Type;
            public DeclarationInfo Info;
            public TaxDebtorInfo Debtor;
            public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { }
            /// <summary>
            /// Records the call and returns the fixed id "ID-1".
            /// </summary>
            public string PostDeclaration(DeclarationTypeEnum type, DeclarationInfo info, TaxDebtorInfo debtor, string body) { Type = type; Info = info; Debtor = debtor; Bodies.Add(body); return "ID-1"; }
            public string PostDeclarationV4(DeclarationTypeEnum type, DeclarationInfo info, TaxDebtorInfo debtor, string body) { throw new NotSupportedException(); }
            public void ShowDeclarations(int type) { }
            public void TestAlive(string user) { }
            public DeclarationStatusEnum GetDeclarationStatus(string id) { return DeclarationStatusEnum.ReceivedBySBM; }
            public string GetResultRibToIban(string id, out int error) { throw new NotSupportedException(); }
            public string PostRibToIban(DeclarationInfo info, TaxDebtorInfo debtor, string body, out int errorCode) { throw new NotSupportedException(); }
            public string GetResultEdiRequete(string id, out int error) { throw new NotSupportedException(); }
            public string PostEdiRequete(DeclarationInfo info, TaxDebtorInfo debtor, string body, out int errorCode) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Runs the action on an STA thread; a timer closes every window it opens (message boxes) and
        /// records each one's caption and message.
        /// </summary>
        internal static List<string> ClosingDialogs(Action action)
        {
            // Filled by the timer on the worker thread and read only after Join, which orders the
            // writes before the return.
            List<string> seen = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A WinForms timer ticks only while its thread pumps messages, so it fires during
                // the message loop of a dialog or window that the action opens.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                {
                    timer.Interval = 200;
                    timer.Tick += (s, e) =>
                    {
                        // Copied first because closing a form removes it from OpenForms during the
                        // loop.
                        foreach (Form f in new ArrayList(Application.OpenForms))
                        {
                            // Mono's message box draws its text: it is in a field.
                            FieldInfo message = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            // Each entry is "caption|message"; the message part is empty for
                            // windows without that field, such as the tool's main window
                            // ("Formulaire EDI - TVA|").
                            seen.Add(f.Text + "|" + (message == null ? null : message.GetValue(f)));
                            f.Close();
                        }
                    };
                    timer.Start();
                    // The exception is caught on the worker thread and rethrown on the calling
                    // thread after Join, so the test still fails on it.
                    try { action(); }
                    catch (Exception e) { error = e; }
                }
            });
            // WinForms windows and dialogs need a single-threaded apartment; the apartment must be
            // set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
            return seen;
        }

        /// <summary>
        /// In a domain of its own (under Mono the portal client empties the domain's appSettings): the tool's form
        /// solution fetched as on a fresh install, by the program's shared manager from the portal stand-in with
        /// the folder it is installed with (Portal.StyleSheetFolder).
        /// </summary>
        public static void FetchFormSolution()
        {
            using (PortalStandIn.PortalServer portal = PortalStandIn.PortalServer.Start(18114, new Dictionary<string, string>()))
            {
                portal.StyleSheetFolder = Path.Combine(Plugins.PluginsTests.InstallFolder, "PortalStyleSheets");
                // Stores the bool result for the calling domain, which casts it back and asserts
                // it.
                AppDomain.CurrentDomain.SetData("fetched", EaiCacheContainer.MainManager.SharedManager.RetrieveFormTvaConfig("http://127.0.0.1:18114/SagePortal/SagePortalService.Asmx"));
            }
        }

        /// <summary>Posts the company file (with the attribute's value replaced, when given) as the tool does without its window</summary>
        private static DeclarationAgent _post(string attribute, string value, out List<string> dialogs)
        {
            // A new GUID name for each call keeps the edited copies of different tests apart.
            string company = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            string text = File.ReadAllText(Path.Combine(Plugins.PluginsTests.InstallFolder, "TestData", "FormTva", "CompanyFile.xml"));
            // Replaces every ` name="…"` with the new value, e.g. attribute RibKey and value 26
            // turn ` RibKey="…"` into ` RibKey="26"`; the leading space keeps it from matching an
            // attribute whose name merely ends in the same text.
            File.WriteAllText(company, attribute == null ? text : Regex.Replace(text, " " + attribute + "=\"[^\"]*\"", " " + attribute + "=\"" + value + "\""));

            DeclarationAgent agent = new DeclarationAgent();
            // KeptFormFile is made before the fetch, so it snapshots the file as it was; at the
            // end the agents are disconnected first, then the file is restored, after the tool has
            // run.
            using (new KeptFormFile())
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(agent, IDeclarationAdaptorAgentRegistration.Uri))
            {
                // The domain is created with this domain's setup so it reads the same
                // configuration and assemblies.
                AppDomain domain = AppDomain.CreateDomain("Portal", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(FetchFormSolution);
                    Assert.True((bool)domain.GetData("fetched"), "no form solution from the portal");
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                // Runs the tool on the edited company file; every dialog it opens is closed and
                // recorded in dialogs.
                dialogs = ClosingDialogs(() => new Tools.FormTvaAx.Desktop.FormTva().LaunchFormTvaWithoutForm(FormCompanyInformation.Load(company)));
            }
            return agent;
        }

        [Fact]
        public void CompanyFileIsPostedAsACa3ReturnThroughTheDeclarationAdaptor()
        {
            List<string> dialogs;
            DeclarationAgent agent = _post(null, null, out dialogs);

            // No dialog means the tool found no error in the unchanged company file.
            Assert.Empty(dialogs);
            Assert.Equal(DeclarationTypeEnum.EdiTva, agent.Type);
            XmlDocument body = new XmlDocument();
            body.LoadXml(Assert.Single(agent.Bodies));
            Assert.Equal("12345678200010", body.SelectSingleNode("/EdiTVA/Identif/Redevable/@SIRET").Value);
            Assert.Equal("2026-11-01..2026-11-30", body.SelectSingleNode("//Declaration/@Debut").Value + ".." + body.SelectSingleNode("//Declaration/@Fin").Value);
            // The amount to pay in the posted body; the check test below changes TvaAmount to
            // 1250.50 and expects the amount to be refused.
            Assert.Equal("1250.00", body.SelectSingleNode("/EdiTVA/Formulaires/Formulaire[@Code='3310CA3']/Zone[@Nom='MontantAPayer']").InnerText);

            // The company's window, closed: it ends (its Closing called Application.Exit, which under Mono closes it again, without end)
            Assert.Equal(new[] { "Formulaire EDI - TVA|" }, ClosingDialogs(() => new Tools.FormTvaAx.Desktop.FormTva().LaunchFormTva(FormCompanyInformation.Load(Path.Combine(Plugins.PluginsTests.InstallFolder, "TestData", "FormTva", "CompanyFile.xml")))));
        }

        [Fact]
        public void TheReturnIsPostedForTheFormsPeriodUnderTheCompanysSiret()
        {
            List<string> dialogs;
            DeclarationAgent agent = _post(null, null, out dialogs);

            // Both dates are formatted as yyyy-MM-dd and joined with "..", giving one string to
            // compare.
            Assert.Equal("2026-11-01..2026-11-30", agent.Info.Period.Begin.ToString("yyyy-MM-dd") + ".." + agent.Info.Period.End.ToString("yyyy-MM-dd"));
            Assert.Equal("12345678200010", agent.Debtor.TaxDebtorId);
        }

        /// <summary>
        /// Each row names the attribute to change, its new value and the text that must appear in
        /// the "caption|message" of the one dialog shown.
        /// </summary>
        [Theory]
        [InlineData("RibKey", "26", "Saisine Formtva : erreurs|Code RIB incorrect")]
        [InlineData("TvaAmount", "1250.50", "Saisine Formtva : erreurs|Montant incorrect")]
        public void CompanyFileFailingACheckShowsTheErrorAndPostsNothing(string attribute, string value, string error)
        {
            List<string> dialogs;
            DeclarationAgent agent = _post(attribute, value, out dialogs);

            // No body means the failing check stopped the post.
            Assert.Empty(agent.Bodies);
            Assert.Contains(error, Assert.Single(dialogs));
        }

        [Fact]
        public void MissingCompanyFileStopsTheToolWithAnErrorMessage()
        {
            // Main is not public, so it is found by reflection; an exception thrown inside it
            // reaches ClosingDialogs wrapped by Invoke and fails the test.
            MethodInfo main = typeof(FormTvaApp).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            List<string> dialogs = ClosingDialogs(() => main.Invoke(null, new object[] { new[] { "/nonexistent.xml" } }));

            // Exactly one dialog, with the tool's error caption and its message for a missing form
            // solution file.
            Assert.Equal(FormTvaCommonStrings.ErrorCaption + "|" + FormTvaCommonStrings.FormSolutionFileError, Assert.Single(dialogs));
        }
    }
}
