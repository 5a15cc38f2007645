/*
 * Renders a page into an email instead of an HTTP response. Text written normally builds up the
 * HTML body, while in sub-render mode each Write adds a separate PDF attachment. FilterFileEntry
 * embeds files of a known mail type as inline attachments referenced by cid addresses. Flush
 * converts newlines, hands the message to the sender and then drops it, so later Flushes do
 * nothing. Request members such as arguments, cookies and redirects return defaults or do nothing.
 */
namespace Valdaza.Kernel.Core.Connector
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Text;
	using System.Web;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Http;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Web.Mail;
	
	using Valdaza.Kernel.Core.FileManager;
	using Valdaza.Kernel.Core.Server;

	public class ValdazaMailConnector : ValdazaConnector
	{
		string _siteName;

		private VallaraMailMessage _mail;
		private string _cc;
		private string _icc;
		private string _subject;
		private string _sessionKey;
		/// <summary>
		/// Collects the HTML body from Write(string) outside sub-render mode until Flush.
		/// </summary>
		private StringBuilder _bodyBuffer;
		/// <summary>
		/// Only stored for the ContentType property; Flush does not read it and always sends the
		/// body as UTF-8 HTML.
		/// </summary>
		private string _contentType;
		private string _localPath;

		public ValdazaMailConnector(string mailFrom, string mailTo, ValdazaSession session)
		{
			ValdazaSite site = session.Site;
			_siteName = site.SiteName;
			_mail = new VallaraMailMessage();
			_mail.From = mailFrom;
			_mail.To = mailTo;
			_bodyBuffer = new StringBuilder(5000);
			_contentType = "text/html; charset=UTF-8";
			_sessionKey = session.Key;
			
			//Key with _ are coded for sub-rendering
			//We mustn't send email with _ in the URL when doing a submit
			//to keep the from's URL simple and safe
			int pos = _sessionKey.IndexOf("_");
			// Only the part before the first '_' is kept, so "4f2a_3" becomes "4f2a"; a key
			// without '_' is unchanged.
			if (pos >= 0)
				_sessionKey = VallaraString.SubString(_sessionKey, 0, pos);
		}

		public string Cc
		{
			get { return _cc; }
		}

		/// <summary>
		/// Updates both the stored value and the message. Call it before Flush, which releases the
		/// message.
		/// </summary>
		public void SetCc(string val)
		{
			_cc = val;
			_mail.Cc = _cc;
		}

		public string Icc
		{
			get { return _icc; }
		}

		public void SetIcc(string val)
		{
			_icc = val;
			// Icc is applied to the message as its Bcc list.
			_mail.Bcc = _icc;
		}

		public string Subject
		{
			get { return _subject; }
		}

		public void SetSubject(string val)
		{
			_subject = val;
			_mail.Subject = _subject;
		}

		public override string SiteName
		{
			get { return _siteName; }
			set { _siteName = value; }
		}

		public string SessionId
		{
			get { return _sessionKey; }
		}

		public override string SessionKey
		{
			get
			{
			    return _sessionKey;
			}
		}

		public override VallaraHttpSession.Context GetContext(string key)
		{
			return null;
		}

		/// <summary>
		/// No request exists, so the default is returned for every argument.
		/// </summary>
		public override string StringArg(string arg, string defValue)
		{
			return defValue;
		}

		public override NameValueCollection QueryStringValues
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public override NameValueCollection FormValues
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public override void Write(string st)
		{
			if (SubRenderMode)
			{
				// Text is encoded with the system default code page. Each call adds its own
				// attachment named test.pdf, so several writes give several attachments.
				byte[] data = Encoding.Default.GetBytes(st);
				using (MemoryStream stream = new MemoryStream(data))
				{
					VallaraMailAttachment att = new VallaraMailAttachment(stream, "test.pdf", "application/pdf");
					att.ContentDisposition.DispositionType = "attachment";
					_mail.AddAttachment(att);
				}
			}
			else
				_bodyBuffer.Append(st);
		}

		public override void Write(byte[] data)
		{
			// Outside sub-render mode, binary data is not added to the message.
			if (SubRenderMode)
			{
				using (MemoryStream stream = new MemoryStream(data))
				{
					VallaraMailAttachment att = new VallaraMailAttachment(stream, "test.pdf", "application/pdf");
					att.ContentDisposition.DispositionType = "attachment";
					_mail.AddAttachment(att);
				}
			}
		}

		public override void Close()
		{
			//Nothing to do
		}


		public override void Download(string fileName, Encoding encoding)
		{
			//No download to support for emails
		}

		public override void Flush()
		{
			// _mail is null after the first Flush, so repeated calls send nothing.
			if (_mail == null)
				return;
			string body = _bodyBuffer.ToString();
			// Newlines are converted to CRLF before the body is set.
			body = VallaraString.ConvertNewlines(body, "\r\n");
			_mail.HtmlEncoding = true;
			_mail.BodyEncoding =  Encoding.UTF8;
			_mail.Body = body;

			//Send asynchronously and don't wait until finished
			VallaraMailSender.Send_s(_mail, true);

			_mail = null;
		}

		public override HttpCookie GetCookie(string name, bool isWritable)
		{
			return null;
		}

		public override string StringArg(string arg)
		{
			return null;
		}

		public override void AbandonSession()
		{
		}

		public override void Redirect(string st)
		{
		}

		public override string ReadCookie(string cookieName, string name, string defVal)
		{
			return defVal;
		}

		public override void WriteCookie(string cookieName, string key, string value)
		{
		}

		public override bool IsRedirected
		{
			get 
			{
				return false;
			}
		}

		public override string RequestUrl
		{
			get
			{
				return "";
			}
		}

		public override VallaraTimestamp Expires
		{
			set
			{
			}
		}

		public override string ContentType
		{
			set
			{
				_contentType = value;
			}
			get
			{
				return _contentType;
			}
		}

		public override void SetResponseHeader(string headerName, string headerValue)
		{
		}

		public override string DefaultPath
		{
			get
			{
				return "";
			}
		}

		public override void Download(string fileName)
		{
		}

		public override bool HasJSSupport
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public override bool HasCssFileSupport
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public override FileEntry FilterFileEntry(FileEntry fe)
		{
			// The extension is taken after the last '.', so "C:\img\logo.png" gives "png". A path
			// without a dot leaves ext null, and the entry is returned unchanged.
			int pos = fe.LocalPath.LastIndexOf(".");
			string ext = null;
			string mimetype = null;
			if (pos >= 0)
				ext = VallaraString.SubString(fe.LocalPath, pos + 1);
			if (ext != null)
				mimetype = VallaraMailHelper.GetMailType(ext);
			// Only outside sub-render mode is a file with a known mail type embedded. It is
			// attached inline under a fresh content id, and the caller gets a "cid:" address in
			// place of the file.
			if (mimetype != null && SubRenderMode == false)
			{
				string id = VallaraMailHelper.GenerateContentId();
				VallaraMailAttachment att = new VallaraMailAttachment(fe.LocalPath);
				att.ContentId = id;
				att.ContentDisposition.DispositionType = "inline";
				att.Name = fe.FileName;
				_mail.AddVisual(att);
				return new CidEntry("cid:" + id);
			}
			return fe; //return file entry with an absolute address
		}

		public override Stream OutputStream
		{
			get
			{
				return null;
			}
		}

		public override bool HasStreamSupport
		{
			get
			{
				return false;
			}
		}

		public override void RegisterRenderingResult(object result)
		{
		}

		public override string AcceptLanguage
		{
			get
			{
				// The language comes from the current thread's locale, since there is no request
				// header to read.
				return VallaraCurrentThread.Locale.CompatibilityName;
			}
		}

		public override void ToggleSecureMode()
		{
		}

		public override bool IsOutputEditable
		{
			set { }
			get { return false; }
		}

		public override void BeginRendering()
		{
		}

		public override void EndRendering()
		{
		}

		public override bool IsSecure()
		{
			return false;
		}

		public string LocalPath
		{
			get { return _localPath; }
			set { _localPath = value; }
		}

		public override object GetSessionVar(string key)
		{
			return "";
		}

		public override bool NeedSecuritySwitch
		{
			get
			{
				return false;
			}
		}
	}
} // End of Valdaza.Kernel.Core.Connector
