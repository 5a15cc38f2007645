/*
 * Upgrades XML definition elements from an older attribute layout by removing, renaming or
 * rewriting attributes. A static table, filled on first construction and then made read-only, maps
 * lowercase keys built from element type, element name, attribute name and value to
 * ValdazaAttrReplace rules. Convert first splits a style attribute on style elements into separate
 * attributes. It then sends each attribute through _proceed, which looks up the rule from the most
 * to the least specific key and applies it.
 */
namespace Valdaza.Kernel.Core.Converter
{
	using System.Xml;
	using System.Text;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.CoreInterface;

	/// <summary>
	/// A rule applied to a matched attribute. A null Name removes the attribute, a different Name
	/// renames it, and a null Value keeps the attribute's current value.
	/// </summary>
	public class ValdazaAttrReplace
	{
		string _newAttributeName;
		object _newAttributeValue;

		public ValdazaAttrReplace(string newAttributeName, object newAttributeValue)
		{
			_newAttributeName  = newAttributeName;
			_newAttributeValue = newAttributeValue;
		}

		public string Name
		{
			get
			{
				return _newAttributeName;
			}
		}

		public object Value
		{
			get
			{
				return _newAttributeValue;
			}
		}
	}

	public class ValdazaConverterV1toV2 : XmlConversionHandler
	{
		/// <summary>
		/// Shared by every instance; it is built when the first converter is created and is
		/// read-only afterwards.
		/// </summary>
		static VallaraHashtable _attributesDict;

		public ValdazaConverterV1toV2()
		{
			if (_attributesDict == null)
				_fillAttributesDictionary();
		}

		private void _fillAttributesDictionary()
		{
			_attributesDict = new VallaraHashtable();

			//entry
			_addTranslation("entry", null, "Value", null, new ValdazaAttrReplace("value", null));

			//layoutCell
			_addTranslation("layoutCell", "cell", null,"valign", "center", new ValdazaAttrReplace("valign", "middle"));
			// A rule with a null name deletes the attribute whatever its value.
			_addTranslation("layoutCell", "cell", null,"bordercolor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutCell", "cell", null,"borderDarkColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutCell", "cell", null,"borderLightColor", null, new ValdazaAttrReplace(null, null));
			// The value "any" is matched as literal text, because _proceed looks up the
			// attribute's actual value, lowercased.
			_addTranslation("layoutCell", "cell", null, "align", "any", new ValdazaAttrReplace("align", "left"));
			
			//layoutTable
			_addTranslation("layoutTable", "table", null,"bordercolor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null,"borderDarkColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null,"borderLightColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null, "align", "any", new ValdazaAttrReplace("align", "left"));
			
			//styleElement
			_addTranslation("styleElement", "element", "table", "cellpadding", null, new ValdazaAttrReplace(null, null));
			// Keys are lowercased, so font-underline="False" also matches and becomes none.
			_addTranslation("styleElement", "element", null, "font-underline", 			"false", new ValdazaAttrReplace("font-underline", "none"));
			_addTranslation("styleElement", "element", null, "font-underline", 			"true", new ValdazaAttrReplace("font-underline", "underline"));
			_addTranslation("styleElement", "element", null, "size", null, new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "underline", 	"none", 	new ValdazaAttrReplace("font-underline", "none"));
			_addTranslation("styleElement", "element", null, "xalign", 		"middle", new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "cellspacing", null, new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "cellpadding", null, new ValdazaAttrReplace("padding", null));
			_addTranslation("styleElement", "element", null, "leftmargin", 	null, new ValdazaAttrReplace("margin-left", null));
			_addTranslation("styleElement", "element", null, "rightmargin", null, new ValdazaAttrReplace("margin-right", null));
			_addTranslation("styleElement", "element", null, "topmargin", 	null, new ValdazaAttrReplace("margin-top", null));
			_addTranslation("styleElement", "element", null, "bottommargin",null, new ValdazaAttrReplace("margin-bottom", null));
			_addTranslation("styleElement", "element", null, "textcolor", 	null, new ValdazaAttrReplace("color", null));
			_addTranslation("styleElement", "element", null, "cellpading",	null, new ValdazaAttrReplace("padding", null));
			_addTranslation("styleElement", "element", null, "hright",	null, new ValdazaAttrReplace("height", null));
			// An align of absbottom becomes vAlign="bottom". No null-value align rule exists for
			// styleElement, so other align values match only the literal "any" rule.
			_addTranslation("styleElement", "element", null, "align",		"absbottom", new ValdazaAttrReplace("vAlign", "bottom"));
			_addTranslation("styleElement", "element", null, "valign",	null, new ValdazaAttrReplace("vAlign", null));
			_addTranslation("styleElement", "element", null, "align",		"any", new ValdazaAttrReplace("align", "left"));
			//cellspacing, cellpadding are removed -> are only for table
			//we can have align="center" valign="middle" for DIV and SPAN
			
			//image
			_addTranslation("image", null, "align", "absbottom", new ValdazaAttrReplace("valign", "bottom"));

			//entry
			_addTranslation("entry", null, "convertMode", null, new ValdazaAttrReplace(null, null));

			//resource
			_addTranslation("resource", null, null, "sgxstudiohidden", null, new ValdazaAttrReplace("designTimeHidden", null));
			_addTranslation("resource", null, null, "designTimeVisibility", null, new ValdazaAttrReplace("designTimeHidden", null));
			_addTranslation("resource", null, null, "sgxstudiodisplayid", null, new ValdazaAttrReplace("designTimeDisplayId", null));
			_addTranslation("resource", null, null, "valdazaStudioDisplayMode", null, new ValdazaAttrReplace("designTimeDisplayMode", null));
			_addTranslation("resource", null, null, "valdazaStudioApplyFilter", null, new ValdazaAttrReplace("designTimeApplyFilter", null));
			_addTranslation("resource", null, null, "valdazaStudioPreExec", null, new ValdazaAttrReplace("designTimePreExec", null));
			_addTranslation("resource", null, null, "defaultStudioGroup", null, new ValdazaAttrReplace("designDefaultGroup", null));

			//dictionary
			_addTranslation("dictionary", null, null, "sgxstudiotype", null, new ValdazaAttrReplace("designTimeDictionaryType", null));
			_addTranslation("dictionary", null, null, "sgxstudiogridheight", null, new ValdazaAttrReplace("designTimeDictionaryGridHeight", null));

			_attributesDict.SetReadOnly();
		}

		private static string _calculateHashKey(string elementType, string elementName, string attrName, string attrVal)
		{
			// Builds type#name#attribute#value# from lowercased parts, where a null part adds
			// nothing: ("layoutCell", null, "valign", "center") gives
			// "layoutcell##valign#center#".
			StringBuilder sb = new StringBuilder(100);

			if (elementType != null)
				elementType = elementType.ToLower();
			if (elementName != null)
				elementName = elementName.ToLower();
			if (attrName != null)
				attrName = attrName.ToLower();
			if (attrVal != null)
				attrVal = attrVal.ToLower();
			sb.Append(elementType);
			sb.Append("#");
			sb.Append(elementName);
			sb.Append("#");
			sb.Append(attrName);
			sb.Append("#");
			sb.Append(attrVal);
			sb.Append("#");

			return sb.ToString();
		}

		private static void _addTranslation(string elementType, string elementAlias, string elementName, string attrName, string attrVal, object obj)
		{
			// A resource rule ignores the alias and is added once under each of the eight type
			// keys below.
			if (elementType.Equals("resource"))
			{
				//This is a resource, we need to add multiple entry for each resource type
				_attributesDict.Add(_calculateHashKey("style", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("dictionary", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("page", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("prog", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("list", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("layout", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("menu", elementName, attrName, attrVal), obj);
				_attributesDict.Add(_calculateHashKey("script", elementName, attrName, attrVal), obj);
				return;
			}

			_attributesDict.Add(_calculateHashKey(elementType, elementName, attrName, attrVal), obj);
			_attributesDict.Add(_calculateHashKey(elementAlias, elementName, attrName, attrVal), obj);
		}

		private static void _addTranslation(string elementType, string elementName, string attrName, string attrVal, object obj)
		{
			_attributesDict.Add(_calculateHashKey(elementType, elementName, attrName, attrVal), obj);
		}


		private static void _proceed(XmlElement element, string elementName, string attrName, string attrValue, string resourceType)
		{
			ValdazaAttrReplace att = null;
			// A null value removes the attribute before the lookup runs.
			if (attrValue == null)
				element.RemoveAttribute(attrName);
			
			string key = null;
			
			// The lookup tries name and value, then name only, then value only, then the attribute
			// alone, and the first hit wins. For a styleElement named table with cellpadding="4",
			// the second key matches and the attribute is removed; for any other name, the fourth
			// key renames it to padding="4".
			key = _calculateHashKey(resourceType, elementName, attrName, attrValue);
			att = (ValdazaAttrReplace)_attributesDict[key];

			if (att == null)
			{
				key = _calculateHashKey(resourceType, elementName, attrName, null);
				att = (ValdazaAttrReplace)_attributesDict[key];
			}
			if (att == null)
			{
				key = _calculateHashKey(resourceType, null, attrName, attrValue);
				att = (ValdazaAttrReplace)_attributesDict[key];
			}
			if (att == null)
			{
				key = _calculateHashKey(resourceType, null, attrName, null);
				att = (ValdazaAttrReplace)_attributesDict[key];
			}
				
			if (att == null)
				return;
				
			string newVal = (string)att.Value;
			if (newVal == null)  //If none we use the current value as new value
				newVal = attrValue;

			//It's possible to destroy an attribute by booking a null reference
			if (att.Name == null)
			{
				element.RemoveAttribute(attrName);
				return;
			}

			// Names are compared case-sensitively, so a rule that only changes case, such as Value
			// to value, goes through the rename branch.
			if (att.Name.Equals(attrName))
				element.SetAttribute(attrName, newVal);
			else
			{
				//It's possible to rename an attribute
				element.RemoveAttribute(attrName);
				// SetAttribute replaces any attribute that already has the new name.
				element.SetAttribute(att.Name, newVal);
			}
		}

		//This function transform all the style element attribute from a 
		//single line to add attribute to the style element.
		//The style element has multiple attributes that can be set
		//<style name="MyElem" style="color:red; border:#F3E"/> 
		//is equal to
		//<style name="MyElem" color="red" border="#F3E"/>
		internal static void _convertStyleAtb(XmlElement element)
		{
			XmlAttribute sty = element.GetAttributeNode("style");
			if (sty == null)
				return;
			string styVal =sty.Value;
			if (styVal == null)
				return;

			int index = 0;
			// Each pass handles the text up to the next ';' or the end, then moves past it. A
			// trailing ';' ends the loop, and an empty piece sets nothing.
			while (index < styVal.Length)
			{
				int newPos = styVal.IndexOf(";", index);
				if (newPos == -1)
					newPos = styVal.Length;
				// Each "name:value" piece becomes its own attribute. A piece without ":" gives pos
				// -1 and an empty name, so it is skipped.
				string subStyle = VallaraString.SubString(styVal, index, newPos);
				int pos = subStyle.IndexOf(":");
				string style01 = pos < 0 ? "" : VallaraString.SubString(subStyle, 0, pos).Trim();
				string style02 = VallaraString.SubString(subStyle, pos + 1).Trim();
				if (style01.Length > 0)
					element.SetAttribute(style01, style02);
				index = newPos + 1;
			}
			// The style attribute is removed even if no piece produced an attribute.
			element.RemoveAttribute("style");
		}

		public void Convert(XmlElement element)
		{
			string elementType = element.LocalName;

			// Style expansion runs first, so the attributes it creates also pass through the rules
			// below.
			if (elementType.Equals("styleElement") || elementType.Equals("element"))
				_convertStyleAtb(element);

			string elementName = null;
			// The element name used in lookups comes from name, or from id when name is absent.
			// Without either, only rules with no element name can match.
			XmlAttribute attr = element.GetAttributeNode("name");
			if (attr == null)
				attr = element.GetAttributeNode("id");
			if (attr != null)
				elementName = attr.Value;

			// Enumerates a clone's attributes because _proceed removes and adds attributes on the
			// element itself. The lookup type is the element's local name, so resource rules apply
			// to elements named style, page and the other listed types.
			foreach (XmlAttribute clone in element.Clone().Attributes)
				_proceed(element, elementName, clone.Name, clone.Value, elementType);
		}
	}
} // End of Valdaza.Kernel.Core.Converter
