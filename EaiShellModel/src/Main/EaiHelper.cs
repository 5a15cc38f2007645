/*
 * Pulls the text between the first <SBMId> and </SBMId> tags out of a saved line, or returns null
 * when either tag is missing.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Valdera.Kernel.Core;
using Eai.Shell.Model.Main;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;

namespace Eai.Shell.Model.Main
{
	public static class EaiHelper
	{
		#region Extract SBMId
		public static string GetSBMIdFromSaveString(string strLine)
		{
			int sbmIdTagStartPos = 0;
			int sbmIdTagEndPos = 0;
			// Both tags are located with current-culture comparison, and each search starts at the
			// beginning of the line, not after the opening tag.
			if ((sbmIdTagStartPos = CultureInfo.CurrentCulture.CompareInfo.IndexOf(strLine, "<SBMId>")) != -1)
			{
				if ((sbmIdTagEndPos = CultureInfo.CurrentCulture.CompareInfo.IndexOf(strLine, "</SBMId>")) != -1)
				{
					// Example: "<SBMId>42</SBMId>" gives start 0, tag length 7 and end 9, so
					// Substring(7, 2) returns "42". If the closing tag comes first, the length is
					// negative and Substring throws ArgumentOutOfRangeException.
					return strLine.Substring(sbmIdTagStartPos + "<SBMId>".Length, sbmIdTagEndPos - (sbmIdTagStartPos + "<SBMId>".Length));
				}
			}
			return null;
		}

		#endregion
	}
}
