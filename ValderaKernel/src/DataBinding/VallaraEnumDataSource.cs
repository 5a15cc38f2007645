/*
 * Builds value and text pairs for selection controls from an enum or boolean type. Each item's
 * text comes from the enum label domain and falls back to ToString. A nullable source starts with
 * an empty-string item, so index 0 is the blank choice. RemoveEnum and FindIndex match items with
 * VallaraCore.AreEqual.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.DataBinding
{
    public class VallaraEnumDataSourceItem
    {
        private object _value = null;
        private string _text = null;

        public object Value
        {
            get
            {
                return _value;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public VallaraEnumDataSourceItem(object value, string text)
        {
            _value = value;
            _text = text;
        }
        public VallaraEnumDataSourceItem(object value)
        {
            _value = value;

			// Only enum values get a domain label; a label of a single space is turned into empty
			// text.
			Enum optionEnum = value as Enum;			
            if (optionEnum != null)
                _text = VallaraCSharpEnum.Domain.GetEnumLabel(optionEnum);

            if (_text == " ")
                _text = "";

            // With no label, the text is the value's ToString, or "" for null. The empty-string
            // entry added for nullable sources therefore shows as "".
            if (_text == null)
                _text = value != null ? value.ToString() : "";
        }
    }

    public class VallaraEnumDataSource : List<VallaraEnumDataSourceItem>
    {
        public VallaraEnumDataSource ()
            :base ()
        {}

        public VallaraEnumDataSource (Type enumType)
            :this(enumType, false)
        {}

        public VallaraEnumDataSource(Type enumType, bool nullable)
            :this()
        {
            if (nullable || VallaraType.IsNullable(enumType))
                AddEnum(string.Empty);

			// Types that are neither enum nor bool produce at most the leading empty entry.
			if (VallaraType.IsEnum(enumType))
			{
				IList values = VallaraCSharpEnum.GetValues(enumType);
				foreach (object o in values)
				{
					AddEnum(o);
				}
			}
			else if (VallaraType.IsBool(enumType))
			{
				this.Add(new VallaraEnumDataSourceItem(VallaraBoolean.True, VallaraBoolean.ToLocalizedTrueFalseString(true)));
				this.Add(new VallaraEnumDataSourceItem(VallaraBoolean.False, VallaraBoolean.ToLocalizedTrueFalseString(false)));
			}
        }

        public void AddEnum(object value)
        {
           this.Add(new VallaraEnumDataSourceItem(value));
        }

        public bool RemoveEnum(object value)
        {
            // Returns true only when exactly one item was removed. If duplicates match, all of
            // them are removed but false is returned.
            return this.RemoveAll (delegate (VallaraEnumDataSourceItem item) { return VallaraCore.AreEqual(item.Value, value); }) == 1;
        }

        public int FindIndex(object value)
        {
            // Returns the index of the first matching item, or -1 when none match.
            return this.FindIndex(delegate(VallaraEnumDataSourceItem item) { return VallaraCore.AreEqual(item.Value, value); });
        }
    }
}
