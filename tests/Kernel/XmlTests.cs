/*
 * Exercises three helpers: how the HTML writer escapes an attribute, how an XML declaration is
 * added to a loaded document, and the mail message's body text, raw text and tag stripping once
 * HTML encoding is on.
 */
using System.IO;
using System.Xml;
using Valdera.Kernel.Web.Mail;
using Valdera.Kernel.Xml;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class XmlTests
    {

        [Fact]
        public void XmlHtmlWriterEscapesQuotesAndBracketsBesideAnAmpersand()
        {
            StringWriter text = new StringWriter();
            VallaraXmlHtmlWriter writer = new VallaraXmlHtmlWriter(text);
            writer.WriteStartElement("a");
            writer.WriteAttributeString("href", "page?a=1&b=\"<2>\"");
            writer.WriteEndElement();
            writer.Flush();
            // Quotes and angle brackets in the value become entities, while the ampersand between
            // the two query parameters stays bare.
            Assert.Equal("<a href=\"page?a=1&b=&quot;&lt;2&gt;&quot;\" />", text.ToString());
        }

        [Fact]
        public void HeaderIsAddedToTheDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a/>");
            VallaraXml.SetHeader(doc, "1.0", "utf-8");
            Assert.IsType<XmlDeclaration>(doc.FirstChild);
            Assert.Equal("utf-8", ((XmlDeclaration)doc.FirstChild).Encoding);
        }

        [Fact]
        public void MailMessageRendersItsBodyAndStripsTagsFromItsHtml()
        {
            VallaraMailMessage mail = new VallaraMailMessage();
            // A new message reports an empty body text before any body is set.
            Assert.Equal("", mail.BodyText);
            mail.From = "a@example.org";
            mail.To = "b@example.org";
            mail.Body = "Bonjour";
            Assert.Contains("Bonjour", mail.RawEmail);

            // With HtmlEncoding on, BodyText is the body with its tags removed: "<p>Hi</p>" gives
            // "Hi".
            mail.HtmlEncoding = true;
            mail.Body = "<p>Hi</p>";
            Assert.Equal("Hi", mail.BodyText);
        }
    }
}
