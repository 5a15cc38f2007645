// Stand-in for the Limilabs mail library (Mail.dll), namespace Limilabs.Mail: a message (IMail),
// built by MailBuilder and rendered as EML text. Reading EML and S/MIME signing are not part of
// this stand-in: those members throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail
{
	/// <summary>The header fields shared by MailBuilder and the messages it creates.</summary>
	public abstract class MailHeaders
	{
		private List<MailBox> _from = new List<MailBox>();
		private List<MailAddress> _to = new List<MailAddress>();
		private List<MailAddress> _cc = new List<MailAddress>();
		private List<MailAddress> _bcc = new List<MailAddress>();
		private List<MailAddress> _replyTo = new List<MailAddress>();
		private List<MailBox> _notificationTo = new List<MailBox>();

		public IList<MailBox> From { get { return _from; } }
		public IList<MailAddress> To { get { return _to; } }
		public IList<MailAddress> Cc { get { return _cc; } }
		/// <summary>Receives the message but is not written in it.</summary>
		public IList<MailAddress> Bcc { get { return _bcc; } }
		public IList<MailAddress> ReplyTo { get { return _replyTo; } }
		/// <summary>Written as Disposition-Notification-To.</summary>
		public IList<MailBox> NotificationTo { get { return _notificationTo; } }
		public MailBox Sender { get; set; }
		public string Subject { get; set; }
		public DateTime? Date { get; set; }
		public string MessageID { get; set; }
		public MimePriority? Priority { get; set; }
		public MimeImportance? Importance { get; set; }
		public string InReplyTo { get; set; }

		internal void CopyTo(MailHeaders m)
		{
			m._from.AddRange(_from);
			m._to.AddRange(_to);
			m._cc.AddRange(_cc);
			m._bcc.AddRange(_bcc);
			m._replyTo.AddRange(_replyTo);
			m._notificationTo.AddRange(_notificationTo);
			m.Sender = Sender;
			m.Subject = Subject;
			m.Date = Date;
			m.MessageID = MessageID;
			m.Priority = Priority;
			m.Importance = Importance;
			m.InReplyTo = InReplyTo;
		}
	}

	public sealed class MimeDataList : List<MimeData>
	{
		/// <summary>The part with this content id, or null.</summary>
		public MimeData this[string contentId]
		{
			get
			{
				if (contentId == null)
					throw new ArgumentNullException("contentId");
				return Find(d => d.ContentId == contentId);
			}
		}
	}

	public sealed class Document
	{
		internal Document(MimeBase root)
		{
			Root = root;
		}

		public MimeBase Root { get; private set; }
	}

	public interface IMail
	{
		IList<MailBox> From { get; }
		IList<MailAddress> To { get; }
		IList<MailAddress> Cc { get; }
		IList<MailAddress> Bcc { get; }
		IList<MailAddress> ReplyTo { get; }
		IList<MailBox> NotificationTo { get; }
		MailBox Sender { get; set; }
		string Subject { get; set; }
		DateTime? Date { get; set; }
		string MessageID { get; set; }
		MimePriority? Priority { get; set; }
		MimeImportance? Importance { get; set; }
		string InReplyTo { get; set; }
		string Text { get; }
		string Html { get; }
		MimeText TextData { get; }
		MimeText HtmlData { get; }
		MimeDataList Attachments { get; }
		MimeDataList Visuals { get; }
		Document Document { get; }
		bool IsSigned { get; }
		void ReSignWith(X509Certificate2 certificate);
		string RenderEml();
		void Save(string path);
	}

	internal sealed class MailMessage : MailHeaders, IMail
	{
		private readonly MimeDataList _attachments = new MimeDataList();
		private readonly MimeDataList _visuals = new MimeDataList();
		internal readonly List<KeyValuePair<string, string>> CustomHeaders = new List<KeyValuePair<string, string>>();

		public string Text { get; internal set; }
		public string Html { get; internal set; }
		public MimeText TextData { get; internal set; }
		public MimeText HtmlData { get; internal set; }
		public MimeDataList Attachments { get { return _attachments; } }
		public MimeDataList Visuals { get { return _visuals; } }
		public Document Document { get; internal set; }

		public bool IsSigned
		{
			// A fixed false in this stub, since no message here can be signed; in the library the
			// property tells whether the message carries an S/MIME signature.
			get { return false; }
		}

		public void ReSignWith(X509Certificate2 certificate)
		{
			throw new NotSupportedException("S/MIME signing is not supported by this stand-in");
		}

		public string RenderEml()
		{
			StringBuilder sb = new StringBuilder();
			if (Date != null)
				_header(sb, "Date", _formatDate(Date.Value));
			_header(sb, "From", From);
			if (Sender != null)
				_header(sb, "Sender", Sender.ToString());
			_header(sb, "Reply-To", ReplyTo);
			_header(sb, "To", To);
			_header(sb, "Cc", Cc);
			if (Subject != null)
				_header(sb, "Subject", MimeBase.EncodeWord(Subject, false));
			if (MessageID != null)
				_header(sb, "Message-ID", MessageID.StartsWith("<") ? MessageID : "<" + MessageID + ">");
			if (InReplyTo != null)
				_header(sb, "In-Reply-To", InReplyTo);
			if (Priority != null)
				_header(sb, "Priority", MimeBase.Token(Priority.Value));
			if (Importance != null)
				_header(sb, "Importance", MimeBase.Token(Importance.Value));
			_header(sb, "Disposition-Notification-To", NotificationTo);
			foreach (KeyValuePair<string, string> h in CustomHeaders)
				_header(sb, h.Key, MimeBase.EncodeWord(h.Value, false));
			_header(sb, "MIME-Version", "1.0");
			Document.Root.Render(sb);
			return sb.ToString();
		}

		public void Save(string path)
		{
			File.WriteAllBytes(path, MimeBase.Latin1.GetBytes(RenderEml()));
		}

		private static void _header(StringBuilder sb, string name, string value)
		{
			sb.Append(name).Append(": ").Append(value).Append("\r\n");
		}

		private static void _header<T>(StringBuilder sb, string name, IList<T> addresses) where T : MailAddress
		{
			if (addresses.Count == 0)
				return;
			List<string> list = new List<string>();
			foreach (T address in addresses)
				foreach (MailBox box in address.GetMailboxes())
					list.Add(box.ToString());
			_header(sb, name, string.Join(", ", list.ToArray()));
		}

		/// <summary>RFC 5322 date, for example "Tue, 1 Jul 2003 10:52:37 +0200".</summary>
		private static string _formatDate(DateTime date)
		{
			TimeSpan offset = date.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(date);
			return date.ToString("ddd, d MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture)
				+ (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hhmm", CultureInfo.InvariantCulture);
		}
	}

	public sealed class SignatureConfiguration
	{
		public SignatureConfiguration(X509Certificate2 certificate)
		{
			Certificate = certificate;
			IncludeOption = X509IncludeOption.WholeChain;
			DetachedSignature = true;
		}

		public X509Certificate2 Certificate { get; private set; }
		public X509IncludeOption IncludeOption { get; set; }
		public bool DetachedSignature { get; set; }
	}

	/// <summary>
	/// Collects the fields and parts of a message; Create makes the message: the text and/or HTML
	/// body (multipart/alternative when both), the visuals beside it (multipart/related) and the
	/// attachments after it (multipart/mixed).
	/// </summary>
	public sealed class MailBuilder : MailHeaders
	{
		private readonly List<MimeData> _attachments = new List<MimeData>();
		private readonly List<MimeData> _visuals = new List<MimeData>();
		private readonly List<KeyValuePair<string, string>> _customHeaders = new List<KeyValuePair<string, string>>();

		public string Text { get; set; }
		public string Html { get; set; }

		public MimeData AddAttachment(MimeData data)
		{
			_attachments.Add(data);
			return data;
		}

		public MimeData AddAttachment(byte[] data)
		{
			MimeData part = new MimeData();
			part.Data = data;
			return AddAttachment(part);
		}

		public MimeData AddVisual(MimeData data)
		{
			_visuals.Add(data);
			return data;
		}

		public MimeData AddVisual(byte[] data)
		{
			MimeData part = new MimeData();
			part.Data = data;
			part.ContentDisposition.Value = MimeDisposition.Inline;
			return AddVisual(part);
		}

		public void AddCustomHeader(string name, string value)
		{
			_customHeaders.Add(new KeyValuePair<string, string>(name, value));
		}

		public void SignWith(SignatureConfiguration configuration)
		{
			throw new NotSupportedException("S/MIME signing is not supported by this stand-in");
		}

		public IMail CreateFromEml(string eml)
		{
			throw new NotSupportedException("reading EML is not supported by this stand-in");
		}

		public IMail Create()
		{
			MailMessage mail = new MailMessage();
			CopyTo(mail);
			mail.Text = Text;
			mail.Html = Html;
			mail.CustomHeaders.AddRange(_customHeaders);
			mail.Attachments.AddRange(_attachments);
			mail.Visuals.AddRange(_visuals);

			MimeBase body = null;
			if (Text != null)
				body = mail.TextData = _bodyText(Text, MimeSubtype.Plain);
			if (Html != null)
			{
				mail.HtmlData = _bodyText(Html, MimeSubtype.Html);
				body = body == null ? mail.HtmlData : _multipart(MimeSubtype.Alternative, body, new MimeBase[] { mail.HtmlData });
			}
			if (body == null)
				body = _bodyText("", MimeSubtype.Plain);
			if (_visuals.Count > 0)
				body = _multipart(MimeSubtype.Related, body, _visuals);
			if (_attachments.Count > 0)
				body = _multipart(MimeSubtype.Mixed, body, _attachments);
			mail.Document = new Document(body);
			return mail;
		}

		private static MimeText _bodyText(string text, MimeSubtype subtype)
		{
			MimeText part = new MimeText();
			part.ContentType = new ContentType(MimeType.Text, subtype);
			part.ContentTransferEncoding = MimeEncoding.QuotedPrintable;
			part.ContentDisposition = null;
			part.Text = text;
			return part;
		}

		private static MimeMultipart _multipart(MimeSubtype subtype, MimeBase first, IEnumerable<MimeBase> others)
		{
			MimeMultipart multipart = new MimeMultipart(subtype);
			multipart.Parts.Add(first);
			multipart.Parts.AddRange(others);
			return multipart;
		}
	}
}
