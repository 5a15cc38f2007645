/*
 * Adapts a kernel collection domain to the shared meta model. Values crossing the boundary are
 * wrapped in, or unwrapped from, VallaraAisInstanceCollection. The element domain is mapped
 * through the shared meta model on each read.
 */
using Sage.Shared.MetaModel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	internal class VallaraAisCollectionDomain : VallaraAisDomain, IMetaCollectionDomain
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraCollection.Domain _domain;

		internal VallaraAisCollectionDomain(VallaraSharedMeta metaModel, VallaraCollection.Domain domain)
			: base(domain)
		{
			_metaModel = metaModel;
			_domain = domain;
		}

		internal override object WrapValue(object val)
		{
			// Null passes through unchanged; any other value must be a VallaraCollection or the
			// cast throws.
			return null == val ? null : new VallaraAisInstanceCollection(_metaModel, (VallaraCollection)val);
		}

		internal override object UnwrapValue(object val)
		{
			return null == val ? null : ((VallaraAisInstanceCollection)val).Wrapped;
		}

		public IMetaDomain ElementDomain
		{
			get { return _metaModel.MapDomain(_domain.ElementDomain); }
		}
	}
}
