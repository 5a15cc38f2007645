using System;
using Sage.Shared.MetaModel;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A kernel domain seen as a shared meta model domain. Values cross over unchanged unless a
	/// subclass wraps them (instances, collections, enums).
	/// </summary>
	internal class VallaraAisDomain : IMetaDomain
	{
		private readonly VallaraDomain _domain;

		internal VallaraAisDomain(VallaraDomain domain)
		{
			_domain = domain;
		}

		/// <summary>
		/// Kernel value to shared meta model value.
		/// </summary>
		internal virtual object WrapValue(object val)
		{
			return val;
		}

		/// <summary>
		/// Shared meta model value to kernel value.
		/// </summary>
		internal virtual object UnwrapValue(object val)
		{
			return val;
		}

		public string Name
		{
			get { return _domain.Name; }
		}

		public string DisplayName
		{
			get { return _domain.DisplayName; }
		}

		public Type Type
		{
			get { return _domain.Type; }
		}

		/// <summary>
		/// Only text domains have a length; 0 for the others.
		/// </summary>
		public int MaxLength
		{
			get { return _domain is VallaraString.Domain ? _domain.EditMaxLength : 0; }
		}

		public object DefaultValue
		{
			get { return WrapValue(_domain.DefaultValue); }
		}

		public virtual bool AreValuesEqual(object val1, object val2)
		{
			return _domain.AreValuesEqual(UnwrapValue(val1), UnwrapValue(val2));
		}

		public virtual object ConvertValue(object val)
		{
			return _domain.ConvertValue(val);
		}

		public string SoapFormat(object val)
		{
			return _domain.Serialize(UnwrapValue(val));
		}

		public object SoapParse(string str)
		{
			return WrapValue(_domain.Deserialize(str));
		}
	}
}
