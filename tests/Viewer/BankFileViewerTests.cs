/*
 * Tests bank file rendering. ReportViewer and the helper classes turn files from the install
 * folder's TestData into PDF or spreadsheet bytes, and the tests search those bytes as text for
 * expected field values. _copy writes temporary variants of the test files with text replaced,
 * which cover accents, a long body and large amounts. Other tests cover the CFONB loader directly,
 * the signature summary under French culture, MT940 statements and the refusal of a malformed SEPA
 * file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Eai.Services.BankEbics.PluginViewer;
using PluginViewer.CFONB;
using PluginViewer.DIVERS;
using PluginViewer.Signature;
using Xunit;

namespace Backend.Tests.Viewer
{
    public class BankFileViewerTests
    {
        private static string _folder = Backend.Tests.Plugins.PluginsTests.InstallFolder;

        private static string _view(string file, string typeMDP, string typeNorme)
        {
            // Path.Combine returns the second path unchanged when it is absolute, so _view also
            // accepts the temporary paths made by _copy and the MT940 test.
            byte[] pdf = new ReportViewer().LoadDocument(_folder, "BNP", "VIR", Path.Combine(_folder, "TestData", file), typeMDP, "T", typeNorme,
                "b", "f", "l", Color.DarkBlue, Color.Gray, Color.White);
            // ISO-8859-1 maps each byte to one character, so the binary PDF decodes without loss,
            // and text such as É can be matched directly.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
            Assert.StartsWith("%PDF", text);
            return text;
        }

        [Fact]
        public void SepaCreditTransferIsRenderedWithItsLinesAndTotal()
        {
            string text = _view("sepa-pain.001.001.03.xml", "VIRSEPA", "SEPA");
            Assert.Contains("Champ1=DUPONT JEAN", text);
            Assert.Contains("1623", text);
        }

        [Fact]
        public void CfonbTransferFileIsRenderedWithItsFooter()
        {
            string text = _view("cfonb160.txt", "VIR", "CFONB");
            Assert.Contains("123,45", text);
            Assert.Contains("Champ2=2", text);
        }

        private static string _copy(string file, string extension, params string[] replacements)
        {
            // Source files are read as ISO-8859-1 whatever their kind.
            string text = File.ReadAllText(Path.Combine(_folder, "TestData", file), Encoding.GetEncoding("ISO-8859-1"));
            // The replacements come in pairs: an even index holds the text to find and the next
            // index its replacement. An odd count would make replacements[i + 1] run past the end.
            for (int i = 0; i < replacements.Length; i += 2)
                text = text.Replace(replacements[i], replacements[i + 1]);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            // The XML copy is written in UTF-8 and the other copies in ISO-8859-1.
            File.WriteAllText(path, text, extension == ".xml" ? Encoding.UTF8 : Encoding.GetEncoding("ISO-8859-1"));
            return path;
        }

        [Fact]
        public void SepaCreditTransferKeepsTheAccentsOfItsNames()
        {
            string text = _view(_copy("sepa-pain.001.001.03.xml", ".xml", "DUPONT JEAN", "DUPONT HÉLÈNE"), "VIRSEPA", "SEPA");
            Assert.Contains("Champ1=DUPONT HÉLÈNE", text);
        }

        [Fact]
        public void CfonbTransferLinesOfALongBodyKeepDistinctIds()
        {
            string line = File.ReadAllLines(Path.Combine(_folder, "TestData", "cfonb160.txt"))[1];
            // The file's second line is replaced by 17 copies of itself; the assertion then counts
            // 20 distinct ids over all the lines loaded, so repeated content must still get ids of
            // its own.
            string file = _copy("cfonb160.txt", ".txt", line, string.Join("\r\n", Enumerable.Repeat(line, 17)));
            // Takes the record length and model file for VIR from the rdlc folder, the same
            // settings the loader needs before LoadFile.
            BkECServiceType type = EditionCFonbHelper.GetServiceType(Path.Combine(_folder, "rdlc"), "VIR");
            BkECFonbLoader loader = new BkECFonbLoader("BNP", "VIR", type.Longueur);
            loader.LoadModele(type.FileName);
            List<int> ids = loader.LoadFile(file, "T", "VIR").GetLines().ConvertAll(l => l.Id);
            Assert.Equal(20, ids.Distinct().Count());
        }

        [Fact]
        public void CfonbTransferSignatureSummaryKeepsTheCentsOfLargeAmounts()
        {
            // The replacements come in pairs. 0000000123456789, read in cents, is 1234567,89, the
            // largest amount; the second replacement raises the total to 1237067,89.
            string file = _copy("cfonb160.txt", ".txt", "0000000000012345", "0000000123456789", "0000000000262345", "0000000123706789");
            // The summary reads and writes amounts in the current culture, the program's French one (README).
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // French culture puts a comma before the cents, which is the form the asserts look
            // for.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            byte[] pdf;
            try
            {
                pdf = new ReportViewer().LoadDocumentSignature(_folder, "BNP", "VIR", file, "VIR", "T", "CFONB", "DUPONT",
                    "f", "l", Color.DarkBlue, Color.Gray);
            }
            finally
            {
                // Restored in finally so that later tests on this thread keep their culture even
                // if rendering throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
            Assert.Contains("MontantTotal=1237067,89", text);
            Assert.Contains("MontantSuperieur=1234567,89", text);
        }

        [Fact]
        public void Mt940StatementsWithAnIbanAccountAndAnExchangeRateAreAllShown()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sta");
            // Two statements: the first has an IBAN account and an /EXCH/ rate in its :86: line,
            // the second has a non-IBAN account. The asserts expect the IBAN, the rate and a count
            // of 2.
            File.WriteAllText(file, ":20:REL1\r\n:25:FR7630004000031234567890143\r\n:28C:1/1\r\n:60F:C260301EUR1000,00\r\n"
                + ":61:2603020302C250,00NTRFNONREF//REF1\r\n:86:?20VIREMENT CLIENT?21/EXCH/0,9123/\r\n:62F:C260302EUR1250,00\r\n"
                + ":86:INFORMATION RELEVE\r\n:20:REL2\r\n:25:30004/00012345678\r\n:28C:2/1\r\n:60F:C260302EUR1250,00\r\n"
                + ":61:2603030303D50,00NTRFNONREF//REF2\r\n:62F:C260303EUR1200,00\r\n-\r\n");
            string text = _view(file, "MT940", "SWIFT");
            Assert.Contains("FR7630004000031234567890143", text);
            Assert.Contains("Cours de change : 0,9123", text);
            Assert.Contains("Champ1=2; Champ2=02/03/26", text);
        }

        [Fact]
        public void SpreadsheetExportsRenderTheFileTheyAreGiven()
        {
            string cfonb = Path.Combine(_folder, "TestData", "cfonb160.txt"), sepa = Path.Combine(_folder, "TestData", "sepa-pain.001.001.03.xml");
            // Each export is decoded as UTF-8, and each assert looks for a value from the file
            // that export was given.
            string text = Encoding.UTF8.GetString(EditionCFonbHelper.EditionExcel(_folder, "BNP", "VIR", cfonb, "VIR", "T", "b", "f", "l", Color.DarkBlue, Color.Gray, Color.White));
            Assert.Contains("123,45", text);
            text = Encoding.UTF8.GetString(EditionSignatureCFonbHelper.EditionExcel(_folder, "BNP", "VIR", cfonb, "VIR", "T", "DUPONT", "f", "l", Color.DarkBlue, Color.Gray));
            Assert.Contains("Compte=30004 00123 12345678901", text);
            text = Encoding.UTF8.GetString(EditionSignatureSepaHelper.EditionExcel(_folder, "BNP", "VIR", sepa, "VIRSEPA", "T", "DUPONT", "f", "l", Color.DarkBlue, Color.Gray));
            Assert.Contains("Compte=FR7630004000031234567890143", text);
            text = Encoding.UTF8.GetString(EditionDiversHelper.EditionExcel(_folder, "BNP", "VIR", cfonb, "DIV", "T", "b", "f", "l", Color.DarkBlue, Color.Gray, Color.White));
            Assert.Contains("0000000000012345", text);
        }

        [Fact]
        public void MalformedSepaFileIsRefused()
        {
            // The malformed file must raise InvalidOperationException out of LoadDocument rather
            // than produce a PDF.
            Assert.Throws<InvalidOperationException>(() => _view("sepa-malformed.xml", "VIRSEPA", "SEPA"));
        }
    }
}
