/*
 * XmlNamespaceManager whose prefix and URI lookups can fall back to case-insensitive matching. In
 * case-sensitive mode, which the constructor sets as the default, each override just defers to the
 * base class. With the flag off, each lookup first tries the base result. Only when that fails
 * does it scan every namespace in scope, compare with InvariantCultureIgnoreCase, and return the
 * first match.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Valdera.Kernel.Xml
{
	/// <summary>
	/// Summary description for VallaraXmlNamespaceManager.
	/// </summary>
	public class VallaraXmlNamespaceManager: XmlNamespaceManager
	{
		bool _caseSensitiveNamespaces;
		
		public VallaraXmlNamespaceManager(XmlNameTable nameTable): base(nameTable)
		{
			CaseSensitiveNamespaces = true;
		}
		
		public bool CaseSensitiveNamespaces 
		{
			get 
			{
				return _caseSensitiveNamespaces;
			}
			set 
			{
				_caseSensitiveNamespaces = value;
			}
		}
		
		public override bool HasNamespace(string prefix) 
		{
			// The exact base lookup runs first even in insensitive mode, so an exact match always
			// wins over a variant that differs only in case.
			if (CaseSensitiveNamespaces) {
				return base.HasNamespace(prefix);
			}
			if (base.HasNamespace(prefix))
				return true;
			// For example, with prefix "ns" declared, HasNamespace("NS") fails in the base call
			// but matches here.
			foreach (KeyValuePair<string, string> pair in GetNamespacesInScope(XmlNamespaceScope.All)) {
				if(pair.Key.ToString().Equals(prefix, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}
			return false;
		}
		
		public override string LookupNamespace(string prefix) 
		{
			if (CaseSensitiveNamespaces) {
				return base.LookupNamespace(prefix);
			} else {
				// A non-null base result is returned unchanged; the scan below runs only on a
				// miss.
				string ret = base.LookupNamespace(prefix);
				if (ret != null)
					return ret;
				foreach (KeyValuePair<string, string> pair in GetNamespacesInScope(XmlNamespaceScope.All)) {
					if(pair.Key.ToString().Equals(prefix, StringComparison.InvariantCultureIgnoreCase)) {
						return pair.Value;
					}
				}
				// null means no prefix matched, exactly or ignoring case, the same way the base
				// reports an unknown prefix.
				return null;
			}
		}
		
		public override string LookupPrefix(string uri) 
		{
			if (CaseSensitiveNamespaces) {
				return base.LookupPrefix(uri);
			} else {
				string ret = base.LookupPrefix(uri);
				if (ret != null)
					return ret;
				foreach (KeyValuePair<string, string> pair in GetNamespacesInScope(XmlNamespaceScope.All)) {
					// Here the URI values are compared ignoring case, and the matching prefix key
					// is returned. This is the reverse of the prefix-keyed searches above.
					if(pair.Value.ToString().Equals(uri, StringComparison.InvariantCultureIgnoreCase)) {
						return pair.Key;
					}
				}
				return null;
			}
		}
	}
}
