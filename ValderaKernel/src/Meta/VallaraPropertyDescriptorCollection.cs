/*
 * A property descriptor collection whose Find also resolves one level of nested names, written
 * with '.' or '_'.
 */
using System.ComponentModel;

namespace Valdera.Kernel.Meta
{
	public class VallaraPropertyDescriptorCollection : PropertyDescriptorCollection
	{
		public VallaraPropertyDescriptorCollection(
			PropertyDescriptor[] properties
			)
			:
			base(properties)
		{
		}

		public VallaraPropertyDescriptorCollection(
			PropertyDescriptor[] properties,
			bool readOnly
			)
			:
			base(properties, readOnly)
		{
		}

		public override PropertyDescriptor Find(string name, bool ignoreCase)
		{
			// Underscores count as separators too, so 'Customer_Name' and 'Customer.Name' both
			// split at the first separator into path 'Customer' and name 'Name'. The remainder is
			// passed to the child class's own Find.
			name = name.Replace("_", ".");
			int hlevel = name.IndexOf(".");
			if (hlevel >= 0)
			{
				string path = name.Substring(0, hlevel);
				name = name.Substring(hlevel + 1);
				PropertyDescriptor desc = base.Find(path, ignoreCase);
				if (desc == null)
					return null;
				// The path property's type must map to a VallaraClass. For a factory, a throwaway
				// instance with no main manager is created so that GetProperties can describe it.
				VallaraClass cls = (VallaraClass) VallaraDomain.ForType(desc.PropertyType);
				// Create a typed dummy instance to find the property
				object src = null;
				VallaraBaseObject.Factory factory = cls as VallaraBaseObject.Factory;
				if (factory != null)
				    src = factory.NewInstance((VallaraMainManager)null);
			    PropertyDescriptorCollection clsDescs = cls.GetProperties(src);
				PropertyDescriptor subDesc = clsDescs.Find(name, ignoreCase);
				// The child descriptor reads the path property from the component, then reads the
				// found property from that value.
				return new VallaraChildDescriptor(subDesc, desc);
			}
			else
				return base.Find(name, ignoreCase);
		}
	}
}
