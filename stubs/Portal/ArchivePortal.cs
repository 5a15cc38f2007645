// Stand-in for the archive portal (the web portal that the archives service of the program logs in to with the post
// data of the program's archive capabilities (Eai.Products.Welvirix), then posts the archives to): the login form (POST CUSTOMERID, PASSWORD …
// PAGE to index_linkmenu.asp, answered with a session and a redirection to PAGE) and the archive page
// (index_archivages.asp: POST IDAPPELANT and ARCHIVE, the XML of an ArchivesInfo; GET lists the login's archives).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace PortalStandIn
{
	/// <summary>An archive the archive portal took.</summary>
	public sealed class PostedArchive
	{
		public int Number { get; internal set; }
		/// <summary>The login of the session that posted it.</summary>
		public string Login { get; internal set; }
		public string IdAppelant { get; internal set; }
		/// <summary>The posted archive (the XML of an ArchivesInfo).</summary>
		public string Archive { get; internal set; }
		public DateTime ReceivedAt { get; internal set; }
	}

	internal sealed class ArchivePortal
	{
		private const string ArchivePage = "index_archivages.asp";
		private const string SessionCookie = "ASPSESSIONID";

		private readonly PortalServer _server;
		/// <summary>Session id → login.</summary>
		private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
		private readonly List<PostedArchive> _archives = new List<PostedArchive>();

		public ArchivePortal(PortalServer server)
		{
			_server = server;
		}

		/// <summary>The archives posted with that login, oldest first.</summary>
		public PostedArchive[] Archives(string login)
		{
			lock (_archives)
				return _archives.FindAll(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase)).ToArray();
		}

		public void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			NameValueCollection form = new NameValueCollection();
			if (request.HttpMethod == "POST")
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					form = HttpUtility.ParseQueryString(reader.ReadToEnd());
			string page = Path.GetFileName(request.Url.AbsolutePath);
			if (request.HttpMethod == "POST" && !page.Equals(ArchivePage, StringComparison.OrdinalIgnoreCase))
			{
				_login(form, context);
				return;
			}
			string login = _session(request);
			if (!page.Equals(ArchivePage, StringComparison.OrdinalIgnoreCase))
				PortalServer.Write(context.Response, 404, "No page " + page, "text/plain; charset=utf-8");
			else if (login == null)
				PortalServer.Write(context.Response, 403, "Not logged in", "text/plain; charset=utf-8");
			else if (request.HttpMethod == "POST")
				_post(login, form, context.Response);
			else
				PortalServer.Write(context.Response, 200, _list(login), "text/xml; charset=utf-8");
		}

		/// <summary>A known login with its password opens a session and goes to PAGE; else refused.</summary>
		private void _login(NameValueCollection form, HttpListenerContext context)
		{
			string login = form["CUSTOMERID"];
			string password = _server.Password(login);
			if (password == null || password != form["PASSWORD"])
			{
				PortalServer.Write(context.Response, 403, "Unknown customer " + login + " or wrong password", "text/plain; charset=utf-8");
				return;
			}
			string session = Guid.NewGuid().ToString("N");
			lock (_sessions)
				_sessions[session] = login;
			context.Response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; path=/");
			context.Response.Redirect(new Uri(context.Request.Url, form["PAGE"] ?? ArchivePage).AbsoluteUri);
			context.Response.Close();
		}

		private string _session(HttpListenerRequest request)
		{
			Cookie cookie = request.Cookies[SessionCookie];
			string login;
			lock (_sessions)
				return cookie != null && _sessions.TryGetValue(cookie.Value, out login) ? login : null;
		}

		/// <summary>Keeps the archive (the XML of an ArchivesInfo) and answers its number.</summary>
		private void _post(string login, NameValueCollection form, HttpListenerResponse response)
		{
			XmlDocument archive = new XmlDocument();
			archive.XmlResolver = null;
			try
			{
				archive.LoadXml(form["ARCHIVE"] ?? "");
			}
			catch (XmlException e)
			{
				PortalServer.Write(response, 400, "The archive is not XML: " + e.Message, "text/plain; charset=utf-8");
				return;
			}
			if (archive.DocumentElement.Name != "ArchivesInfo")
			{
				PortalServer.Write(response, 400, "The archive is not an ArchivesInfo", "text/plain; charset=utf-8");
				return;
			}
			PostedArchive posted = new PostedArchive();
			posted.Login = login;
			posted.IdAppelant = form["IDAPPELANT"];
			posted.Archive = archive.DocumentElement.OuterXml;
			posted.ReceivedAt = DateTime.Now;
			lock (_archives)
			{
				posted.Number = _archives.Count + 1;
				_archives.Add(posted);
			}
			Console.WriteLine("Archive " + posted.Number + " from " + login + " (" + posted.IdAppelant + ")");
			PortalServer.Write(response, 200, "Archive " + posted.Number + " received for " + login, "text/plain; charset=utf-8");
		}

		private string _list(string login)
		{
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(text, settings))
			{
				w.WriteStartElement("Archives");
				w.WriteAttributeString("Login", login);
				foreach (PostedArchive a in Archives(login))
				{
					w.WriteStartElement("Archive");
					w.WriteElementString("Number", a.Number.ToString());
					w.WriteElementString("IdAppelant", a.IdAppelant ?? "");
					w.WriteElementString("ReceivedAt", XmlConvert.ToString(a.ReceivedAt, XmlDateTimeSerializationMode.Local));
					w.WriteRaw(a.Archive);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			return text.ToString();
		}
	}
}
