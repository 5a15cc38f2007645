/*
 * Presents a kernel property to the meta model, forwarding its flags and names and mapping its
 * domain through the shared meta model on each read.
 */
using Sage.Shared.MetaModel;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	internal class VallaraAisProperty : IMetaProperty
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraProperty _property;

		internal VallaraAisProperty(VallaraSharedMeta metaModel, VallaraProperty property)
		{
			_metaModel = metaModel;
			_property = property;
		}

		internal VallaraProperty Property
		{
			get { return _property; }
		}

		public bool IsReadOnly
		{
			get { return _property.IsReadOnly; }
		}

		public bool IsPrimaryIdentity
		{
			// Primary identity means membership in the primary key.
			get { return _property.BelongsToPrimaryKey; }
		}

		public IMetaDomain Domain
		{
			get { return _metaModel.MapDomain(_property.Domain); }
		}

		public bool IsRequired
		{
			// A read-only property is never reported as required, even if it is mandatory for
			// editing.
			get { return _property.IsEditMandatory && !_property.IsReadOnly; }
		}

		public bool IsCompositionLink
		{
			get { return _property.IsVitalRelationship; }
		}

		public string DisplayName
		{
			get { return _property.DisplayName; }
		}

		public string Name
		{
			get { return _property.Name; }
		}
	}
}
