/*
 * Holds shared string constants for generated script and markup: browser identifiers and prefixes,
 * browser detection expressions, punctuation, and common tag and attribute names. They are public
 * static fields rather than const, so any code can reassign them at run time.
 */
using System;

namespace Valdaza.Kernel.Core.Render
{
	/// <summary>
	/// Summary description for RenderStrings.
	/// </summary>
	public sealed class RenderStrings
	{
		public RenderStrings()
		{
		}
		public static String BROWSER		   = "browser";
		public static String BROWSERVAR		   = "_browser";
		public static String CRLF			   = "\r\n";
		public static String FUNCTION		   = "function";
		public static String IE_BROWSER		   = "IE";
		public static String NAVIGATOR_BROWSER = "NAV";
		public static String MOZILLA_BROWSER   = "MOZ";
		/// <summary>
		/// The IE, Mozilla and Navigator prefixes all hold "dom_", so choosing a prefix by browser
		/// gives the same text.
		/// </summary>
		public static String IE_PREFIX		   = "dom_";
		public static String MOZILLA_PREFIX	   = "dom_";
		public static String NAVIGATOR_PREFIX  = "dom_";
		public static String DETECT_IE		   = "(browserDetector.isIE)";
		public static String DETECT_NAV		   = "(browserDetector.isNavigator)";
		public static String DETECT_MOZ		   = "(browserDetector.isMozilla)";
		public static String OPEN_BRACKET	   = "(";
		public static String CLOSED_BRACKET	   = ")";
		public static String OPEN_BRACE		   = "{";
		public static String CLOSED_BRACE	   = "}";
		public static String SEMICOLON		   = ";";
		public static String COMMA			   = ",";
		public static String OP_EQUAL		   = "=";
		/// <summary>
		/// Static initializers run in textual order, so BROWSER and both brackets are set first and
		/// this yields "new browser()"; later changes to BROWSER do not update it.
		/// </summary>
		public static String NEW_BROWSER	   = "new " + BROWSER + OPEN_BRACKET + CLOSED_BRACKET;

		// common
		public static String TAG_INPUT		   = "input";
		public static String ATTR_NAME		   = "name";
		public static String ATTR_ID		   = "id";
		public static String ATTR_VALUE		   = "value";
		public static String ATTR_TYPE		   = "type";
		public static String VAR			   = "var";		
		public static String INPUT_HIDDEN	   = "hidden";
	}
}
