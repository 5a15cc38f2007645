using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Eai.Products.Welvirix;
using Eai.Services.Declarations.Bizlog.Main;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Valdera.Kernel.Core;
using Xunit;
using SagePortal = Eai.Shell.Model.SagePortal;
using T = Backend.Tests.Declarations.DeclarationsTests;

namespace Backend.Tests.Declarations
{
    /// <summary>The VAT refund claim 3519, the RIB list imported from a CSV file and the employer certificates (AED).</summary>
    public class RefundRibCertificateTests
    {
        /// <summary>In the domain: the declaration made, sent to the portal stand-in and followed to its final status.</summary>
        private static EdiDeclaration _sent(Func<IEdiDeclarationManager, EdiDeclaration> create)
        {
            // Registered at the start of every step, since each step runs in a new domain where
            // nothing from an earlier test is loaded.
            VallaraCapabilitiesManager.RegisterCapabilities(typeof(EaiServiceCapabilities), new EaiWelvirixServiceCapabilities());
            VallaraCapabilitiesManager.RegisterCapabilities(typeof(EdiDeclarationCapabilities), new EaiWelvirixDeclarationCapabilities());
            using (PortalStandIn.PortalServer.Start(18110, new Dictionary<string, string> { { "user1", "pwd1" } }))
            {
                IEaiSharedManager shared = EdiCacheContainer.MainManager.EaiMainManager.SharedManager;
                EaiConfigurationInfo connection = shared.LoadConnexionConfiguration();
                connection.DeclarationSageUrl = "http://127.0.0.1:18110/SagePortal/SagePortalService.Asmx";
                shared.SaveConnexionConfiguration(connection);
                shared.CreateLogin(ServiceCapabilities.Instance.AuthorizationPortalName, "user1", "pwd1", true);
                IEdiDeclarationManager dm = EdiCacheContainer.MainManager.DeclarationManager;
                EdiDeclaration decl = create(dm);
                // err is passed by reference to the authorization call; its value afterwards is
                // not checked.
                EdiResult err = null;
                SagePortal.AuthorizationInfo authorization = dm.AskPortalAutorization(decl, ref err);
                EdiModifyObject mod = new EdiModifyObject();
                // Sends the stored declaration, fetched again by its SBMId, with the authorization
                // just obtained; mod is shared by this call and the status updates that follow.
                dm.SendToEdiPortal(dm.GetDeclaration(decl.SBMId), authorization, ref mod);
                // Two rounds of status updates; the RIB test expects the declaration to be at
                // AcceptedByDestination after them.
                for (int i = 0; i < 2; i++)
                    dm.UpdateDeclarationStatus(new[] { decl.SBMId }, true, ref mod);
                // Reloaded by SBMId so the caller sees the status the updates wrote.
                return dm.GetDeclaration(decl.SBMId);
            }
        }

        public static void RibStep()
        {
            // Fixed names in the temp folder: each run overwrites the input and the export of the
            // previous one.
            string csv = Path.Combine(Path.GetTempPath(), "backend-ribs.csv"), export = Path.Combine(Path.GetTempPath(), "backend-ibans.csv");
            // Three semicolon-separated RIB lines (name, then four RIB fields), written as
            // ISO-8859-1; the Martin and Dupont lines differ only in their last field, which
            // decides the different answers expected in the test below.
            File.WriteAllText(csv, "Poste;20041;01005;0500013M026;06\r\nMartin;30002;00550;0000157841Z;25\r\nDupont;30002;00550;0000157841Z;26\r\n", VallaraCore.EncodingIso88591);
            EdiDeclaration decl = _sent(dm => dm.CreateDeclarationFromCSVFile(EdiDeclarationDeclarationTypeEnum.EdiRibToIban, csv));
            EdiCacheContainer.MainManager.DeclarationManager.CreateCSVFileFromDeclaration(decl, export);
            // Packs IsCSV, Status and IsErrorStatus into one space-separated string, since SetData
            // values are read from the other domain; the test compares it whole.
            AppDomain.CurrentDomain.SetData("state", decl.IsCSV + " " + decl.Status + " " + decl.IsErrorStatus);
            // The exported file is passed back as text so the test can compare it byte for byte.
            AppDomain.CurrentDomain.SetData("export", File.ReadAllText(export));
        }

        [Fact]
        public void RibListImportedFromCsvIsSentAnsweredWithItsIbansAndExported()
        {
            AppDomain domain = T._domain();
            try
            {
                // DoCallBack runs RibStep inside the new domain, so its portal, files and managers
                // live there.
                domain.DoCallBack(RibStep);
                // What the page's CSV export asks for: a CSV list, final, not in error.
                Assert.Equal("True AcceptedByDestination False", domain.GetData("state"));
                // Each input line comes back with three more fields: the IBAN, an empty one, and
                // an error text; Martin's line gets an IBAN and no error, while Dupont's line,
                // changed only in its last field, gets no IBAN and "RIB incorrect".
                Assert.Equal("Poste;20041;01005;0500013M026;06;FR1420041010050500013M02606;;\r\n"
                    + "Martin;30002;00550;0000157841Z;25;FR3330002005500000157841Z25;;\r\n"
                    + "Dupont;30002;00550;0000157841Z;26;;;RIB incorrect\r\n", domain.GetData("export"));
            }
            finally
            {
                // Unloading in finally drops the domain and what it loaded even when an assertion
                // fails.
                AppDomain.Unload(domain);
            }
        }

        public static void CertificateStep()
        {
            EdiDeclaration decl = _sent(dm =>
            {
                DeclarationInfo info = new DeclarationInfo { Description = "AED Martin", Period = new Period("2026-11-01", "2026-11-30") };
                EdiDeclaration d = dm.CreateDeclaration(EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur, null, null, false, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" }, true, true, false, DateTime.Now);
                // The document is set before WriteChecksumDeclaration is called, so the checksum
                // is written after the content is in place.
                d.SetDeclarationDocument("<AttestationEmployeur><Salarie>Claire MARTIN</Salarie><Motif>Démission</Motif></AttestationEmployeur>");
                d.WriteChecksumDeclaration();
                return d;
            });
            // The folder that the AED page's "Attestations" button opens: a PDF with the declaration's values.
            string folder = Path.Combine(VallaraApplicationData.CommonFolder, "Pdf", "AttestationEmployeur", decl.CreationStamp.ToString("yyyy-MM", null));
            // Each file is read as ISO-8859-1 text and gives True only when it starts with %PDF
            // and contains all seven values; the results are joined with spaces, so the test's
            // "True" needs exactly one file and it must pass, an empty folder gives an empty
            // string, and no folder gives "none".
            AppDomain.CurrentDomain.SetData("certificates", Directory.Exists(folder) ? string.Join(" ", Directory.GetFiles(folder).Select(f => File.ReadAllText(f, VallaraCore.EncodingIso88591))
                .Select(pdf => pdf.StartsWith("%PDF") && new[] { decl.SBMId, "Societe", "12345678200010", "2026-11-01", "2026-11-30", "Claire MARTIN", "Démission" }.All(pdf.Contains))) : "none");
        }

        [Fact]
        public void EmployerCertificateAnsweredByThePortalIsSavedWhereTheAedPageLooks()
        {
            AppDomain domain = T._domain();
            try
            {
                domain.DoCallBack(CertificateStep);
                Assert.Equal("True", domain.GetData("certificates"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A CA3 VAT return for November 2026; its period reappears in the zones the test expects
        /// in the 3519 claim.
        /// </summary>
        private const string Ca3 = "<EdiTVA Version=\"1.2\" NumDossier=\"42\"><Emetteur Nom=\"Cabinet\" /><Redacteur Nom=\"Cabinet\" SIRET=\"12345678200010\"><Adresse /></Redacteur>"
            + "<Identif Cession=\"0\"><Redevable NomSociete=\"BIJOUTERIE MARTIN\" SIRET=\"12345678200010\"><Adresse Ville=\"Paris\" /></Redevable><Declaration Debut=\"2026-11-01\" Fin=\"2026-11-30\" /></Identif>"
            + "<Formulaires><Formulaire Code=\"3310CA3\"><Zone Nom=\"DateDebut\">2026-11-01</Zone><Zone Nom=\"DateFin\">2026-11-30</Zone></Formulaire></Formulaires></EdiTVA>";

        public static void RefundStep()
        {
            T._onWindow(() =>
            {
                object service; Control page; IEdiDeclarationManager mgr;
                // Gives the service, the declarations page and the declaration manager that the
                // reflective calls below work on.
                T._service(out service, out page, out mgr);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Ca3);
                DeclarationInfo info = new DeclarationInfo { Description = "CA3 novembre", Period = new Period("2026-11-01", "2026-11-30") };
                // AddDeclaration is invoked by reflection with the document, type, info and
                // debtor; afterwards the manager must hold exactly one declaration, or Single
                // throws.
                service.GetType().GetMethod("AddDeclaration").Invoke(service, new object[] { doc, EdiDeclarationDeclarationTypeEnum.EdiTva, info, new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" } });
                string id = mgr.GetAllDeclarations().Single().SBMId;
                // Selects the new declaration on the page by its id, as a user does before
                // pressing the refund button.
                page.GetType().GetMethod("SelectEnregistrementIdentifiant").Invoke(page, new object[] { id });
                // The editor opens only where Acrobat Reader 8.0.4 or later is installed (none under Mono): as there.
                page.GetType().GetField("_isAcroOk", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, true);
                // The button's click handler is called directly with a null sender; it must create
                // exactly one more declaration, found below as the one whose SBMId differs from
                // the return's.
                page.GetType().GetMethod("_btnRemboursement_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null, EventArgs.Empty });
                EdiDeclaration refund = mgr.GetAllDeclarations().Single(d => d.SBMId != id);
                XmlDocument claim = new XmlDocument();
                claim.LoadXml(refund.GetDeclarationDocument(false));
                // Builds "Nom=text" for each Zone of the 3519 form, in document order and joined
                // by spaces, e.g. "DH=1.00 DateDebut=2026-11-01 DateFin=2026-11-30".
                AppDomain.CurrentDomain.SetData("claim", string.Join(" ", claim.SelectNodes("/EdiTVA/Formulaires/Formulaire[@Code='3519']/Zone").Cast<XmlElement>().Select(z => z.GetAttribute("Nom") + "=" + z.InnerText)));
                // Status and the checksum check are joined into one string; the test expects
                // "ReadyToBeSent True".
                AppDomain.CurrentDomain.SetData("ready", refund.Status + " " + refund.VerifyChecksumDocument());
            });
        }

        [Fact]
        public void RefundClaim3519IsMadeFromTheVatReturnByTheEditor()
        {
            AppDomain domain = T._domain();
            try
            {
                T._inProgram(domain, RefundStep);
                // The claim carries the return's period dates together with the DH zone.
                Assert.Equal("DH=1.00 DateDebut=2026-11-01 DateFin=2026-11-30", domain.GetData("claim"));
                Assert.Equal("ReadyToBeSent True", domain.GetData("ready"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
