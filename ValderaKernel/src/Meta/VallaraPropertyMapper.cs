/*
 * Abstract base that reads and writes a property's value on an instance. It keeps the domain
 * passed at construction, exposed as SqlDomain.
 */
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public abstract class VallaraPropertyMapper
	{
		private VallaraDomain _sqlDomain;

		public VallaraPropertyMapper(VallaraDomain domain)
		{
			_sqlDomain = domain;
		}

		public VallaraDomain SqlDomain
		{
			get{ return _sqlDomain; }
		}

		public abstract object GetPropertyValue(VallaraBaseObject instance,
												VallaraProperty property);

		public abstract void SetPropertyValue(	VallaraBaseObject instance,
												VallaraProperty property,
												object val);
	}
}
