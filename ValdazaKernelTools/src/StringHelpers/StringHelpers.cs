using System;
using System.Text;
using System.Web;

namespace Valdaza.Kernel.Tools.StringHelpers
{
	/// <summary>
	/// Encodings of the strings the page engine writes into pages and reads back from requests.
	/// </summary>
	public static class StringEncoder
	{
		/// <summary>
		/// Encodes a plain text for the page (HTML entities); null stays null.
		/// </summary>
		public static string Encode(string value)
		{
			if (value == null)
				return null;
			return HttpUtility.HtmlEncode(value);
		}

		/// <summary>
		/// Escapes an action name or parameter for the action part of a URL, the separators
		/// '(', ',' and ')' included.
		/// </summary>
		public static string EncodeUrlParam(string value)
		{
			if (value == null)
				return null;
			return Uri.EscapeDataString(value);
		}

		public static string DecodeUrlParam(string value)
		{
			if (value == null)
				return null;
			return Uri.UnescapeDataString(value);
		}
	}

	/// <summary>
	/// Shares one instance between equal strings read from the pages.
	/// </summary>
	public static class StringUnifier
	{
		public static string MakeString(string value)
		{
			if (value == null)
				return null;
			return string.Intern(value);
		}
	}

	public static class ValdazaStringHelper
	{
		/// <summary>
		/// Decodes a request argument written as base 64 of its UTF-8 bytes.
		/// </summary>
		public static string Decode64(string value)
		{
			if (value == null)
				return null;
			return Encoding.UTF8.GetString(Convert.FromBase64String(value));
		}
	}
}
