/*
 * Maps attachment file names and extensions to MIME type strings through a small lookup table, and
 * maps MIME type strings to the mail library's MimeFormat type and subtype pair. The table is
 * static and is built on first use by whichever lookup runs first. It is made read-only once
 * filled, so both extension lookups share the same entries. GenerateContentId gives a part an
 * identifier made of a fixed "attach" prefix and a new value from PrinoraGuidFactory.
 */
using System;
using Limilabs.Mail.Headers;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Web.Mail
{
	public class VallaraMailHelper : VallaraScriptable
	{
		/// <summary>
		/// Extension-to-MIME table keyed by lowercase extension without the dot. It stays null
		/// until _initSupportMailExtension first runs.
		/// </summary>
		private static VallaraHashtable _supportMailExtension;

		/// <summary>
		/// Fills the table on the first call and returns at once on later calls. Both public
		/// lookups call it before reading, so callers need no setup step.
		/// </summary>
		private static void _initSupportMailExtension()
		{
			if (_supportMailExtension != null) return;

			_supportMailExtension = new VallaraHashtable();
			_supportMailExtension["gif"] = "image/gif";
			_supportMailExtension["jpeg"] = "image/jpeg";
			_supportMailExtension["jpg"] = "image/jpeg";
			_supportMailExtension["png"] = "image/png";
			_supportMailExtension["tiff"] = "image/tiff";
			_supportMailExtension["txt"] = "text/plain";
			_supportMailExtension["html"] = "text/html";
			_supportMailExtension["xml"] = "text/xml";
			_supportMailExtension["zip"] = "application/x-zip-compressed";
			_supportMailExtension["gzip"] = "application/x-zip-compressed";
			_supportMailExtension["rtf"] = "application/rtf";
			_supportMailExtension["pdf"] = "application/pdf";
			_supportMailExtension["js"] = "text/javascript";
			// Made read-only after filling; later calls never write to it because of the null
			// check above.
			_supportMailExtension.SetReadOnly();
		}
		
		/// <summary>
		/// Get the mailmessage content type of an 
		/// attachement with a file e.g. "pic.gif"
		/// </summary>
		///<example>
		///VallaraMailHelper.GetTypeFromExtension("attachment.pdf", System.Net.Mime.MediaTypeNames.Application.Octet)
		///</example>
		/// <param name="filePath"></param>
		/// <param name="def">deault Content-Type
		/// use System.Net.Mime.MediaTypeNames.Application.Octet as
		/// default for binary files and 
		/// System.Net.Mime.MediaTypeNames.Text.Plain for 
		/// text files
		/// </param>
		public static string GetTypeFromExtension(string filePath, string def)
		{
			string res = null;
			string ext = null;
			// Uses the last dot, so "a.b.PDF" gives "pdf". A name with no dot leaves ext null. A
			// trailing dot, as in "name.", gives an empty extension that finds no entry, so def is
			// returned. A null filePath throws here.
			int idx = filePath.LastIndexOf(".");
			if (idx >= 0)
				ext = filePath.Substring(idx + 1).ToLower();

			_initSupportMailExtension();
			if (ext != null)
			{
				// try to find the specific contenttype for the extension
				res = (string)_supportMailExtension[ext];
				// An extension with no table entry, such as "doc", falls back to the caller's def.
				if (res == null)
					res = def;
			}
			else
			{
				// no extension using the default
				res = def;
			}
			return res;
		}

		/// <summary>
		/// Takes a bare extension rather than a file name, so "PDF" gives "application/pdf" while
		/// ".pdf" finds no entry. Unlike GetTypeFromExtension, it returns null instead of a default
		/// when ext is null or unknown.
		/// </summary>
		public static string GetMailType(string ext)
		{
			_initSupportMailExtension();
			if (ext == null)
				return null;

			return (string)_supportMailExtension[ext.ToLower()];
		}

		public static string GenerateContentId()
		{
			return "attach" + PrinoraGuidFactory.NewGuid();
		}

		/// <summary>
		/// Each branch matches either by exact comparison with a System.Net.Mime.MediaTypeNames
		/// constant or by a lowercase comparison with a literal. The Octet and Soap branches and
		/// "text/richtext" match on exact case only. A null mediaType throws from ToLower in the
		/// second test. Types with no branch, such as image/png or text/javascript from the
		/// extension table, reach the final default.
		/// </summary>
		internal static MimeFormat GetMimeType(string mediaType)
		{
			MimeFormat mtype = new MimeFormat();
			if (global::System.Net.Mime.MediaTypeNames.Application.Octet == mediaType)
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.OctetStream;
			}
			else if (global::System.Net.Mime.MediaTypeNames.Application.Pdf == mediaType || mediaType.ToLower() == "application/pdf")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.OctetStream;
			}
			else if (global::System.Net.Mime.MediaTypeNames.Application.Rtf == mediaType || mediaType.ToLower() == "application/rtf")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.Rtf;
			}
			else if (global::System.Net.Mime.MediaTypeNames.Application.Soap == mediaType)
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.Plain;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Application.Zip == mediaType || mediaType.ToLower() == "application/x-zip-compressed")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.XZipCompressed;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Image.Gif == mediaType || mediaType.ToLower() == "image/gif")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Image;
				mtype.MimeSubtype = MimeSubtype.Gif;
			}
			else if (global::System.Net.Mime.MediaTypeNames.Image.Jpeg == mediaType || mediaType.ToLower() == "image/jpeg")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Image;
				mtype.MimeSubtype = MimeSubtype.Jpeg;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Image.Tiff == mediaType || mediaType.ToLower() == "image/tiff")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Image;
				mtype.MimeSubtype = MimeSubtype.Tiff;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Text.Html == mediaType || mediaType.ToLower() == "text/html")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Text;
				mtype.MimeSubtype = MimeSubtype.Html;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Text.Plain == mediaType || mediaType.ToLower() == "text/plain")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Text;
				mtype.MimeSubtype = MimeSubtype.Plain;

			}
			else if ("text/richtext" == mediaType)
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Text;
				mtype.MimeSubtype = MimeSubtype.Richtext;

			}
			else if (global::System.Net.Mime.MediaTypeNames.Text.Xml == mediaType || mediaType.ToLower() == "text/xml")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Text;
				mtype.MimeSubtype = MimeSubtype.Xml;
			}
			else if (mediaType.ToLower() == "application/xml")
			{
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.Xml;
			}
			else
			{
				// Fallback for anything unmatched. For example, "IMAGE/PNG" lowercases to
				// "image/png", which no branch tests, so it lands here as
				// application/octet-stream.
				mtype.MimeType = Limilabs.Mail.Headers.MimeType.Application;
				mtype.MimeSubtype = MimeSubtype.OctetStream;
			}

			return mtype;
		}
	}
}
