/*
 * Rewrites the attributes of a v2 container's XML elements into their v2b form, one element at a
 * time, through Convert. Convert first splits a style attribute into separate attributes on
 * styleElement and element nodes, then sends every attribute through _proceed. _proceed looks up a
 * static translation table keyed by element type, element name, attribute name and value, and
 * renames, revalues or removes the attribute. The table is shared by all instances, filled by the
 * first constructor call and marked read-only afterwards.
 */
using System;
using System.Text;

using System.Xml;

using Valdera;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreInterface;

namespace Valdaza.Kernel.Core.Converter
{
	/// <summary>
    /// ValdazaConverterV2toV2b implements the convertion of a v2 container into a v2b container.
    /// </summary>
	public class ValdazaConverterV2toV2b : XmlConversionHandler
	{
		// ### Atributes ###################################################
		private static VallaraHashtable _attributesDict;

		// ### Intializing Methods #########################################
		public ValdazaConverterV2toV2b()
		{
			// The table is static, so only the first instance fills it; later instances reuse the
			// same entries.
			if(_attributesDict == null)
			{
				// Each entry maps a lowercased "type#name#attribute#value#" key to a
				// ValdazaAttrReplace that holds the new attribute name and value.
				_fillAttributesDictionary();
			}
		}

		/// <summary>
		/// In ValdazaAttrReplace a null name removes the attribute and a null value keeps the old
		/// one; a null attrVal in the key matches any value, while a literal such as "any" matches
		/// only that exact value.
		/// </summary>
		private void _fillAttributesDictionary()
		{
			// Every entry is added to this new table before SetReadOnly is called at the end of
			// the method.
			_attributesDict = new VallaraHashtable();

			// The five-argument overload adds a single key, here "entry##value##", which removes
			// the Value attribute of any entry.
			_addTranslation       ("entry",         null,       "Value",                null,               new ValdazaAttrReplace("value",                  null));
			// The six-argument overload also registers the alias, so "layoutcell##valign#center#"
			// and "cell##valign#center#" both turn valign="center" into valign="middle".
			_addTranslation		  ("layoutCell",	"cell", 	null,	"valign",				"center",			new ValdazaAttrReplace("valign",			     "middle"));
			// A replacement name of null makes _proceed drop the attribute whatever its value.
			_addTranslation		  ("layoutCell",	"cell", 	null,	"bordercolor",			null,				new ValdazaAttrReplace(null,                     null));
			_addTranslation		  ("layoutCell",	"cell", 	null,	"borderDarkColor",		null,				new ValdazaAttrReplace(null,                     null));
			_addTranslation		  ("layoutCell",	"cell", 	null,	"borderLightColor",		null,				new ValdazaAttrReplace(null,                     null));
			// Only align="any" is rewritten, to align="left"; other align values find no entry and
			// stay as they are.
			_addTranslation		  ("layoutCell",	"cell", 	null,	"align",				"any",				new ValdazaAttrReplace("align",				     "left"));
			_addTranslation       ("layoutTable",   "table",      null,   "bordercolor",          null,               new ValdazaAttrReplace(null,                     null));
            _addTranslation       ("layoutTable",   "table",      null,   "borderDarkColor",      null,               new ValdazaAttrReplace(null,                     null));
            _addTranslation       ("layoutTable",   "table",      null,   "borderLightColor",     null,               new ValdazaAttrReplace(null,                     null));
            _addTranslation       ("layoutTable",   "table",      null,   "align",                "any",              new ValdazaAttrReplace("align",                  "left"));
			// This entry only applies to an element whose name or id is "table", where cellpadding
			// is dropped; other elements reach the general entry below and get padding instead.
			_addTranslation       ("styleElement",  "element",    "table",  "cellpadding",   null,               new ValdazaAttrReplace(null,                     null));
            // These keys contain the value, so align="false" and "true" map to different words
            // under the same new name.
            _addTranslation       ("styleElement",  "element",    null,   "font-underline",       "false",            new ValdazaAttrReplace("font-underline",         "none"));
			_addTranslation       ("styleElement",  "element",    null,   "font-underline",       "true",             new ValdazaAttrReplace("font-underline",         "underline"));
			_addTranslation       ("styleElement",  "element",    null,   "size",                 null,               new ValdazaAttrReplace(null,                     null));
			_addTranslation       ("styleElement",  "element",    null,   "underline",            "none",             new ValdazaAttrReplace("font-underline",         "none"));
			_addTranslation       ("styleElement",  "element",    null,   "xalign",               "middle",           new ValdazaAttrReplace(null,                     null));
			_addTranslation       ("styleElement",  "element",    null,   "cellspacing",          null,               new ValdazaAttrReplace(null,                     null));
			_addTranslation       ("styleElement",  "element",    null,   "cellpadding",          null,               new ValdazaAttrReplace("padding",                null));
			_addTranslation       ("styleElement",  "element",    null,   "leftmargin",           null,               new ValdazaAttrReplace("margin-left",            null));
			_addTranslation       ("styleElement",  "element",    null,   "rightmargin",          null,               new ValdazaAttrReplace("margin-right",           null));
			_addTranslation       ("styleElement",  "element",    null,   "topmargin",            null,               new ValdazaAttrReplace("margin-top",             null));
			_addTranslation       ("styleElement",  "element",    null,   "bottommargin",         null,               new ValdazaAttrReplace("margin-bottom",          null));
			_addTranslation       ("styleElement",  "element",    null,   "textcolor",            null,               new ValdazaAttrReplace("color",                  null));
			_addTranslation       ("styleElement",  "element",    null,   "cellpading",           null,               new ValdazaAttrReplace("padding",                null));
			_addTranslation       ("styleElement",  "element",    null,   "hright",               null,               new ValdazaAttrReplace("height",                 null));
			_addTranslation       ("styleElement",  "element",    null,   "align",                "absbottom",        new ValdazaAttrReplace("vAlign",                 "bottom"));
			_addTranslation       ("styleElement",  "element",    null,   "valign",               null,               new ValdazaAttrReplace("vAlign",                 null));
			_addTranslation       ("styleElement",  "element",    null,   "align",                "any",              new ValdazaAttrReplace("align",                  "left"));
			// Registers only the key "image##align#absbottom#", because the five-argument overload
			// takes no alias.
			_addTranslation		  ("image",			null,		"align", "absbottom",		new ValdazaAttrReplace("valign",			     "bottom"));
			
			// End of styles
			_addTranslation       ("entry",        null,        "convertMode",        null,               new ValdazaAttrReplace(null,                     null));
			
			// Resources begins.
			_addTranslation       ("resource",  null,  null,  "sgxstudiohidden",           null,                new ValdazaAttrReplace("designTimeHidden",       null));
			// "resource" entries are spread over eight element types by _addTranslation, so this
			// rename applies to style, dictionary, page, prog, list, layout, menu and script
			// elements alike.
			_addTranslation       ("resource",  null,  null,  "designTimeVisibility",           null,                new ValdazaAttrReplace("designTimeHidden",       null));
			_addTranslation       ("resource",  null,  null,  "sgxstudiodisplayid",        null,                new ValdazaAttrReplace("designTimeDisplayId",    null));
			_addTranslation       ("resource",  null,  null,  "valdazaStudioDisplayMode",      null,                new ValdazaAttrReplace("designTimeDisplayMode",  null));
			_addTranslation       ("resource",  null,  null,  "valdazaStudioApplyFilter",      null,                new ValdazaAttrReplace("designTimeApplyFilter",  null));
			_addTranslation       ("resource",  null,  null,  "valdazaStudioPreExec",          null,                new ValdazaAttrReplace("designTimePreExec",      null));
			_addTranslation       ("resource",  null,  null,  "defaultStudioGroup",        null,                new ValdazaAttrReplace("designDefaultGroup",     null));

			// Dictionary is not "resource", so this adds "dictionary##sgxstudiotype##" plus a key
			// for the null alias, which begins with "#".
			_addTranslation       ("dictionary",  null,  null,  "sgxstudiotype",           null,                new ValdazaAttrReplace("designTimeDictionaryType",     null));
			_addTranslation       ("dictionary",  null,  null,  "sgxstudiogridheight",     null,                new ValdazaAttrReplace("designTimeDictionaryGridHeight",    null));

			// End of resources
			_attributesDict.SetReadOnly ();
		}

		// ### Auxiliar Methods ############################################
		/**
      	 *  This method calculates the hashKey for the translation table.
      	 */
      	private static string _calculateHashKey(string elementType, string elementName, string  attrName, string  attrVal)
		{
            // Builds the key from four parts in a fixed order, so a value missing at one position
            // never runs into the next part.
            StringBuilder sb = new StringBuilder (100);

            // All parts are lowercased, so lookups ignore the case of type, name, attribute and
            // value; a null part adds nothing, e.g. ("style", null, "color", null) gives
            // "style##color##".
            if (elementType != null) elementType = elementType.ToLower ();
            if (elementName != null) elementName = elementName.ToLower ();
            if (attrName != null) attrName = attrName.ToLower ();
            if (attrVal != null) attrVal = attrVal.ToLower ();

			sb.Append (elementType);
			sb.Append ("#");
			sb.Append (elementName);
			sb.Append ("#");
			sb.Append (attrName);
			sb.Append ("#");
			sb.Append (attrVal);
			sb.Append ("#");

			return sb.ToString ();
		}

		/*
		* _addTranslation
		*
		* Main method to create the attributes translation.
		*/
		private static void  _addTranslation(string elementType, string  elementAlias, string elementName, string  attrName, string  attrVal, Object obj) 
		{
			// A resource entry ignores elementAlias and is stored under the eight type keys below,
			// all pointing to the same replacement object.
			if (elementType.Equals ("resource")) 
			{
                string styleHashKey     = _calculateHashKey ("style"     , elementName, attrName, attrVal);
                string dictionaryHashKey = _calculateHashKey ("dictionary", elementName, attrName, attrVal);
                string pageHashKey      = _calculateHashKey ("page"      , elementName, attrName, attrVal);
                string progHashKey      = _calculateHashKey ("prog"      , elementName, attrName, attrVal);
                string listHashKey      = _calculateHashKey ("list"      , elementName, attrName, attrVal);
                string layoutHashKey    = _calculateHashKey ("layout"    , elementName, attrName, attrVal);
                string menuHashKey      = _calculateHashKey ("menu"      , elementName, attrName, attrVal);
                string scriptHashKey    = _calculateHashKey ("script"    , elementName, attrName, attrVal);

				_attributesDict.Add (styleHashKey                     , obj);
				_attributesDict.Add (dictionaryHashKey                     , obj);
				_attributesDict.Add (pageHashKey                      , obj);
				_attributesDict.Add (progHashKey                      , obj);
				_attributesDict.Add (listHashKey                      , obj);
				_attributesDict.Add (layoutHashKey                    , obj);
				_attributesDict.Add (menuHashKey                      , obj);
				_attributesDict.Add (scriptHashKey                    , obj);
			} 
			else 
			{
                // Two keys are stored for one replacement, so either the element's local name or
                // its short alias finds it.
                string hashKey      = _calculateHashKey (elementType , elementName, attrName, attrVal);
                // With a null alias the key starts with "#", e.g. "##sgxstudiotype##".
                string hashKeyAlias = _calculateHashKey (elementAlias, elementName, attrName, attrVal);

				_attributesDict.Add (hashKey      , obj);
				_attributesDict.Add (hashKeyAlias , obj);
			}
		}

		/**
		 *  Add translation to the table.
		 */
		private static void  _addTranslation(string elementType, string elementName, string  attrName, string  attrVal, Object obj) 
		{
            // Adds the entry under elementType only.
            string hashKey = _calculateHashKey (elementType, elementName, attrName, attrVal);

			_attributesDict.Add (hashKey, obj);
		}

		/**
		 *  This method searches the translation table in order to convert the element and the attribute 
		 *  to the current version.
		 *  <br>
		 *  The hashKey for the translation table have 2 parts:
		 *  <p>
		 *  <ul>
		 *  <li> The element type.
		 *  <p>
		 *  <li> The attribute name.
		 *  <p>
		 *  </ul>
		 *  The table has 2 search levels:
		 *  <p>
		 *  Primary:   elementType(i.e: Table)     + attributeName (i.e: bgColor) + attributeVal(i.e: red)
		 *  <br>
		 *  Secondary: elementName(i.e: inMenuBar) + attributeName (i.e: bgColor) + attributeVal(i.e: red)
		 *  <p>
		 *  Both have the option to search exact value, or any value.
		 */
		private static void  _proceed(XmlElement element, string elementName, string attrName, string attrValue, string resourceType)
		{
			// Called once for each attribute of the element; it never changes anything but the
			// attribute it was given and the renamed one.
			ValdazaAttrReplace attr = null;

			// Without a value there is nothing to copy, so the attribute is removed before the
			// lookup.
			if (attrValue == null) 
			{
				element.RemoveAttribute (attrName);
			}

			string hashKey = null;

			// The lookup goes from most to least specific: element name and value, element name
			// only, value only, and finally the attribute name alone; the first match wins.
			hashKey = _calculateHashKey   (resourceType, elementName, attrName, attrValue);
			attr    = (ValdazaAttrReplace)_attributesDict[hashKey];

			/**
		   	 *  Primary search: elementType.attributeName
		    	 */
			if (attr == null) 
			{
				// Same element name, any value of this attribute.
				hashKey=_calculateHashKey (resourceType, elementName, attrName, null);
				attr = (ValdazaAttrReplace) _attributesDict[hashKey];
			}

			/**
		    	 *  Secondary search: elementName.attributeName
		    	 */
			if (attr == null) 
			{
				// Any element name, this exact value; e.g. layoutCell valign="center" is found
				// here as "layoutcell##valign#center#".
				hashKey=_calculateHashKey (resourceType, null, attrName, attrValue);
				attr    = (ValdazaAttrReplace) _attributesDict[hashKey];
			}

			if (attr == null) 
			{
				// Any element name, any value; e.g. styleElement textcolor="red" ends here at
				// "styleelement##textcolor##".
				hashKey=_calculateHashKey (resourceType, null, attrName, null);
				attr = (ValdazaAttrReplace) _attributesDict[hashKey];
			}

			// Attributes with no entry are left unchanged.
			if (attr == null) 
			{
				return;
			}

		    /**
		     *  Set the new value of the attribute.
		     */
		    string name  = (string) attr.Value;

			// A null replacement value keeps the current one, so textcolor="red" becomes
			// color="red".
			if (name == null) 
			{
				name = attrValue;
			}

		    // Null name: the attribute is dropped.
		    if (attr.Name == null) 
		    {
				element.RemoveAttribute (attrName);
			}
		    else if (attr.Name.Equals (attrName)) 
		    {
				element.SetAttribute (attrName, name);
			}
		    else 
		    {
			    // Renamed attributes are removed before the new one is set; the compare above is
			    // case-sensitive, so VALIGN on a styleElement is removed and set again as vAlign.
			    element.RemoveAttribute (attrName);
			    element.SetAttribute    (attr.Name, name);
		    }
		}

        /// <summary>
        /// This method converts the CSS styles
        /// </summary>
        internal static void  _convertStyleAtb (XmlElement element) 
		{
            // Turns an inline style into separate attributes so that _proceed can translate each
            // one.
            XmlAttribute atb = element.GetAttributeNode ("style");

            if (atb == null) return;

            string value = atb.Value;

            if (value == null) return;

            int pos = 0;

            // Walks the style text one semicolon-separated pair at a time; e.g. "color: red;
            // margin-left:4px" yields color="red" and margin-left="4px".
            while (pos < value.Length) 
            {
            	// Searches only from pos onwards, so earlier pairs are never read twice.
            	int end = value.IndexOf (";", pos);

				// The last pair may have no trailing semicolon; it then runs to the end of the
				// text.
				if (end == -1) end = value.Length;

				string array = VallaraString.SubString (value, pos, end);
				
				// Only the first colon splits key from value, so a value may contain further
				// colons.
				int pos2 = array.IndexOf (":");

				// A pair with no ':' (empty, blank or malformed) carries nothing to copy.
				if (pos2 == -1)
				{
					pos = end + 1;
					continue;
				}
				
				// Spaces around the colon and the semicolons are trimmed from both key and value.
				string key    = VallaraString.SubString (array, 0            , pos2).Trim ();
				string value0 = VallaraString.SubString (array, pos2 + 1                 ).Trim ();
				
				// A key given twice in the style ends up with its last value.
				element.SetAttribute (key, value0);
				
				pos = end + 1;
			}

			// The style attribute is dropped once its pairs have been copied to separate
			// attributes.
			element.RemoveAttribute ("style");
		}

		// ### Public Methods ##############################################
		/**
		 *  This method is called for each container element in the DOMTree.
		 */
		public void Convert(XmlElement element) 
		{
			// The local name is the type part of every key, and _proceed looks it up in lowercase.
			string type = element.LocalName;

			// The style is split first, so its pairs go through the translation as well;
			// "textcolor:red" ends up as color="red".
			if (type.Equals ("styleElement") || type.Equals ("element"))
			{
				_convertStyleAtb (element);
			}

            // Gest the element's name
            string       name = null;
			// The element name used in keys comes from "name", or from "id" when there is no
			// "name"; without either, only the lookups without a name can match.
			XmlAttribute atb0 = element.GetAttributeNode ("name");
			
			// An empty "name" attribute still counts as present, so "id" is not tried.
			if (atb0 == null)
            {
                atb0 = element.GetAttributeNode ("id");
            }
			
			if (atb0 != null) 
			{
				name = atb0.Value;
			}
			
            // The loop iterates over a clone because _proceed removes and adds attributes on the
            // element itself, which would change a live collection during the loop.
            foreach (XmlAttribute atb in element.Clone ().Attributes)
			{
				// Attributes that _proceed adds under a new name are not in the cloned list, so
				// they are not translated again in this call.
				_proceed (element, name, atb.Name, atb.Value, type);
			}
		}

	}
}
