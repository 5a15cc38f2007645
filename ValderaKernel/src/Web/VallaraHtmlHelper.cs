/*
 * Converts HTML to plain text, and rewrites the URLs of a stored HTML page into a patched copy.
 * Html2Text walks the markup one tag at a time and keeps only the text that lies outside comments
 * and ignored elements. It turns block, line and cell tags into line breaks and spaces, and passes
 * each text run through ConvertSpecialChar and _replaceEntities. PatchHtmlFile cuts out the head
 * and body contents with IsoleTagContent and strips a charset meta from the head.
 * PatchHtmlFileContent then rewrites each link, and the result is saved beside the source with a
 * '#' suffix.
 */
using System;
using System.IO;
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.IO;

//--------------------------START OF FILE --------------------
namespace Valdera.Kernel.Web
{
	public static class VallaraHtmlHelper
	{
		/// <summary>
		/// Maps lower-case entity text, including the '&amp;' and ';' (such as "&amp;amp;"), to its
		/// replacement. _replaceEntities builds it on first use and then makes it read-only.
		/// </summary>
		private static VallaraHashtable _wellKnowEntities;

		/// <summary>
		/// HTML Coversion function
		/// </summary>
		/// <param name="HTML"></param>
		/// <returns></returns>
		public static string Html2Text(string HTML)
		{

			// We use StringBuilder to ensure performance !!!!!!!!!!
			// Never use a lot of string comparison, use char[] when possible.
			StringBuilder html2text = new StringBuilder(HTML.Length);
			// empty data line for end of paragraph 
			bool noDataLine = true;

			// Set once a space has been written for a closing td, so a run of empty cells adds
			// only one space.
			bool blankSpace = false;
			int pos = 0;
			// A "<!--" tag raises commentDepth, and the next ordinary tag resets it to 0, so only
			// the text up to that tag is dropped. ignoreDepth counts open ignored elements such as
			// script and style, whose text stays dropped until each is closed.
			int commentDepth = 0, ignoreDepth = 0;
			// Start of the pending text run. Each tag moves it past its '>', and the text is
			// copied only when the next tag is reached.
			int startData = 0;
			bool isEndTag = false;
			// Each pass handles one tag and the text before it. Example: "<p>A</p><p>B" gives
			// "A\r\n\r\nB". The first two tags add nothing because no text has been written yet,
			// "A" is appended at "</p>", the second "<p>" adds the paragraph break, and "B" is
			// copied at the end of input.
			while (pos < HTML.Length)
			{
				// new tag starts at position tagSt
				int tagSt = -1, tagEnd = -1;
				int htmlTagSt = HTML.IndexOf('<', pos); // else use (char)0x3c

				string htmlTag = "";
				// With no '<' left, the rest of the input is treated as text before an empty tag
				// name, so the final run is still copied.
				if (htmlTagSt == -1)
				{
					htmlTagSt = HTML.Length;
					tagSt = HTML.Length;
					tagEnd = tagSt;
				}
				else
				{
					// We look for the end of the html tag
					tagSt = HTML.IndexOf('>', htmlTagSt + 1);

					// If the tag is not closed .. strange but may happened
					if (tagSt < 0) tagSt = HTML.Length;

					// the first space 
					tagEnd = _searchEndTag(HTML, htmlTagSt + 1, tagSt);

					// The tag name ends at the first space, CR or LF, or else at '>'. An unclosed
					// tag runs to the end of input.
					if (tagEnd < 0) tagEnd = HTML.Length;


					// the name of the tag
					htmlTag = HTML.Substring(htmlTagSt + 1, tagEnd - htmlTagSt - 1).ToLower();

					// Test if this is an end tag and find appropriate offset
					isEndTag = false;
					if (htmlTag.Length > 0 && htmlTag[0] == '/')
					{
						htmlTag = htmlTag.Substring(1);
						isEndTag = true;
					}

				}

				bool insertTab = false;
				bool insertCrLf = false;
				bool ignoreTag = false;
				// A br break is written only after the text before the tag, and only if the
				// current line holds text.
				if (htmlTag.Equals("br") || htmlTag.Equals("br/"))
					insertCrLf = true;
				else if (htmlTag.Equals("td"))
					insertTab = true;
				else if (_isIgnoreTag(htmlTag))
					ignoreTag = true;

				else if (_isLineFeedTag(htmlTag))
				{
					// Paragraph breaks for div, p and tr are appended before the text that
					// precedes the tag. They are added only when text has been written since the
					// last break, so consecutive block tags never stack blank lines.
					if (!noDataLine)
					{
						html2text.Append("\r\n\r\n");
						noDataLine = true;
					}
				}
				else if (_isSimpleLineFeedTag(htmlTag))
				{
					if (!noDataLine)
					{
						html2text.Append("\r\n");
						noDataLine = true;
					}
				}

				// Process the html tag is needed, exclude comments
				if (htmlTag.Equals("!--"))
				{
					commentDepth++;
					// Moving startData past this tag's '>' drops the text that follows the comment
					// opener.
					startData = tagSt + 1;
				}
				//Ignore some tags we test depth to allow one without closing the other 
				else if (ignoreTag && !isEndTag)
				{
					// Nested ignored elements each add one level, so their text stays hidden until
					// as many matching closing tags have been seen.
					ignoreDepth++;
					startData = tagSt + 1;
				}
				else
				{
					// An opening td counts as a fresh line, so a following br or block tag adds no
					// break until cell text appears.
					if (insertTab && !isEndTag)
						noDataLine = true;

					if (ignoreDepth == 0 && commentDepth == 0)
					{
						// read only data
						string dataBuff = HTML.Substring(startData, htmlTagSt - startData);

						// CR, LF and tab are folded to spaces before entities are decoded.
						dataBuff = _replaceSpecialHTMLChar(dataBuff);

						// if dataBuff is empty... nothing to do
						if (!VallaraString.IsBlankOrEmpty(dataBuff))
						{
							html2text.Append(dataBuff);

							noDataLine = false;
							blankSpace = false;
							// A closing td after cell text adds a separating space.
							if (insertTab && isEndTag)
							{
								html2text.Append(' ');
								blankSpace = true;
							}
						}
						else
						{
							// For an empty cell, put a space only if none precedes it !!!!
							if (insertTab && isEndTag && !blankSpace)
							{
								html2text.Append(' ');
								blankSpace = true;
							}
						}
					}
					commentDepth = 0;

					if (insertCrLf && !noDataLine)
					{
						html2text.Append("\r\n");
					}
					startData = tagSt + 1;

				}

				// The depth drops only after this tag; the text before the closing tag was skipped
				// above because the depth was still raised.
				if (ignoreTag && isEndTag)
				{
					ignoreDepth--;
				}
				pos = tagSt + 1;
			}
			// HTML created
			return html2text.ToString();
		}
		private static string _replaceSpecialHTMLChar(string st)
		{
			st = ConvertSpecialChar(st);
			st = _replaceEntities(st);
			return st;
		}

		/// <summary>
		/// Replaces CR, LF, CRLF and tab by a space, merged with a preceding blank. A null string,
		/// or one without these characters, is returned as is. Example: "a\r\n\tb" becomes "a b",
		/// since the CRLF pair gives one space and the tab follows a blank.
		/// </summary>
		public static string ConvertSpecialChar(string s)
		{
			// do the optimisation !!!
			if (s == null || (s.IndexOf('\r') == -1 && s.IndexOf('\n') == -1 && s.IndexOf('\t') == -1))
				return s;

			bool firstBlank = false;

			StringBuilder sb = new StringBuilder();

			for (int i = 0, l = s.Length; i < l; ++i)
			{
				char c = s[i];

				switch (c)
				{
					case '\r':
						// A CRLF pair is consumed as one character.
						if (i + 1 < l && s[i + 1] == '\n')
							i++;
						// Do not add blank space if preceded b another one
						if (!firstBlank)
							sb.Append(' ');
						firstBlank = true;
						break;
					case '\n':
						// Do not add blank space if preceded b another one
						if (!firstBlank)
							sb.Append(' ');
						firstBlank = true;
						break;
					case '\t':
						// Do not add blank space if preceded b another one
						if (!firstBlank)
							sb.Append(' ');
						firstBlank = true;
						break;

					// A literal space also sets firstBlank, so "a \n" yields "a " with no second
					// space. Existing spaces are never removed.
					default:
						sb.Append(c);
						if (c == ' ')
							firstBlank = true;
						else
							firstBlank = false;
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Copies the text up to each '&amp;' and decodes the entity that follows. Numeric forms
		/// give the character for their decimal code. Named forms are looked up case-insensitively
		/// in the table, and unknown names are dropped. Example: "&amp;AMP;" finds the ';' at index
		/// 4; the name "AMP" is all letters, so "&amp;amp;" is looked up, "&amp;" is appended, and
		/// scanning resumes at index 5.
		/// </summary>
		private static string _replaceEntities(string s)
		{
			int nextAmpersand;
			int posInString = 0;
			StringBuilder res = new StringBuilder();

			// Replace entities
			if (_wellKnowEntities == null)
			{
				_wellKnowEntities = new VallaraHashtable();
				_wellKnowEntities["&nbsp;"] = " ";
				_wellKnowEntities["&eacute;"] = "é";
				_wellKnowEntities["&egrave;"] = "è";
				_wellKnowEntities["&agrave;"] = "à";
				_wellKnowEntities["&ugrave;"] = "ù";
				_wellKnowEntities["&ccedil;"] = "ç";

				_wellKnowEntities["&ecirc;"] = "è";
				_wellKnowEntities["&ocirc;"] = "ô";
				_wellKnowEntities["&acirc;"] = "â";
				_wellKnowEntities["&ucirc;"] = "û";
				_wellKnowEntities["&icirc;"] = "î";

				_wellKnowEntities["&quot;"] = "\"";
				_wellKnowEntities["&laquo;"] = "\"";
				_wellKnowEntities["&raquo;"] = "\"";
				_wellKnowEntities["&rdquo;"] = "\"";
				_wellKnowEntities["&rsquo;"] = "\"";

				_wellKnowEntities["&amp;"] = "&";

				_wellKnowEntities["&lt;"] = "<";
				_wellKnowEntities["&gt;"] = ">";
				_wellKnowEntities["&deg;"] = "°";

				_wellKnowEntities["&emul;"] = "";
				_wellKnowEntities["&imul;"] = "";
				_wellKnowEntities["&eumul;"] = "";
				_wellKnowEntities["&euml;"] = "";
				_wellKnowEntities["&auml;"] = "";
				_wellKnowEntities["&reg;"] = "";
				_wellKnowEntities["&ordm;"] = "";
				_wellKnowEntities["&ordm;"] = "";
				_wellKnowEntities["&euro;"] = "€"; // &#8364;

				_wellKnowEntities["&lsquo;"] = "\""; //   &#145;  
				_wellKnowEntities["&rsquo;"] = "\""; //   &#146;  
				_wellKnowEntities["&ldquo;"] = "\""; //   &#147;  
				_wellKnowEntities["&rdquo;"] = "\""; //   &#148; 

				_wellKnowEntities["&copy;"] = "c";    //   &#169;

				_wellKnowEntities.SetReadOnly();
			}

			while ((nextAmpersand = s.IndexOf('&', posInString)) >= 0)
			{
				if (nextAmpersand > posInString)
					res.Append(s.Substring(posInString, nextAmpersand - posInString));

				// For "&#233;" the digits "233" are read and give 'é'. The ';' is optional and is
				// skipped when present.
				if (nextAmpersand + 1 < s.Length && s[nextAmpersand + 1] == '#')
				{
					// Only decimal digits are read after "&#", so posInString stops at the first
					// non-digit.
					posInString = nextAmpersand + 2;
					while (posInString < s.Length && s[posInString] >= '0' && s[posInString] <= '9')
						posInString++;
				}
				else
					posInString = s.IndexOf(';', nextAmpersand);

				// A named '&' with no later ';' makes IndexOf return -1, so the loop ends and the
				// remainder, '&' included, is copied unchanged.
				if (posInString > nextAmpersand)
				{
					string entity = s.Substring(nextAmpersand + 2, posInString - nextAmpersand - 2);


					if (VallaraString.IsDigitsOnly(entity))
					{
						// Example: "&#233;x" reads "233", appends 'é', skips the ';' and resumes
						// at 'x'. Code 146 is replaced by a plain apostrophe.
						char ch = (char)VallaraInteger.Parse(entity);
						if (ch == 146) // ’ Toujours utiliser '
							ch = '\'';
						res.Append(ch);
						if (posInString < s.Length && s[posInString] == ';')
							posInString++;
					}
					else
					{
						// A '&' that does not start a name made of letters and digits is kept as text.
						string name = s.Substring(nextAmpersand + 1, posInString - nextAmpersand - 1);
						bool isName = name.Length > 0;
						foreach (char c in name)
							if (!char.IsLetterOrDigit(c))
								isName = false;
						// For "a & b;" the text " b" contains a space, so the '&' is kept and
						// scanning resumes just after it.
						if (!isName)
						{
							res.Append('&');
							posInString = nextAmpersand + 1;
							continue;
						}
						string replacement = s.Substring(nextAmpersand, posInString + 1 - nextAmpersand);
						replacement = replacement.ToLower();
						// The key includes the '&' and ';'. When the lookup gives null, nothing is
						// appended.
						string replaceWith = (string)_wellKnowEntities[replacement];

						if (replaceWith != null)
							res.Append(replaceWith);
						posInString++;
					}
				}
				else
				{
					posInString = nextAmpersand;
					break;
				}
			}

			res.Append(s.Substring(posInString));
			return res.ToString();
		}

		/// <summary>
		/// Tags for which Html2Text writes a blank line.
		/// </summary>
		private static bool _isLineFeedTag(string tag)
		{
			if (tag.Equals("div"))
				return true;
			else if (tag.Equals("p"))
				return true;
			else if (tag.Equals("tr"))
				return true;

			return false;
		}
		/// <summary>
		/// List items get a single line break instead of a blank line.
		/// </summary>
		private static bool _isSimpleLineFeedTag(string tag)
		{
			if (tag.Equals("li"))
				return true;
			return false;
		}

		/// <summary>
		/// Elements whose text is dropped. Names with the "w:", "o:" or "m:" prefix match whatever
		/// follows the colon.
		/// </summary>
		private static bool _isIgnoreTag(string tag)
		{
			if (string.IsNullOrEmpty(tag))
				return false;
			else if (tag.StartsWith("w:"))
				return true;
			else if (tag.StartsWith("o:"))
				return true;
			else if (tag.StartsWith("m:"))
				return true;
			else if (tag.Equals("blink"))
				return true;
			else if (tag.Equals("script"))
				return true;
			else if (tag.Equals("style"))
				return true;
			else if (tag.Equals("head"))
				return true;

			return false;
		}

		/// <summary>
		/// Search the first space or the end of the tag
		/// </summary>
		/// <param name="HTML"></param>
		/// <param name="pos"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int _searchEndTag(string HTML, int pos, int max)
		{
			// Returns the smallest index of a space, CR or LF in [pos, max), or max if there is
			// none. Example: for "<img src=x>" with pos 1 and max 10 it returns 4, so the tag name
			// is "img".
			int ret = max;
			int nxt = -1;

			// Examples
			// <b>            --> ret =2 nxt root
			// <img src       --> ret =4 nxt first
			// <b toto=titi>  --> ret =2 nxt root
			nxt = HTML.IndexOf(' ', pos, max - pos);
			if (nxt > -1 && nxt < ret)
				ret = nxt;

			nxt = HTML.IndexOf('\r', pos, max - pos);
			if (nxt > -1 && nxt < ret)
				ret = nxt;

			nxt = HTML.IndexOf('\n', pos, max - pos);
			if (nxt > -1 && nxt < ret)
				ret = nxt;

			return ret;
		}

		private static bool _urlFoundInText(int index, string strSearched, string text)
		{
			// Compares case-sensitively the text just before index with strSearched. index must be
			// greater than its length, so a name at position 0 does not match, and -1 never
			// matches.
			return index > strSearched.Length && string.Compare(text, index - strSearched.Length, strSearched, 0, strSearched.Length) == 0;
		}

		private static bool _needsPatch(string fileName, string patchedName)
		{
			FileInfo fiTarget = new FileInfo(fileName);
			FileInfo fiPatchedName = new FileInfo(fileName + "#");

			if (!fiPatchedName.Exists)
				return true;

			// The copy is rebuilt when it is missing or older than the source.
			return fiPatchedName.LastWriteTime.Ticks < fiTarget.LastWriteTime.Ticks;
		}

		/// <summary>
		/// Called to remap a URL when no matching prefix is given. isRel is true for URLs that do
		/// not start with '/'.
		/// </summary>
		public delegate string PatchUrl(object context, string urlOrg, bool isRel);

		public static string PatchHtmlFile(string absoluteUrlPrefix, string relativeUrlPrefix, string fileName, string site, PatchUrl patchUrlDelegate, object context)
		{
			// A missing source gives null and a current copy is reused. Any failure while patching
			// is logged, and the source name is returned instead.
			if (!File.Exists(fileName))
				return null;

			string patchedName = fileName + "#";
			// Do not patch if already done
			if (!_needsPatch(fileName, patchedName))
				return patchedName;

			try
			{

				string src = VallaraFile.LoadText(fileName, Encoding.Default);

				byte[] bytes;
				// When "Ã" appears after the first character, the text is turned back into bytes
				// with the default encoding and decoded again as UTF-8.
				if (src.IndexOf("Ã") > 0)
				{
					bytes = Encoding.Default.GetBytes(src);

					src = Encoding.UTF8.GetString(bytes);
				}

				// up is the upper-case twin of src. Searches run in up, and src is cut at the same
				// indices.
				string up = src.ToUpper();
				StringBuilder outputBuf = new StringBuilder();

				// Only the head and body contents are written, head first; their own tags are left
				// out. A missing head is skipped, while without an opening body tag the body
				// starts at the beginning of the page.
				string header = IsoleTagContent(src, up, "head", "/head", true);

				 if (header != null)
				{
					header = PatchHtmlCharset(header);
					PatchHtmlFileContent(outputBuf, absoluteUrlPrefix, relativeUrlPrefix, header, site, patchUrlDelegate, context);
				}
				string body = IsoleTagContent(src, up, "body", "/body", false);
				PatchHtmlFileContent(outputBuf, absoluteUrlPrefix, relativeUrlPrefix, body, site, patchUrlDelegate, context);
				VallaraFile.SaveText(patchedName, outputBuf.ToString());
				return patchedName;
			}
			catch (Exception e)
			{
				VallaraLog.Exception(new VallaraException(e, "Error while processing file " + fileName + " for site " + site)); 
				// return original file
				return fileName;
			}
		}

		/// <summary>
		/// Removes the first meta tag when "charset" occurs inside it, before its '&gt;'. A charset
		/// that appears only in a later meta tag leaves the text unchanged.
		/// </summary>
		public static string PatchHtmlCharset( string src )
		{
			// Search meta tag
			int meta = src.IndexOf( "<meta", StringComparison.OrdinalIgnoreCase );
			if ( meta < 0 )
				return src;

			// Search charset
			int charset = src.IndexOf( "charset", meta + 1, StringComparison.OrdinalIgnoreCase );
			if ( charset < 0 )
				return src;

			// Search end meta
			int endMeta = src.IndexOf( ">", meta + 1, StringComparison.OrdinalIgnoreCase );
			if ( endMeta < 0 || charset > endMeta )
				return src;

			// Suppress meta
			return src.Substring( 0, meta ) + src.Substring( endMeta + 1 );
		}

		/// <summary>
		/// Returns the text between the '&gt;' of the first startTag and the last endTag. Example:
		/// "&lt;html&gt;&lt;body class=a&gt;X&lt;/body&gt;&lt;/html&gt;" with "body" finds
		/// "&lt;BODY" at 6 and its '&gt;' at 19, keeps "X&lt;/body&gt;&lt;/html&gt;", then cuts at
		/// "&lt;/BODY" at index 1, giving "X".
		/// </summary>
		public static string IsoleTagContent(string src, string up, string startTag, string endTag, bool nullIfNoTag)
		{
			startTag = startTag.ToUpper();
			endTag = endTag.ToUpper();
			int pos = up.IndexOf("<" + startTag);
			if (nullIfNoTag && pos == -1)
				return null;

			// Ignore start tag
			if (pos >= 0)
			{
				pos = up.IndexOf('>', pos);
				if (pos >= 0)
				{
					up = up.Substring(pos + 1);
					src = src.Substring(pos + 1);
				}
			}
			// Ignore end tag
			pos = up.LastIndexOf("<" + endTag);
			// An end tag directly followed by a letter or digit, such as "</HEADER", is passed
			// over in favour of an earlier match.
			while (pos >= 0 && pos + endTag.Length + 1 < up.Length && char.IsLetterOrDigit(up[pos + endTag.Length + 1]))
				pos = pos > 0 ? up.LastIndexOf("<" + endTag, pos - 1) : -1;
			if (pos >= 0)
			{
				up = up.Substring(0, pos);
				src = src.Substring(0, pos);
			}

			return src;
		}

		/// <summary>
		/// Appends src to dstBuf, rewriting the URLs of quoted href, src, data, background and
		/// movie param attributes, and of url(...) inside style attributes. Root URLs ('/') take
		/// absoluteUrlPrefix and others take relativeUrlPrefix; the delegate is used only when that
		/// prefix is null. Text is copied in chunks from startOfUrl, which stops at each closing
		/// quote, so that quote goes out with the next chunk.
		/// </summary>
		public static void PatchHtmlFileContent(StringBuilder dstBuf, string absoluteUrlPrefix, string relativeUrlPrefix,
																		string src, string site, PatchUrl patchUrlDelegate, object context)
		{
			string up = src.ToUpper();
			int cur = 0;
			int startOfUrl = cur;
			while (true)
			{
				cur = up.IndexOf("=\"", cur);

				// In a style value, only the text between the first "url(" and the first ")" is
				// rewritten. It must contain no ':' and must not start with '#', and every
				// occurrence of it in the value is replaced.
				if (_urlFoundInText(cur, "STYLE", up))
				{
					int posEnd = up.IndexOf("\"", cur + 2);
					if (posEnd > 0)
					{
						string other = VallaraString.SubString(src, cur + 2, posEnd);
						int b = other.ToUpper().IndexOf("URL(");
						int idxEnd = other.IndexOf(")");
						if (b >= 0 && idxEnd > 0)
						{
							string uu = VallaraString.SubString(src, cur + 2 + b + "URL(".Length, posEnd - (other.Length - idxEnd));

							if (uu.Length > 0 && uu.IndexOf(":") < 0 && !uu.StartsWith("#"))
							{
								string newU = other;
								if (uu[0] == '/')
								{
									if (absoluteUrlPrefix != null)
									{
										newU = newU.Replace(uu, absoluteUrlPrefix + uu);
									}
									else if (patchUrlDelegate != null)
									{
										newU = newU.Replace(uu, patchUrlDelegate(context, uu, false));
									}
								}
								else
								{
									if (relativeUrlPrefix != null)
									{
										newU = newU.Replace(uu, relativeUrlPrefix + uu);
									}
									else if (patchUrlDelegate != null)
									{
										newU = newU.Replace(uu, patchUrlDelegate(context, uu, true));
									}
								}
								dstBuf.Append(VallaraString.SubString(src, startOfUrl, cur + 2));

								dstBuf.Append(newU);
								startOfUrl = posEnd;
								cur = posEnd + 1;
							}
						}
						cur = posEnd + 1;
					}
					else
					{
						break;
					}
				}
				else if (_urlFoundInText(cur, "HREF", up) ||
							_urlFoundInText(cur, "SRC", up) ||
							_urlFoundInText(cur, "DATA", up) ||
							_urlFoundInText(cur, "BACKGROUND", up) ||
							_urlFoundInText(cur, "PARAM NAME=MOVIE VALUE", up) ||
							_urlFoundInText(cur, "PARAM NAME=\"MOVIE\" VALUE", up))
				{

					int posEnd = up.IndexOf("\"", cur + 2);

					if (posEnd > 0)
					{
						string url = VallaraString.SubString(src, cur + 2, posEnd);
						// A ':' beyond index 10 does not stop rewriting. Example: href="img/a.png"
						// with relativeUrlPrefix "/site/" becomes href="/site/img/a.png".
						if (url.Length > 0 && (url.IndexOf(":") < 0 || url.IndexOf(":") > 10 ) && !url.StartsWith("#"))
						{
							dstBuf.Append(VallaraString.SubString(src, startOfUrl, cur + 2));
							if (url[0] == '/')
							{
								if (absoluteUrlPrefix != null)
								{
									dstBuf.Append(absoluteUrlPrefix);
									dstBuf.Append(url);
								}
								else if (patchUrlDelegate != null)
								{
									dstBuf.Append(patchUrlDelegate(context, url, false));
								}
								else if (absoluteUrlPrefix == null && patchUrlDelegate == null)
								{
									dstBuf.Append(url);
								}
							}
							else
							{
								if (relativeUrlPrefix != null)
								{
									dstBuf.Append(relativeUrlPrefix);
									dstBuf.Append(url);
								}
								else if (patchUrlDelegate != null)
								{
									dstBuf.Append(patchUrlDelegate(context, url, true));
								}
								else
								{
									dstBuf.Append(url);
								}
							}
							startOfUrl = posEnd;
							cur = posEnd + 1;
						}
						cur = posEnd + 1;
					}
					else
					{
						break;
					}
				}
				else
				{
					// When no further '="' exists, IndexOf gave -1, which no attribute check
					// accepts, so the scan stops and the tail is copied.
					if (cur < 0)
					{
						break;
					}
					cur = cur + "=\"".Length;
					continue;
				}
			}
			dstBuf.Append(src.Substring(startOfUrl));
		}
	}
}
//--------------------------END OF FILE ---------------------
