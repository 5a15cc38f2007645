// Stand-in for the Limilabs mail library (Mail.dll), namespace Limilabs.Mail.Headers: the header
// values that Valdera.Kernel's Web/Mail classes use.
using System.Collections.Generic;

namespace Limilabs.Mail.Headers
{
	public enum MimeType { Text, Image, Application, Multipart }

	/// <summary>Rendered as the lowercase name with a dash before each inner capital (OctetStream: octet-stream).</summary>
	public enum MimeSubtype { Plain, Html, Richtext, Xml, Rtf, OctetStream, XZipCompressed, Gif, Jpeg, Tiff, Mixed, Related, Alternative }

	public enum MimeEncoding { Bit7, Bit8, QuotedPrintable, Base64, XUUE }

	public enum MimeDisposition { Attachment, Inline }

	public enum MimePriority { NonUrgent, Normal, Urgent }

	public enum MimeImportance { Low, Normal, High }

	public sealed class ContentType
	{
		public ContentType(MimeType mimeType, MimeSubtype mimeSubtype)
		{
			MimeType = mimeType;
			MimeSubtype = mimeSubtype;
		}

		public MimeType MimeType { get; set; }
		public MimeSubtype MimeSubtype { get; set; }
	}

	public sealed class ContentDisposition
	{
		public MimeDisposition Value { get; set; }
		public string FileName { get; set; }
	}

	/// <summary>An address header entry: one mailbox (or, in the real library, a group of them).</summary>
	public abstract class MailAddress
	{
		public abstract IList<MailBox> GetMailboxes();
	}

	public sealed class MailBox : MailAddress
	{
		public MailBox(string address, string name)
		{
			Address = address;
			Name = name;
		}

		public string Address { get; private set; }
		public string Name { get; private set; }

		public override IList<MailBox> GetMailboxes()
		{
			return new MailBox[] { this };
		}

		/// <summary>The header form: the bare address, or the display name and the address.</summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(Name) || Name == Address)
				return Address;
			return Limilabs.Mail.MIME.MimeBase.EncodeWord(Name, true) + " <" + Address + ">";
		}
	}
}
