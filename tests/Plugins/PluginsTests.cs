/*
 * Exercises the plug-ins that an EaiPluginsLoader finds in the test assembly's folder. One is the
 * DUCS plug-in, which turns an XML file into fixed-width records; the others are the invoice
 * analysis and report plug-ins, which check a UBL invoice and render it through Facture.rdlc. Each
 * test builds a fresh loader and gets a plug-in either by property or by interface type through
 * GetPlugin. Invoices come from TestData/invoice-errors.xml, either loaded whole or cut down to
 * its Invoice element by _invoiceAlone and then edited in place. Reports are read back as
 * ISO-8859-1 text or checked for a PDF signature.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Eai.Shell.Plugins;
using Xunit;

namespace Backend.Tests.Plugins
{
    public class PluginsTests
    {
        /// <summary>
        /// Folder of the test assembly, taken from its CodeBase URI turned into a local path.
        /// Plug-ins, TestData and rdlc are looked up under it, and RunningProgram uses it as the
        /// program's bin folder.
        /// </summary>
        internal static readonly string InstallFolder = Path.GetDirectoryName(new Uri(typeof(PluginsTests).Assembly.CodeBase).LocalPath);

        private static string _ducsFile(string body)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n<DUCS>\n  <Urssaf>\n    <EN4Unite>\n" + body + "    </EN4Unite>\n  </Urssaf>\n</DUCS>\n", Encoding.GetEncoding("ISO-8859-1"));
            return path;
        }

        [Fact]
        public void DucsPlugInFromTheInstallFolderTurnsADucsFileIntoFixedWidthCoplatRecords()
        {
            EaiPluginsLoader loader = new EaiPluginsLoader(InstallFolder);
            IDUCSPlugIn plugIn = loader.DUCSPlugIn;
            // The plug-in is an EaiPluginsExtension that holds a reference back to the very loader
            // that created it.
            Assert.Same(loader, ((EaiPluginsExtension)plugIn).Loader);

            string result;
            using (StreamReader reader = plugIn.CreateReader(_ducsFile("      <Quantite1>12</Quantite1>\n      <Quantite2>3</Quantite2>\n")))
            {
                result = plugIn.Eclater(reader);
            }
            // Carriage returns are dropped and empty entries removed, so the checks hold for
            // either line ending and ignore a trailing newline.
            string[] lines = result.Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("<DUCS_URSSAF>", lines[0]);
            Assert.Equal("</DUCS_URSSAF>", lines[lines.Length - 1]);
            Assert.Equal(255, lines[1].Length);
            Assert.StartsWith("EN4", lines[1]);
            // Characters 3 to 17 hold Quantite1 right-aligned in 15 zero-padded digits, so 12
            // becomes thirteen zeros followed by 12.
            Assert.Equal("000000000000012", lines[1].Substring(3, 15));
        }

        [Fact]
        public void DucsPlugInReportsTheMalformedLine()
        {
            IDUCSPlugIn plugIn = new EaiPluginsLoader(InstallFolder).DUCSPlugIn;
            using (StreamReader reader = plugIn.CreateReader(_ducsFile("      <Quantite1>12</Quantite1>\n      <Quantite2>3</Quantite 2>\n")))
            {
                XmlException e = Assert.Throws<XmlException>(() => plugIn.Eclater(reader));
                Assert.Equal(6, e.LineNumber);
            }
        }

        [Fact]
        public void InvoiceCheckPlugInReportsAMissingCurrency()
        {
            EaiPluginsLoader loader = new EaiPluginsLoader(InstallFolder);
            IPlugInInvoiceAnalyze analyze = (IPlugInInvoiceAnalyze)loader.GetPlugin(typeof(IPlugInInvoiceAnalyze));
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(InstallFolder, "TestData", "invoice-errors.xml"));
            XmlNamespaceManager m = new XmlNamespaceManager(doc.NameTable);
            // The cac and cbc prefixes map the UBL aggregate and basic component namespaces used
            // to query the invoice.
            m.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            m.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            IPluginInvoiceResult result = analyze.AnalyzeInvoiceMandatory(doc, m, "Facture ");
            // Errors come back as enum values in LogEnumError; this only requires that one of them
            // names DocumentCurrencyCode.
            Assert.Contains(result.LogEnumError.ToArray(), e => e.ToString().Contains("DocumentCurrencyCode"));

            byte[] report = (byte[])((IPlugInInvoiceBuildRdlc)loader.GetPlugin(typeof(IPlugInInvoiceBuildRdlc))).BuildRapport(doc, true, "Facture.rdlc", Path.Combine(InstallFolder, "rdlc"));
            // A PDF file begins with the bytes %PDF, so this checks that the output was rendered
            // as PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(report, 0, 4));
        }

        private static XmlNamespaceManager _invoiceNamespaces(XmlDocument doc)
        {
            XmlNamespaceManager m = new XmlNamespaceManager(doc.NameTable);
            m.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            m.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            return m;
        }

        /// <summary>The invoice of invoice-errors.xml alone, as a document of its own with its XML declaration.</summary>
        private static XmlDocument _invoiceAlone()
        {
            XmlDocument envelope = new XmlDocument();
            envelope.Load(Path.Combine(InstallFolder, "TestData", "invoice-errors.xml"));
            XmlDocument doc = new XmlDocument();
            // An XmlNodeList index past its end yields null, so a file without an element named
            // Invoice fails here with a NullReferenceException.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + envelope.GetElementsByTagName("Invoice")[0].OuterXml);
            return doc;
        }

        [Fact]
        public void InvoiceCheckAndReportReadAnInvoiceDocumentWithItsXmlDeclaration()
        {
            EaiPluginsLoader loader = new EaiPluginsLoader(InstallFolder);
            XmlDocument doc = _invoiceAlone();
            IPluginInvoiceResult result = ((IPlugInInvoiceAnalyze)loader.GetPlugin(typeof(IPlugInInvoiceAnalyze))).AnalyzeInvoiceMandatory(doc, _invoiceNamespaces(doc), "Facture ");
            Assert.Contains(result.LogEnumError.ToArray(), e => e.ToString().Contains("DocumentCurrencyCode"));

            byte[] report = (byte[])((IPlugInInvoiceBuildRdlc)loader.GetPlugin(typeof(IPlugInInvoiceBuildRdlc))).BuildRapport(doc, true, "Facture.rdlc", Path.Combine(InstallFolder, "rdlc"));
            // The report bytes, decoded as ISO-8859-1 text, must contain the invoice number
            // parameter.
            Assert.Contains("parNumFacture: F2026-001", Encoding.GetEncoding("ISO-8859-1").GetString(report));
        }

        [Fact]
        public void InvoiceCheckReportsVatSubtotalsThatDoNotAddUpToTheTaxTotal()
        {
            XmlDocument doc = _invoiceAlone();
            XmlNamespaceManager m = _invoiceNamespaces(doc);
            // Sets the first VAT subtotal's amount to 15.00, so the subtotals no longer add up to
            // the tax total.
            doc.DocumentElement.SelectSingleNode("cac:TaxTotal/cac:TaxSubtotal/cbc:TaxAmount", m).InnerText = "15.00";
            IPlugInInvoiceAnalyze analyze = (IPlugInInvoiceAnalyze)new EaiPluginsLoader(InstallFolder).GetPlugin(typeof(IPlugInInvoiceAnalyze));
            Assert.Contains(analyze.AnalyzeInvoiceMandatory(doc, m, "Facture ").LogEnumError.ToArray(), e => e.ToString() == "ErreurSousTaxeArticle");
        }

        [Fact]
        public void InvoiceCheckReportsAnInvoiceItCannotRead()
        {
            XmlDocument doc = _invoiceAlone();
            XmlNamespaceManager m = _invoiceNamespaces(doc);
            // With a day/month/year issue date, the analysis must report the whole invoice as
            // unreadable, with that single entry and no field errors.
            doc.DocumentElement.SelectSingleNode("cbc:IssueDate", m).InnerText = "30/11/2026";
            IPlugInInvoiceAnalyze analyze = (IPlugInInvoiceAnalyze)new EaiPluginsLoader(InstallFolder).GetPlugin(typeof(IPlugInInvoiceAnalyze));
            Assert.Equal(new object[] { "InvoiceUnreadable" }, analyze.AnalyzeInvoiceMandatory(doc, m, "Facture ").LogEnumError.ToArray());
            // Reloading the same document removes the invoice. The second result must still hold
            // the first call's entry, so the error list is expected to carry over between calls on
            // one plug-in instance.
            doc.LoadXml("<Envelope><Body /></Envelope>");
            Assert.Equal(new object[] { "InvoiceUnreadable", "InvoiceUnreadable" }, analyze.AnalyzeInvoiceMandatory(doc, m, "Facture ").LogEnumError.ToArray());
        }

        [Fact]
        public void InvoiceReportShowsAFractionalQuantityUnrounded()
        {
            XmlDocument doc = _invoiceAlone();
            doc.DocumentElement.SelectSingleNode("cac:InvoiceLine/cbc:InvoicedQuantity", _invoiceNamespaces(doc)).InnerText = "2.50";
            IPlugInInvoiceBuildRdlc build = (IPlugInInvoiceBuildRdlc)new EaiPluginsLoader(InstallFolder).GetPlugin(typeof(IPlugInInvoiceBuildRdlc));
            string report = Encoding.GetEncoding("ISO-8859-1").GetString((byte[])build.BuildRapport(doc, true, "Facture.rdlc", Path.Combine(InstallFolder, "rdlc")));
            // Concatenating 2.5m writes the decimal in the current culture with one decimal place,
            // so 2.50 must appear as 2.5 and not rounded to a whole number.
            Assert.Contains("QuantiteFact=" + 2.5m + " ", report);
            Assert.Contains("QuantiteTarif=" + 2.5m + ";", report);
        }

        [Fact]
        public void InvoiceReportOfASecondInvoiceWithoutTotalsShowsNoneOfTheFirstOnesTotals()
        {
            IPlugInInvoiceBuildRdlc build = (IPlugInInvoiceBuildRdlc)new EaiPluginsLoader(InstallFolder).GetPlugin(typeof(IPlugInInvoiceBuildRdlc));
            // The first report is built and discarded so that any totals the plug-in keeps from it
            // would show up in the second one.
            build.BuildRapport(_invoiceAlone(), true, "Facture.rdlc", Path.Combine(InstallFolder, "rdlc"));
            XmlDocument second = _invoiceAlone();
            XmlNode totals = second.DocumentElement.SelectSingleNode("cac:LegalMonetaryTotal", _invoiceNamespaces(second));
            totals.ParentNode.RemoveChild(totals);

            string report = Encoding.GetEncoding("ISO-8859-1").GetString((byte[])build.BuildRapport(second, true, "Facture.rdlc", Path.Combine(InstallFolder, "rdlc")));
            // An empty parNetAPayer value shows that the second report took no total from the
            // first.
            Assert.Contains("parNetAPayer: )", report);
        }
    }
}
