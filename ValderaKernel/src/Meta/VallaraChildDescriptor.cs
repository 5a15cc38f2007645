/*
 * A property descriptor for a nested property. _subDesc reads an intermediate object from the
 * component, and every value operation is then applied by _propertyDesc to that object. The name,
 * display texts, types and read-only state all come from _propertyDesc. When the intermediate
 * object is null, reads return null or false, and writes and resets do nothing.
 */
using System.ComponentModel;

namespace Valdera.Kernel.Meta
{
	public class VallaraChildDescriptor : PropertyDescriptor
	{
	    private PropertyDescriptor _subDesc = null;
	    private PropertyDescriptor _propertyDesc = null;
        
		public VallaraChildDescriptor(
			PropertyDescriptor propertyDesc,
			PropertyDescriptor subDesc
			)
			:
			base(propertyDesc.Name, null)
		{
			_propertyDesc = propertyDesc;
			_subDesc = subDesc;
		}

		public override string DisplayName
		{
			get { return _propertyDesc.DisplayName; }
		}

		public override string Category
		{
			get { return _propertyDesc.Category; }
		}

		public override string Description
		{
			get { return _propertyDesc.Description; }
		}

		public override System.Type ComponentType
		{
			get { return _propertyDesc.ComponentType; }
		}

		public override bool IsReadOnly
		{
			get { return _propertyDesc.IsReadOnly; }
		}

		public override System.Type PropertyType
		{
			get { return _propertyDesc.PropertyType; }
		}

		public override bool CanResetValue(object component)
		{
			object instance = _findInstance(component);
			if (instance == null)
				return false;
			return _propertyDesc.CanResetValue(instance);
		}

		public override object GetValue(object component)
		{
			object instance = _findInstance(component);
			if (instance == null) return null;
			return _propertyDesc.GetValue(instance);
		}

		public override void ResetValue(object component)
		{
			object instance = _findInstance(component);
			if (instance == null) return;
			_propertyDesc.ResetValue(instance);
		}

		public override void SetValue(object component, object val)
		{
			object instance = _findInstance(component);
			if (instance == null) return;
			_propertyDesc.SetValue(instance, val);
		}

		public override bool ShouldSerializeValue(object component)
		{
			object instance = _findInstance(component);
			if (instance == null)
				return false;
			return _propertyDesc.ShouldSerializeValue(instance);
		}

		/// <summary>
		/// Each value operation calls this, so the intermediate object is read again every time
		/// rather than cached.
		/// </summary>
		private object _findInstance(object source)
		{
			return _subDesc.GetValue(source);
		}
	}
}
