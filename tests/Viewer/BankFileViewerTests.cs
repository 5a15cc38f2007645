using System;
using System.Drawing;
using System.IO;
using System.Text;
using Eai.Services.BankEbics.PluginViewer;
using Xunit;

namespace Backend.Tests.Viewer
{
    public class BankFileViewerTests
    {
        private static string _folder = Backend.Tests.Plugins.PluginsTests.InstallFolder;

        private static string _view(string file, string typeMDP, string typeNorme)
        {
            byte[] pdf = new ReportViewer().LoadDocument(_folder, "BNP", "VIR", Path.Combine(_folder, "TestData", file), typeMDP, "T", typeNorme,
                "b", "f", "l", Color.DarkBlue, Color.Gray, Color.White);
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

        [Fact]
        public void MalformedSepaFileIsRefused()
        {
            Assert.Throws<InvalidOperationException>(() => _view("sepa-malformed.xml", "VIRSEPA", "SEPA"));
        }
    }
}
