// Stand-in for the Limilabs mail library (Mail.dll), namespace Limilabs.Mail.MIME: MIME parts with
// their rendering to RFC 2045/2046 text. The rendered text holds one byte per char (Latin-1).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
	public abstract class MimeBase
	{
		internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		private readonly NameValueCollection _headers = new NameValueCollection();

		/// <summary>Extra headers of the part, written after the ones its properties give.</summary>
		public NameValueCollection Headers
		{
			get { return _headers; }
		}

		public ContentType ContentType { get; set; }

		internal abstract void Render(StringBuilder sb);

		internal void RenderHeaders(StringBuilder sb)
		{
			foreach (string key in _headers)
				sb.Append(key).Append(": ").Append(_headers[key]).Append("\r\n");
			sb.Append("\r\n");
		}

		internal static string Token(object value)
		{
			string name = value.ToString();
			switch (name)
			{
				case "Bit7": return "7bit";
				case "Bit8": return "8bit";
				case "XUUE": return "x-uuencode";
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]))
					sb.Append('-');
				sb.Append(char.ToLowerInvariant(name[i]));
			}
			return sb.ToString();
		}

		/// <summary>Header text: kept as is (quoted if asked) when plain ASCII, else an RFC 2047 UTF-8 word.</summary>
		internal static string EncodeWord(string s, bool quote)
		{
			foreach (char c in s)
				if (c < 32 || c > 126)
					return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(s)) + "?=";
			return quote ? "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" : s;
		}
	}

	public class MimeData : MimeBase
	{
		private byte[] _data = new byte[0];

		public MimeData()
		{
			ContentType = new ContentType(MimeType.Application, MimeSubtype.OctetStream);
			ContentTransferEncoding = MimeEncoding.Base64;
			ContentDisposition = new ContentDisposition();
		}

		public virtual byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public string FileName { get; set; }
		public string ContentId { get; set; }
		public MimeEncoding ContentTransferEncoding { get; set; }

		/// <summary>null for the body parts that MailBuilder makes.</summary>
		public ContentDisposition ContentDisposition { get; internal set; }

		public void LoadFromFile(string path)
		{
			Data = File.ReadAllBytes(path);
		}

		public void Save(Stream stream)
		{
			byte[] data = Data;
			stream.Write(data, 0, data.Length);
		}

		public void Save(string path)
		{
			File.WriteAllBytes(path, Data);
		}

		internal virtual string Parameters
		{
			get { return FileName == null ? "" : "; name=" + EncodeWord(FileName, true); }
		}

		internal override void Render(StringBuilder sb)
		{
			sb.Append("Content-Type: ").Append(Token(ContentType.MimeType)).Append('/').Append(Token(ContentType.MimeSubtype)).Append(Parameters).Append("\r\n");
			sb.Append("Content-Transfer-Encoding: ").Append(Token(ContentTransferEncoding)).Append("\r\n");
			if (ContentId != null)
				sb.Append("Content-ID: ").Append(ContentId.StartsWith("<") ? ContentId : "<" + ContentId + ">").Append("\r\n");
			if (ContentDisposition != null)
			{
				sb.Append("Content-Disposition: ").Append(Token(ContentDisposition.Value));
				if (ContentDisposition.FileName != null)
					sb.Append("; filename=").Append(EncodeWord(ContentDisposition.FileName, true));
				sb.Append("\r\n");
			}
			RenderHeaders(sb);
			byte[] data = Data;
			switch (ContentTransferEncoding)
			{
				case MimeEncoding.Base64:
					sb.Append(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));
					break;
				case MimeEncoding.QuotedPrintable:
					_quotedPrintable(sb, data);
					break;
				case MimeEncoding.Bit7:
				case MimeEncoding.Bit8:
					sb.Append(Latin1.GetString(data));
					break;
				default:
					throw new NotSupportedException("transfer encoding " + ContentTransferEncoding + " is not supported by this stand-in");
			}
			sb.Append("\r\n");
		}

		private static void _quotedPrintable(StringBuilder sb, byte[] data)
		{
			int lineLength = 0;
			for (int i = 0; i < data.Length; i++)
			{
				byte b = data[i];
				if (b == '\r' && i + 1 < data.Length && data[i + 1] == '\n')
				{
					sb.Append("\r\n");
					i++;
					lineLength = 0;
					continue;
				}
				bool lineEnd = i + 1 == data.Length || data[i + 1] == '\r';
				string s = (b >= 33 && b <= 126 && b != '=') || ((b == ' ' || b == '\t') && !lineEnd)
					? ((char)b).ToString() : "=" + b.ToString("X2");
				if (lineLength + s.Length > 75)
				{
					sb.Append("=\r\n");
					lineLength = 0;
				}
				sb.Append(s);
				lineLength += s.Length;
			}
		}
	}

	public class MimeText : MimeData
	{
		public MimeText()
		{
			ContentType = new ContentType(MimeType.Text, MimeSubtype.Plain);
			Encoding = Encoding.UTF8;
			Text = "";
		}

		/// <summary>The charset the text is written in.</summary>
		public Encoding Encoding { get; set; }

		public string Text { get; set; }

		public override byte[] Data
		{
			get { return Encoding.GetBytes(Text); }
			set { Text = Encoding.GetString(value); }
		}

		internal override string Parameters
		{
			get { return "; charset=" + Encoding.WebName + base.Parameters; }
		}
	}

	public class MimeMultipart : MimeBase
	{
		private readonly List<MimeBase> _parts = new List<MimeBase>();

		public MimeMultipart(MimeSubtype subtype)
		{
			ContentType = new ContentType(MimeType.Multipart, subtype);
		}

		public List<MimeBase> Parts
		{
			get { return _parts; }
		}

		internal override void Render(StringBuilder sb)
		{
			string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
			sb.Append("Content-Type: multipart/").Append(Token(ContentType.MimeSubtype)).Append("; boundary=\"").Append(boundary).Append("\"\r\n");
			RenderHeaders(sb);
			foreach (MimeBase part in _parts)
			{
				sb.Append("--").Append(boundary).Append("\r\n");
				part.Render(sb);
			}
			sb.Append("--").Append(boundary).Append("--\r\n");
		}
	}

	public class MimeFactory
	{
		public MimeText CreateMimeText()
		{
			return new MimeText();
		}

		public MimeData CreateMimeData()
		{
			return new MimeData();
		}
	}
}
