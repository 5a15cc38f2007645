// Stand-in for the declaration portal's web services (the authorization portal SagePortalService and the EDI
// portal EdiPortalService, called through the SOAP proxies of Eai.Shell.Model): the HTTP listener on 127.0.0.1 and the
// SOAP 1.1 envelopes (document/literal, wrapped); the archive portal's pages (*.asp) are plain HTTP forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace PortalStandIn
{
	/// <summary>A SOAP fault: answered with HTTP 500 (the proxies throw a SoapException).</summary>
	public class PortalFault : Exception
	{
		public PortalFault(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The portal on http://127.0.0.1:&lt;port&gt;/: the SOAP operations by the namespace of the request
	/// (authorization portal or EDI portal), whatever the path; GET /Tracking/&lt;id&gt; gives a
	/// declaration's status history; the *.asp paths are the archive portal's pages.
	/// </summary>
	public sealed class PortalServer : IDisposable
	{
		public const string SageNs = "http://vendor.example/Portal/V3.0/";
		public const string EdiNs = "http://edi-portal.example/EdiPortal/V3.0/";
		private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		private readonly HttpListener _listener = new HttpListener();
		private readonly Dictionary<string, string> _users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly AuthorizationPortal _authorization;
		private readonly EdiPortal _edi;
		private readonly ArchivePortal _archives;

		private PortalServer(int port)
		{
			Port = port;
			EdiPath = "/EdiPortalService.asmx";
			_authorization = new AuthorizationPortal(this);
			_edi = new EdiPortal(this);
			_archives = new ArchivePortal(this);
		}

		public int Port { get; private set; }

		/// <summary>Path of the EDI portal given by the authorizations (declaration and tracking address).</summary>
		public string EdiPath { get; set; }

		/// <summary>Folder of the style sheets of GetPortalXslStyleSheet; null: none.</summary>
		public string StyleSheetFolder { get; set; }

		internal AuthorizationPortal Authorization { get { return _authorization; } }

		/// <summary>Sets (or adds) a portal login.</summary>
		public void SetUser(string login, string password)
		{
			lock (_users)
				_users[login] = password;
		}

		/// <summary>The password of a login, null for an unknown login.</summary>
		internal string Password(string login)
		{
			string password;
			lock (_users)
				return login != null && _users.TryGetValue(login, out password) ? password : null;
		}

		/// <summary>A posted declaration by its id, null when none was posted.</summary>
		public PostedDeclaration Find(string declarationId)
		{
			return _edi.Find(declarationId);
		}

		/// <summary>The archives posted to the archive portal with that login, oldest first.</summary>
		public PostedArchive[] Archives(string login)
		{
			return _archives.Archives(login);
		}

		/// <summary>Starts the portal on 127.0.0.1 with these logins (login → password).</summary>
		public static PortalServer Start(int port, IDictionary<string, string> users)
		{
			PortalServer server = new PortalServer(port);
			if (users != null)
				foreach (KeyValuePair<string, string> user in users)
					server.SetUser(user.Key, user.Value);
			server._listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server._listener.Start();
			Thread thread = new Thread(server._loop);
			thread.IsBackground = true;
			thread.Name = "Portal stand-in";
			thread.Start();
			return server;
		}

		public void Stop()
		{
			if (_listener.IsListening)
				_listener.Stop();
			_listener.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		private void _loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => _answer(context));
			}
		}

		private void _answer(HttpListenerContext context)
		{
			try
			{
				string baseUrl = context.Request.Url.GetLeftPart(UriPartial.Authority);
				if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/Tracking/", StringComparison.OrdinalIgnoreCase))
				{
					string history = _edi.TrackingPage(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring("/Tracking/".Length)));
					_write(context.Response, history == null ? 404 : 200, history ?? "Unknown tracking number");
					return;
				}
				if (context.Request.Url.AbsolutePath.EndsWith(".asp", StringComparison.OrdinalIgnoreCase))
				{
					_archives.Answer(context);
					return;
				}
				if (context.Request.HttpMethod != "POST")
				{
					_write(context.Response, 405, "SOAP requests only");
					return;
				}
				XmlDocument request = new XmlDocument();
				request.XmlResolver = null;
				request.Load(context.Request.InputStream);
				int code;
				string answer = _soap(request, baseUrl, out code);
				_write(context.Response, code, answer);
			}
			catch (Exception e)
			{
				try
				{
					_write(context.Response, 500, _fault("soap:Client", e.Message));
				}
				catch (Exception)
				{
				}
			}
		}

		private string _soap(XmlDocument request, string baseUrl, out int code)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
			ns.AddNamespace("soap", SoapNs);
			XmlElement body = request.SelectSingleNode("/soap:Envelope/soap:Body", ns) as XmlElement;
			XmlElement operation = body == null ? null : FirstElement(body);
			if (operation == null)
			{
				code = 500;
				return _fault("soap:Client", "No SOAP body");
			}
			XmlElement header = null;
			XmlNode headers = request.SelectSingleNode("/soap:Envelope/soap:Header", ns);
			if (headers != null)
				foreach (XmlNode node in headers.ChildNodes)
					if (node.LocalName == "AuthenticationHeader" && node.NamespaceURI == operation.NamespaceURI)
						header = (XmlElement)node;
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			try
			{
				using (XmlWriter w = XmlWriter.Create(text, settings))
				{
					w.WriteStartElement("soap", "Envelope", SoapNs);
					w.WriteStartElement("soap", "Body", SoapNs);
					w.WriteStartElement(operation.LocalName + "Response", operation.NamespaceURI);
					if (operation.NamespaceURI == SageNs)
						_authorization.Answer(operation.LocalName, header, operation, baseUrl, w);
					else if (operation.NamespaceURI == EdiNs)
						_edi.Answer(operation.LocalName, header, operation, baseUrl, w);
					else
						throw new PortalFault("Unknown service " + operation.NamespaceURI);
					w.WriteEndElement();
					w.WriteEndElement();
					w.WriteEndElement();
				}
			}
			catch (PortalFault e)
			{
				code = 500;
				return _fault("soap:Client", e.Message);
			}
			code = 200;
			return text.ToString();
		}

		private static string _fault(string faultCode, string message)
		{
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(text, settings))
			{
				w.WriteStartElement("soap", "Envelope", SoapNs);
				w.WriteStartElement("soap", "Body", SoapNs);
				w.WriteStartElement("soap", "Fault", SoapNs);
				w.WriteElementString("faultcode", faultCode);
				w.WriteElementString("faultstring", message);
				w.WriteElementString("detail", "");
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return text.ToString();
		}

		private static void _write(HttpListenerResponse response, int code, string text)
		{
			Write(response, code, text, "text/xml; charset=utf-8");
		}

		internal static void Write(HttpListenerResponse response, int code, string text, string contentType)
		{
			byte[] data = new UTF8Encoding(false).GetBytes(text);
			response.StatusCode = code;
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.Close();
		}

		internal static XmlElement FirstElement(XmlNode parent)
		{
			foreach (XmlNode node in parent.ChildNodes)
				if (node.NodeType == XmlNodeType.Element)
					return (XmlElement)node;
			return null;
		}

		/// <summary>The text of the child element (in the parent's namespace), null when missing.</summary>
		internal static string Text(XmlElement parent, string name)
		{
			XmlElement child = parent == null ? null : parent[name, parent.NamespaceURI];
			return child == null ? null : child.InnerText;
		}

		/// <summary>Writes a child element in the response's namespace; a null value is left out.</summary>
		internal static void Element(XmlWriter w, string name, string ns, string value)
		{
			if (value != null)
				w.WriteElementString(name, ns, value);
		}

		internal static string Md5(string clear)
		{
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
			{
				StringBuilder hex = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(clear)))
					hex.Append(b.ToString("x2"));
				return hex.ToString();
			}
		}
	}
}
