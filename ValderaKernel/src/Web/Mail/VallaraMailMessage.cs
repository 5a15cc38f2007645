/*
 * Wraps a library IMail and keeps the body, attachments, visuals, custom headers and signing
 * settings on this object alongside it. A message starts empty, from an existing IMail, or parsed
 * from EML text or an EML file; the last two copy the parsed parts into the local lists. Address,
 * subject, date and priority properties write straight into the library message. The body, parts,
 * headers and certificate stay local until Message builds a fresh IMail from everything. RawEmail
 * renders the library message as it is, or the rebuilt one when local state differs from it, and
 * RaisePostEvent reports a send result to handlers once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Limilabs.Client.SMTP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using MailPriority = System.Net.Mail.MailPriority;

namespace Valdera.Kernel.Web.Mail
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Express a mail message structure 
	/// </summary>
	public sealed class VallaraMailMessage : VallaraScriptable,IDisposable
	{
		/// <summary>
		/// The lazy match removes each "&lt;...&gt;" tag on its own. Because "." does not match a
		/// newline, a tag broken across lines stays in the output.
		/// </summary>
		private static Regex _htmlRegex = new Regex("<.*?>", RegexOptions.Compiled);
		/// <summary>
		/// The library message. Address, subject, date, priority and message ID properties read and
		/// write it directly, while the body and parts are held in the fields below.
		/// </summary>
		private IMail _emailMessage;
		/// <summary>
		/// When set, Message signs every rebuilt mail with it. RawEmail also rebuilds while the
		/// library message is still unsigned.
		/// </summary>
		private X509Certificate2 certificat;
		/// <summary>
		/// Signing options used by Message. SignWith overwrites this value and detachedSignature
		/// together.
		/// </summary>
		private X509IncludeOption optionSignature = X509IncludeOption.WholeChain;
		private bool detachedSignature =true;

		// Body wide attribute
		private Encoding _encoding;
		/// <summary>
		/// Text part taken from a parsed message. It stays empty for messages built here, so
		/// BodyText then derives the text from Body.
		/// </summary>
		private string _text="";
		private string _body;
		/// <summary>
		/// Local attachment wrappers. Parsed messages copy theirs in, and Message adds each one
		/// back into the rebuilt mail.
		/// </summary>
		private VallaraList<VallaraMailAttachment>	_attachments;
		private VallaraList<VallaraMailAttachment>	_visuals;
		private bool _htmlEncoding =false;
		/// <summary>
		/// Custom headers that callers fill through Headers. Any entry makes RawEmail rebuild
		/// through Message so the headers get added.
		/// </summary>
		Dictionary<string,string> _headers = new Dictionary<string, string>();
		PostEventHandler _postEventHandler;

		#region Constructors

		/// <summary>
		/// Starts from an empty library message with UTF-8 encoding and empty part lists.
		/// </summary>
		public VallaraMailMessage()
		{
			MailBuilder builder = new MailBuilder();
			_emailMessage = builder.Create();
			_attachments = new VallaraList<VallaraMailAttachment>();
			_visuals = new VallaraList<VallaraMailAttachment>();
			_encoding = Encoding.UTF8;
		} // End VallaraMailMessage

		/// <summary>
		/// The IMail is stored before GetFromISimpleMessage runs, because that method reads
		/// attachments and visuals from the field.
		/// </summary>
		public VallaraMailMessage(IMail email)
		{
			_emailMessage = email;
			_attachments = new VallaraList<VallaraMailAttachment>();
			_visuals = new VallaraList<VallaraMailAttachment>();

			GetFromISimpleMessage(_emailMessage);
		} // End VallaraMailMessage

		/// <summary>
		/// email is a file path when file is true, and EML text otherwise.
		/// </summary>
		public VallaraMailMessage(string email, bool file, Encoding encoding)
		{
			_attachments = new VallaraList<VallaraMailAttachment>();
			_visuals = new VallaraList<VallaraMailAttachment>();
			FillFromMessage(email, file, encoding);
		} // End VallaraMailMessage

		#endregion Constructors

		public event PostEventHandler PostEventHandler
		{
			add { _postEventHandler += value;}
			remove { _postEventHandler -= value;}
		}
		/// <summary>
		/// Maps the library's send status to the local enum, calls the handlers, then drops them,
		/// so a second call raises nothing. A status outside the three cases leaves args.status at
		/// its default value.
		/// </summary>
		internal void RaisePostEvent(VallaraMailSender vallaraMailSender, Limilabs.Client.SMTP.SendMessageResult resultSendEmail)
		{
			if (_postEventHandler != null)
			{
				VallaraMailPostEventHandlerArgs args = new VallaraMailPostEventHandlerArgs();
				args.sender = vallaraMailSender;
				switch (resultSendEmail.Status) 
				{
					case (Limilabs.Client.SMTP.SendMessageStatus.Success):
					args.status = VallaraMailSendMessageStatus.Succes;
						break;
					case (Limilabs.Client.SMTP.SendMessageStatus.PartialSuccess):
						args.status = VallaraMailSendMessageStatus.PartialSucess;
						break;
					case (Limilabs.Client.SMTP.SendMessageStatus.Failure):
						args.status = VallaraMailSendMessageStatus.Failure;
						break;
				}
				_postEventHandler(this,args);
				_postEventHandler = null;
			}
		}

		public static String GetAdresses(IList<MailAddress> list)
		{
			String strAddresses = string.Empty;
			if(list!=null)
			{
				Dictionary<string, string> dicTmp = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

				foreach (MailAddress s in list)
				{
					
					foreach (MailBox k in s.GetMailboxes())
					{
						if (!dicTmp.ContainsKey(k.Address))
						dicTmp.Add(k.Address, k.Address);		
					}
				}
				if (dicTmp.Count > 0)
				{
					foreach (var k in dicTmp.Keys)
					{
						if (strAddresses == string.Empty)
							strAddresses = k;
						else
							strAddresses = strAddresses + "," + k;
					}
				}
			}
			return strAddresses;
		}

		/// <summary>
		/// Signe un mail avec un certificat avec parametre d'option de signature
		/// </summary>
		/// <param name="x509Certificat2"></param>
		/// <param name="option"></param>
		public void SignWith(X509Certificate2 x509Certificat2, X509IncludeOption option, bool detached)
		{
			try
			{
				certificat = x509Certificat2;
				optionSignature = option;
				detachedSignature = detached;

				if (_emailMessage.IsSigned)
				{
					_emailMessage.ReSignWith(x509Certificat2);
				}
				else
				{
					// Message builds the whole message from this object and signs it with the certificate.
					_emailMessage = Message;
				}
			}
			catch (ArgumentNullException e)
			{
				// Any failure surfaces as VallaraException; only the message text is kept for the
				// non-null cases.
				throw new VallaraException(e,"Valeur du certificat incorrect : "+x509Certificat2);
			}
			catch (Exception e)
			{
				throw new VallaraException(e.Message);
			}
		}

		/// <summary>
		/// Signe un mail avec un certificat
		/// </summary>
		/// <param name="x509Certificat2"></param>
		public void SignWith(X509Certificate2 x509Certificat2)
		{
			this.SignWith(x509Certificat2, X509IncludeOption.WholeChain, true);
		}

	#region Body

		/// <summary>
		/// Prefers the plain text part. With only HTML present, entities are decoded before
		/// stripping, so an encoded "&amp;lt;b&amp;gt;" becomes "&lt;b&gt;" and is then removed as
		/// a tag.
		/// </summary>
		private static string GetBodyText(IMail message)
		{
			if (string.IsNullOrEmpty(message.Text) && !string.IsNullOrEmpty(message.Html))
				return StripHTMLBody(HttpUtility.HtmlDecode(message.Html));
 
			return message.Text;
		}

		/// <summary>
		/// Returns the HTML part when it is non-empty and not the same string as the text part;
		/// otherwise returns the text, which may be null.
		/// </summary>
		private static string GetBody(IMail message)
		{
			if (!string.IsNullOrEmpty(message.Html) && message.Html != message.Text)
				return message.Html;
			return message.Text;
		}

		private static void CopyAddresses(IList<MailAddress>  dest, IList<MailAddress> src)
		{
			foreach (MailAddress address in src)
			{
				dest.Add(address);
			}
		}

		private static void CopyMailBox(IList<MailBox> dest, IList<MailBox> src)
		{
			foreach (MailBox address in src)
			{
				dest.Add(address);
			}
		}

		/// <summary>
		/// Strips the whole input when there is no "&lt;body&gt;" tag; the match is
		/// case-insensitive and allows attributes. When "&lt;/body&gt;" is missing or comes
		/// before the start, the whole input is stripped. Example:
		/// "&lt;html&gt;&lt;body&gt;&lt;b&gt;Hi&lt;/b&gt;&lt;/body&gt;" gives "Hi".
		/// </summary>
		private static string StripHTMLBody(string inputString)
		{
			int start = inputString.ToLower().IndexOf("<body");
			if (start!=-1) { 
				// Moves start past the '>' of the opening tag. If no '>' follows, IndexOf gives -1
				// and start becomes 0.
				start = inputString.IndexOf('>', start) + 1;
			} else {
				start = 0;
			}

			int end = inputString.ToLower().IndexOf("</body>");
			// l is zero or less when "</body>" is missing (end is -1) or comes before start; in
			// that case the whole input is stripped.
			int l = end-start;
			string parseStr = String.Empty;
			if (l >0) 
			{
				 parseStr = inputString.Substring(start,l);
			} 
			else 
			{ 
				parseStr = inputString;
			}
			// coupe tous les tags HTML 
			return _htmlRegex.Replace(parseStr, string.Empty);
		}

		#region IO
		/// <summary>
		/// Loops because Read may return fewer bytes than asked. For example, a 100-byte array may
		/// arrive as a read of 60 and then 40. If the stream ends first, it throws
		/// EndOfStreamException stating the bytes still missing.
		/// </summary>
		internal static void ReadWholeArray(Stream stream, byte[] data)
		{
			int offset = 0;
			int remaining = data.Length;
			while (remaining > 0)
			{
				int read = stream.Read(data, offset, remaining);
				if (read <= 0)
					throw new EndOfStreamException
						(String.Format("End of stream reached with {0} bytes left to read", remaining));
				remaining -= read;
				offset += read;
			}
		}

		/// <summary>
		/// Reads 32 KB at a time until Read returns zero and returns every byte read. The stream
		/// stays open; only the internal MemoryStream is disposed.
		/// </summary>
		internal static Byte[] ReadFully(Stream stream)
		{
			Byte[] buffer = new Byte[32768];
			Byte[] bytes;
			using (MemoryStream ms = new MemoryStream())
			{
				while(true)
				{
					  int read = stream.Read(buffer, 0, buffer.Length);
					  if (read <= 0)
					  {
						bytes = ms.ToArray();
						break;
					  }
					  ms.Write(buffer, 0, read);
				}
			}
			return bytes;
		}
		#endregion IO
	#endregion Body

		/// <summary>
		/// Gets or sets the body encoding
		/// </summary>
		/// <remarks>
		/// In Mail the BodyEncoding is defined at the Message Level
		/// </remarks>
		public Encoding BodyEncoding
		{
			get
			{
				return _encoding;
			}
			// Also pushes the encoding into any text and HTML parts already in the library
			// message. Message applies it again to each rebuilt mail.
			set
			{
				_encoding = value;
				if (this._emailMessage.TextData != null)
				{
					this._emailMessage.TextData.Encoding = value;
				}
				if (this._emailMessage.HtmlData!=null)
					this._emailMessage.HtmlData.Encoding = value;
			}
		}

		public MailPriority Priority
		{
			// A missing priority reads as Normal. Any value other than NonUrgent and Normal reads
			// as High, and setting High stores Urgent.
			get
			{
				if (_emailMessage.Priority == null)
					return MailPriority.Normal;
				if (_emailMessage.Priority == MimePriority.NonUrgent)
					return MailPriority.Low;
				if (_emailMessage.Priority == MimePriority.Normal)
					return MailPriority.Normal;
				return MailPriority.High;
			}
			set
			{
				if (value == MailPriority.Low)
					_emailMessage.Priority = MimePriority.NonUrgent;
				else if (value == MailPriority.Normal)
					_emailMessage.Priority = MimePriority.Normal;
				else
					_emailMessage.Priority = MimePriority.Urgent;
			}
		}

		/// <summary>
		/// Set from, to, cc header fields in one command
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="cc"></param>
		/// <param name="maySendException">if true and email is invalid, raise an exception
		/// if false, do not raise an exception
		/// 
		/// In all cases return a boolean True : if ok false if not</param>
		/// <returns></returns>
		public bool SetAddr(string from, string to, string cc, bool maySendException) 
		{
			// A null argument leaves that field untouched, while an empty string clears it. Fields
			// are set in the order From, To, Cc, so a failure on To leaves From already changed.
			// When maySendException is false, a warning is logged and false is returned.
			try
			{
				if (from != null)
					this.From = from;
				if (to != null) 
					this.To = to;
				if (cc != null)
					this.Cc = cc;
			}
			catch (Exception e) 
			{
				if (maySendException) 
				{
					throw new VallaraException(e, "Invalid Email Adresss :  From:" + from + "  To:" + to + "  Cc:" + cc);
				}
				string messageError ="INVALID_EMAIL";
				VallaraLog.Warning(messageError, "invalid email adresse: :  From:" + from + "  To:" + to + "  Cc:" + cc);
				return false;
			}
			return true;
		}
	
		#region Public Properties
		public string From
		{
			// From uses the MailBox overload, which joins addresses with ';'. To, Cc, Bcc and
			// ReplyTo use the static overload, which joins with ','. All setters split on ';'
			// only.
			get { return GetAdresses(this._emailMessage.From); }
			set { SetAdresses(this._emailMessage.From, value); }
		}

		public string To
		{
			get { return GetAdresses(this._emailMessage.To); }
			set { SetAdresses(this._emailMessage.To, value); }
		}

		public string Cc
		{
			get { return GetAdresses(this._emailMessage.Cc); }
			set { SetAdresses(this._emailMessage.Cc, value); }
		}

		public string Bcc
		{
			get { return GetAdresses(this._emailMessage.Bcc); }
			set { SetAdresses(this._emailMessage.Bcc, value); }
		}

		public string Body
		{
			get { return _body; }
			// The value is stored as returned by VallaraString.ConvertNewlines with a "\r\n"
			// target. It reaches the library message only when Message builds a mail.
			set
			{
				_body=VallaraString.ConvertNewlines(value, "\r\n");
			}
		}

		public DateTime? Date
		{
			get { return _emailMessage.Date; }
			set {_emailMessage.Date = value;}
		}

		public string BodyText
		{
			get 
			{
				// With no separate text part, the text is Body, with its tags stripped when it is HTML.
				if(string.IsNullOrEmpty(_text))
				{
					if(!HtmlEncoding)
						return this.Body ?? string.Empty;
					return StripHTMLBody(this.Body ?? string.Empty);
				}
				else
					return _text;
			}
		}

		public string MessageId
		{
			get {return _emailMessage.MessageID;}
			set { _emailMessage.MessageID = value;}
		}

		private void _removeHeader(string headerName)
		{
		}


		private void _addHeader(string headerName, string headerValue)
		{
		}

		public void SetDeliverAndReceptConfirmationAddress(string mailAdr)
		{
			_removeHeader("Return-Receipt-To");
			_removeHeader("Disposition-Notification-To");
			_addHeader("Return-Receipt-To", mailAdr);
		}

		public void SetReceptConfirmationAddress(string mailAdr)
		{
			_removeHeader("Return-Receipt-To");
			_removeHeader("Disposition-Notification-To");
			_addHeader("Disposition-Notification-To", mailAdr);
		}

		public string ReplyTo
		{
			get {return GetAdresses(_emailMessage.ReplyTo);}	
			set { SetAdresses(_emailMessage.ReplyTo, value); }	
		}


		public string Sender
		{
			// Without an explicit Sender, the getter falls back to the first From mailbox; it
			// returns only the address, or null when neither exists. The setter uses the value as
			// both address and display name.
			get 
			{
				MailBox mb = null;
				if (_emailMessage.Sender == null && _emailMessage.From.Count == 0)
					return null;
				if(_emailMessage.Sender!=null)
				 mb = new MailBox(_emailMessage.Sender.Address,_emailMessage.Sender.Name);
				else
					mb = new MailBox(_emailMessage.From[0].Address, _emailMessage.From[0].Name);
				return mb.Address;
			}

			set { _emailMessage.Sender =  new MailBox(value,value);}
		}

		public string Subject
		{
			get {return _emailMessage.Subject;}
			set { _emailMessage.Subject = value;}
		}

		public string NotificationTo
		{
			get { return this.GetAdresses(_emailMessage.NotificationTo); }
			set { SetAdresses(_emailMessage.NotificationTo, value); }
		}

		public Dictionary<string, string> Headers
		{
			// Returns the live dictionary, so callers add headers by modifying it directly.
			get
			{
				return _headers;
			}
		}

		/// <summary>
		/// When the body, custom headers, visuals, signature or any local attachment's ContentId
		/// are not found in the library message, the whole message is rebuilt through Message so
		/// that they get rendered.
		/// </summary>
		public string RawEmail
		{
			get
			{
				try {
					// Problème avec la récupération des pièces jointes. Maukvais contenu d'email généré.
					// Il faut rechager les pièces jointes dans l'email généré
						if (Body != GetBody(_emailMessage) || Headers.Count > 0
							|| Visuals.Count != (_emailMessage.Visuals == null ? 0 : _emailMessage.Visuals.Count)
							|| (certificat != null && !_emailMessage.IsSigned))
							return Message.RenderEml();
						// Locks the same list that Message locks. Each local attachment is looked
						// up by its ContentId, and a single missing one forces a rebuild.
						lock (this.Attachments)
							{
								foreach (VallaraMailAttachment vallaraAttachementMail in this.Attachments)
								{
									if (_emailMessage.Attachments[vallaraAttachementMail.ContentId]==null)
									{
										return Message.RenderEml();
									}
								}
							}
				} catch (ArgumentNullException e)
				{
					// The exception is logged, and the library message is then rendered unchanged.
					VallaraLog.Exception(e);
				}

				return this._emailMessage.RenderEml();
			}
		}

		/// <summary>
		/// Decides whether Message puts Body into the HTML part or the text part, and whether
		/// BodyText strips tags.
		/// </summary>
		public bool HtmlEncoding
		{
			get
			{
				return _htmlEncoding;
			}
			set { _htmlEncoding = value;}
		}

		private void _activateHtmlTextFormat()
		{
			BodyEncoding = Encoding.UTF8;
			HtmlEncoding = true;
		}
		private void _activatePlainTextFormat()
		{
			BodyEncoding = Encoding.UTF8;
			HtmlEncoding = false;
		}

		public VallaraList<VallaraMailAttachment> Attachments
		{
			get { return _attachments; }
		}

		public VallaraList<VallaraMailAttachment> Visuals
		{
			get { return _visuals; }
		}

		public VallaraList<VallaraMailAttachment> AlternateViews
		{
			get { return _visuals; }
		}

		public void AddVisual(VallaraMailAttachment attachment)
		{
			_visuals.Add(attachment);
		}

		public void AddAttachment(VallaraMailAttachment attachment)
		{
			_attachments.Add(attachment);
		}

		
		#endregion Public Properties

		public override string ToString()
		{
			string message = "<message from="+From+" to="+To+" cc="+Cc;
			if (Bcc!=null) 
				message+=" bcc="+Bcc;
			message += " subject="+Subject
				+ " body="+VallaraString.Truncate(Body,10,true)+">";
			return message;
		}

		#region internal Properties

		internal IMail Message
		{
			// Builds a new IMail on every read without caching, so each read costs a full build
			// and, with a certificate, a new signature.
			get
			{
				MailBuilder builder = new MailBuilder();
				CopyAddresses(builder.Bcc, _emailMessage.Bcc);
				CopyAddresses(builder.Cc, _emailMessage.Cc);
				CopyAddresses(builder.To, _emailMessage.To);
				CopyAddresses(builder.ReplyTo, _emailMessage.ReplyTo);
				CopyMailBox(builder.From, _emailMessage.From);
				CopyMailBox(builder.NotificationTo, _emailMessage.NotificationTo);
				builder.Date = DateTime.Now;
				builder.Importance = _emailMessage.Importance;
				builder.InReplyTo = _emailMessage.InReplyTo;
				builder.MessageID = _emailMessage.MessageID;
				builder.Priority = _emailMessage.Priority;
				if (_emailMessage.Sender != null)
					builder.Sender = _emailMessage.Sender;
				builder.Subject = _emailMessage.Subject;
				builder.Date = _emailMessage.Date;
				// Body goes into only one of the two parts, chosen by HtmlEncoding.
				if (HtmlEncoding)
					builder.Html = Body;
				else
					builder.Text = Body;

				lock (this.Attachments)
				{
					if (Attachments != null)
					{
						foreach (VallaraMailAttachment vallaraAttachementMail in this.Attachments)
						{
							// Prefers parsed MIME data, which keeps the original headers of the
							// part, over raw data.
							if (vallaraAttachementMail.MimeData != null)
								builder.AddAttachment(vallaraAttachementMail.MimeData);
							else
								builder.AddAttachment(vallaraAttachementMail.Data);
						}
					}
				}
				lock (this.Visuals)
				{
					if (Visuals != null)
					{
						foreach (VallaraMailAttachment vallaraAttachementMail in this.Visuals)
						{
							if (vallaraAttachementMail.MimeData != null)
							{
								// Changes the stored MimeData itself, so the part also stays
								// inline for later builds.
								vallaraAttachementMail.MimeData.ContentDisposition.Value = MimeDisposition.Inline;
								builder.AddVisual(vallaraAttachementMail.MimeData);
							}
							else
							{
								builder.AddVisual(vallaraAttachementMail.Data);
							}
						}
					}
				}

				lock (this.Headers)
				{
					if (Headers != null)
					{
						foreach (string key in this.Headers.Keys)
						{
							builder.AddCustomHeader(key, this.Headers[key]);
						}
					}
				}

		   
				// Signing is configured on the builder before Create so the created mail is
				// signed.
				if (this.certificat != null)
				{
					SignatureConfiguration options = new SignatureConfiguration(certificat);
					options.IncludeOption = optionSignature;
					options.DetachedSignature = detachedSignature;
					builder.SignWith(options);
				}

				Limilabs.Mail.IMail mail = builder.Create();

				// The encoding is set on the parts of the created mail, and only when BodyEncoding
				// is not null.
				if (mail.TextData != null && BodyEncoding != null) 
					mail.TextData.Encoding = BodyEncoding;
				if (mail.HtmlData != null && BodyEncoding != null) 
					mail.HtmlData.Encoding = BodyEncoding;

				return mail;
			}
		}
		private void SetAdresses( IList<MailAddress> listmail, string value)
		{

			listmail.Clear();
			if (!String.IsNullOrEmpty(value))
			{
				string[] v = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				  List<string> tmp = new List<string>();
					for (int i = 0; i < v.Length; i++)
					{

						if (!String.IsNullOrEmpty(v[i]))
						{
							string strMail = v[i] ;
							strMail = strMail.Trim();
							// add anti duplicate mail for message
							if (!tmp.Contains(strMail))
							{
							listmail.Add(new MailBox(strMail, strMail));
							tmp.Add(strMail);
							}
						}
					}
					tmp.Clear();
			}
		}
		// Pour les cas particuliers des classes MailBox
		private void SetAdresses(IList<MailBox> listbox, string value)
		{

			listbox.Clear();
			if (!String.IsNullOrEmpty(value))
			{
				string[] v = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				  List<string> tmp = new List<string>();
					for (int i = 0; i < v.Length; i++)
					{

						if (!String.IsNullOrEmpty(v[i]))
						{
							string strMail = v[i] ;
							strMail = strMail.Trim();
							// add anti duplicate mail for message
							if (!tmp.Contains(strMail))
							{
							listbox.Add(new MailBox(strMail, strMail));
							tmp.Add(strMail);
							}
						}
					}
					tmp.Clear();
			}
		}


		/// <summary>
		/// Joins addresses with ';'. A null or empty list gives "".
		/// </summary>
		private string GetAdresses(IList<MailBox> mailboxList)
		{
			if (mailboxList == null)
				return "";
			if (mailboxList.Count < 1)
				 return "";
			string s = "";
			foreach(var ss in mailboxList)
			{
				s = s+ss.Address + ";";
			}

			if (!string.IsNullOrEmpty(s))
				s = s.Remove(s.Length-1);
			return s;
		}

		/// <summary>
		/// A file is read in full and decoded with encoding; when file is false, encoding is not
		/// used. The parsed result replaces _emailMessage.
		/// </summary>
		private void FillFromMessage(string message, bool file, Encoding encoding)
		{
			string textContents = message;
			if (file)
			{
				byte[] contents = null;
				using (var fs = 
				   File.Open(message, FileMode.Open, FileAccess.Read))
				{
					contents = new byte[fs.Length];
					ReadWholeArray(fs, contents);
				}
				textContents = encoding.GetString(contents);
			}

			Limilabs.Mail.MailBuilder builder = new MailBuilder();
			_emailMessage = builder.CreateFromEml(textContents);

			GetFromISimpleMessage(_emailMessage);
		}

		/// <summary>
		/// Fill this object from an ISimpleMessage structure
		/// </summary>
		/// <param name="iSimpleMailMessage"></param>
		private void GetFromISimpleMessage(IMail iSimpleMailMessage)
		{
			//Move attachments

			if (_emailMessage.Attachments != null)
			{
				for (int i = 0; i < _emailMessage.Attachments.Count; i++)
				{
					Attachments.Add(new VallaraMailAttachment(_emailMessage.Attachments[i]));
				}
			}

			if (_emailMessage.Visuals != null)
			{
				for (int i = 0; i < _emailMessage.Visuals.Count; i++)
				{
					Visuals.Add(new VallaraMailAttachment(_emailMessage.Visuals[i]));
				}
			}

			_body = GetBody(iSimpleMailMessage);
			_text = GetBodyText(iSimpleMailMessage);
			if (this._emailMessage.HtmlData!=null)
			{
				_encoding = _emailMessage.HtmlData.Encoding;
				HtmlEncoding = true;
			}
			else if (this._emailMessage.TextData != null)
			{
				_encoding = _emailMessage.TextData.Encoding;
				HtmlEncoding = false;
			}
		}


		#endregion internal Properties

		#region IDisposable Members

		/// <summary>
		/// Drops the handlers and the library message. Afterwards, any member that reads
		/// _emailMessage throws NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			if (_postEventHandler != null)
				_postEventHandler = null;
			_emailMessage = null;
		}
		#endregion
	}
}
