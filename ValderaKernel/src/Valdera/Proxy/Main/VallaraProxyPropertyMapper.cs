using System.Data.Common;
using Valdera.Kernel;
using Valdera.Kernel.Meta;

namespace Valdera.Proxy.Main
{
    /// <summary>
    /// Abstract base for property mappers over proxied domain objects; it adds nothing to
    /// VallaraPropertyMapper and only passes the domain through.
    /// </summary>
    public abstract class VallaraProxyPropertyMapper: VallaraPropertyMapper
	{
		#region Constructor...

        public VallaraProxyPropertyMapper(VallaraDomain domain)
			: base(domain)
		{
		}

		#endregion
	}
}
