/*
 * Performs blocking HTTP calls through HttpWebRequest. RequestHtml and RequestHtmlWithX509DerFile
 * send form posts or GETs and return the body as text, the latter with a client certificate read
 * from a file. RequestXml sends an XML document or a GET and returns the parsed XML reply. Every
 * request goes through VallaraHttpUtils.GetWebProxy unless RequestXml is handed its own proxy.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;

using Valdera.Kernel.Core;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Valdera.Kernel.Http

{
public static class VallaraXmlHttp
{
	public static string RequestHtml(string url, string post)
	{
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

		// A null post selects GET; otherwise the string is sent as a form body, and either way the
		// timeout is a fixed 30 seconds.
		req.Method = (post==null) ? "GET" : "POST";
		req.Timeout = 30000;
		req.Proxy = VallaraHttpUtils.GetWebProxy();

		if (post != null)
		{
			req.ContentType = "application/x-www-form-urlencoded";
			// The character count is used as the length, which matches the byte count because the
			// ASCII writer emits one byte per character.
			req.ContentLength = post.Length;
			using (TextWriter writer = new StreamWriter(req.GetRequestStream(), Encoding.ASCII))
			{
				writer.Write(post);
			}
		}

		using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
		{
			string respCharSet = resp.CharacterSet ?? String.Empty;
			// UTF-8 is chosen only when the charset starts with "utf" and has an 8 after its first
			// character: "utf-8" and "utf8" give UTF-8, while "UTF-16", "ISO-8859-1" or no charset
			// fall back to ASCII.
			Encoding enc	= (respCharSet.StartsWith("utf", StringComparison.InvariantCultureIgnoreCase) &&
							   respCharSet.IndexOf("8") > 0)
								? Encoding.UTF8 : Encoding.ASCII;
			using (TextReader reader = new StreamReader(resp.GetResponseStream(), enc))
			{
				return reader.ReadToEnd();
			}
		}
	}
	
	public static string RequestHtmlWithX509DerFile(string url, string post, string CertificatName, int timeoutMillis)
	{
		// The certificate is read from the file before any request is built.
		X509Certificate certificatDER = X509Certificate.CreateFromCertFile(CertificatName);

		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
		req.Proxy = VallaraHttpUtils.GetWebProxy();
		// Inserting at index 0 puts the file's certificate ahead of any already in the collection.
		req.ClientCertificates.Insert (0, certificatDER);
		
		req.Method = (post==null) ? "GET" : "POST";
		req.Timeout = 30000;

		if (post != null)
		{
			req.ContentType = "application/x-www-form-urlencoded";
			req.ContentLength = post.Length;
			using (TextWriter writer = new StreamWriter(req.GetRequestStream(), Encoding.ASCII))
			{
				writer.Write(post);
			}
		}

		using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
		{
			string respCharSet = resp.CharacterSet ?? String.Empty;
			Encoding enc	= (respCharSet.StartsWith("utf", StringComparison.InvariantCultureIgnoreCase) &&
							   respCharSet.IndexOf("8") > 0)
								? Encoding.UTF8 : Encoding.ASCII;
			using (TextReader reader = new StreamReader(resp.GetResponseStream(), enc))
			{
				return reader.ReadToEnd();
			}
		}
	}

	public static XmlDocument RequestXml(string url, XmlDocument doc)
	{
		// -1 leaves the request's default timeout untouched, since only values of 0 or more are
		// applied.
		return RequestXml (url, doc, -1);
	}

	public static XmlDocument RequestXml(string url, XmlDocument doc, int timeoutMillis)
	{
		return RequestXml(url, doc, timeoutMillis, null);
	}
		
	public static XmlDocument RequestXml(string url, XmlDocument doc, int timeoutMillis, IWebProxy proxy)
	{
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

		// A null document selects GET; otherwise the document is saved as a UTF-8 XML body.
		req.Method = (doc == null) ? "GET" : "POST";
		if (proxy != null){
			req.Proxy = proxy;
		} else {
			req.Proxy = VallaraHttpUtils.GetWebProxy();
		}
		if (timeoutMillis >= 0) {
			req.Timeout = timeoutMillis;
		}

		if (doc != null)
		{
			req.ContentType = "text/xml; charset=UTF-8";
			using (XmlTextWriter xwriter = new XmlTextWriter(req.GetRequestStream(), Encoding.UTF8))
			{
				doc.Save(xwriter);
			}
		}

		using (WebResponse resp = req.GetResponse())
		{
			XmlDocument retdoc = new XmlDocument();
			using (XmlTextReader xreader = new XmlTextReader(resp.GetResponseStream()))
			{
				// With no resolver, the reader does not fetch external resources that the response
				// refers to.
				xreader.XmlResolver = null;
				retdoc.Load(xreader);
				return retdoc;
			}
		}
	}
	}
}
