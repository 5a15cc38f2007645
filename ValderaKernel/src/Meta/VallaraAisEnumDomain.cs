using System;
using Sage.Shared.MetaModel;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	// If an enum has a value of "" for one of its values, we want to represent
	// this to AIS as a space rather than an empty string.
	// This is because we have an assumption in the AIS client: if the value of
	// an enum is empty, we want to treat it as the equivalent of NULL.
	// An empty string is converted to a space on the way into AIS,
	// and a space back to an empty string on the way out.
	internal class VallaraAisEnumDomain : VallaraAisDomain, IMetaEnumDomain
	{
		private const string _emptyValue = " ";
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraEnum.Domain _domain;

		internal VallaraAisEnumDomain(VallaraSharedMeta metaModel, VallaraEnum.Domain domain)
			: base(domain)
		{
			_metaModel = metaModel;
			_domain = domain;
		}

		// used for comparing wrapped enum values.
		public override bool AreValuesEqual(object val1, object val2)
		{
			if (val1 == val2)
				return true;
			// Reference equality has already matched two nulls, so one null here means the values
			// differ.
			if (null == val1 || null == val2)
			{
				return false;
			}

			VallaraAisEnumValue aisEnum1 = val1 as VallaraAisEnumValue;
			VallaraAisEnumValue aisEnum2 = val2 as VallaraAisEnumValue;
			if (null != aisEnum1 && null != aisEnum2)
			{
				return _domain.AreValuesEqual(aisEnum1.InternalEnum, aisEnum2.InternalEnum);
			}

			// Values that are not both VallaraAisEnumValue are never equal, even if their raw values
			// match.
			return false;
		}

		public override object ConvertValue(object val)
		{
			// A null converts to the domain default, so the result is never a wrapper around a
			// missing input value.
			val = null == val ? _domain.DefaultValue : base.ConvertValue(val);
			return new VallaraAisEnumValue(val as VallaraEnum);
		}

		internal override object WrapValue(object val)
		{
			// An empty string becomes a space after the SQL conversion, so "" never reaches the
			// client as empty.
			val = _domain.ToSqlValue(val);
			return "".Equals(val) ? _emptyValue : val;
		}

		internal override object UnwrapValue(object val)
		{
			// The reverse step: a space turns back into "" before conversion, whether it comes
			// bare or via IMetaEnumValue.
			val = _emptyValue.Equals(val) ? "" : val;
			if (val is IMetaEnumValue)
			{
				return _domain.ConvertValue(((IMetaEnumValue)val).Value);
			}

			return _domain.ConvertValue(val);
		}

		public System.Collections.ICollection Values
		{
			get
			{
				return new VallaraAisEnumValueCollection(_metaModel, _domain.Values);
			}
		}
	}


	public class VallaraAisEnumValue : IMetaEnumValue
	{
		private readonly VallaraEnum _enum;
		internal VallaraAisEnumValue(VallaraEnum en)
		{
			_enum = en;
		}

		internal VallaraEnum InternalEnum
		{
			get { return _enum; }
		}

		public string Description
		{
			get { return _enum.ToString(); }
		}

		public object Value
		{
			get { return _enum.SqlValue; }
		}
	}
}
