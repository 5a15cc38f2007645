/*
 * Wraps a standard PropertyDescriptor so a property grid shows labels localized through the owning
 * VallaraClass, and can be forced read-only. Value operations pass straight to the wrapped
 * descriptor. The name-and-attributes constructor leaves the wrapped descriptor unset until
 * BaseDescriptor is assigned. Until then DisplayName returns null and IsReadOnly reports true.
 * Members that read the wrapped descriptor without a null check need it to be set before they are
 * used.
 */
using System;
using System.ComponentModel;
using Valdera.Kernel.Core;
using Sage.Shared.Core;

namespace Valdera.Kernel.Meta
{
	public class VallaraPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor _basePropertyDescriptor;
		private VallaraClass _clas;
		private bool _forceReadOnlyFlag;
		public VallaraPropertyDescriptor(VallaraClass clas, string name, System.Attribute[] attrs, bool forceReadOnlyFlag) : base(name,attrs)
		{
			_clas = clas;
			_forceReadOnlyFlag = forceReadOnlyFlag;
		}

		public VallaraPropertyDescriptor(VallaraClass clas, PropertyDescriptor baseDescriptor, bool forceReadOnlyFlag) : base(baseDescriptor)
		{
			_basePropertyDescriptor = baseDescriptor;
			_clas = clas;
			_forceReadOnlyFlag = forceReadOnlyFlag;
		}

		/// <summary>
		/// Only a DynamicReadOnlyAttribute on the wrapped descriptor counts. With no such
		/// attribute, or one that is not dynamic, the result is false. Otherwise the attribute
		/// decides from the property name and the owner object.
		/// </summary>
		public static bool NeedToForceReadOnlyStatus(PropertyDescriptor baseDescriptor, object propertyOwner)
		{
			DynamicReadOnlyAttribute attrib =
				(DynamicReadOnlyAttribute)baseDescriptor.Attributes[typeof(DynamicReadOnlyAttribute)];
			
			if (attrib != null && attrib.IsDynamic)
				return attrib.IsReadOnly(baseDescriptor.Name, propertyOwner);
			else
				return false;
		}

		/// <summary>
		/// Write-only; this is how a descriptor built from a name and attributes gets its wrapped
		/// descriptor.
		/// </summary>
		public PropertyDescriptor BaseDescriptor
		{
			set
			{
				_basePropertyDescriptor = value;
			}
		}

		public override string DisplayName
		{
			get{ 
				try
				{
					if (_basePropertyDescriptor == null) 
						return null; 
					string displayName = _basePropertyDescriptor.DisplayName;
					// The unlocalized display name is the lookup key, and a null lookup keeps the
					// original text: "Total" with no entry stays "Total".
					string realName = _clas.GetLocalizedString(displayName);
					if(realName != null) displayName = realName;
					return displayName;
				}
				catch(Exception ex)
				{
					throw new VallaraException(ex, "fail to localized grid name");
				}
			}
		}

		public override string Category
		{
			get
			{
				try
				{
					string category = _basePropertyDescriptor.Category;
					string realCategory = _clas.GetLocalizedString(category);
					if(realCategory != null) category = realCategory;
					return category;
				}
				catch(Exception ex)
				{
					throw new VallaraException(ex, "fail to localized grid category");
				}
			}
		}

		public override string Description
		{
			get
			{
				try
				{
					string description = _basePropertyDescriptor.Description;
					// The key is the display name plus "Description", not the base description
					// text: display name "Total" looks up "TotalDescription". On null the base
					// description is kept.
					string realDescription = _clas.GetLocalizedString(_basePropertyDescriptor.DisplayName + "Description");
					if(realDescription != null) description = realDescription;
					return description;
				}
				catch(Exception ex)
				{
					throw new VallaraException(ex, "fail to localized grid desc");
				}
			}
		}

		public override System.Type ComponentType
		{
			get{ return _basePropertyDescriptor.ComponentType; }
		}

		public override bool IsReadOnly
		{
			// Read-only if any of three holds: no wrapped descriptor, the wrapped one is
			// read-only, or the forced flag is set.
			get{ return _basePropertyDescriptor == null || _basePropertyDescriptor.IsReadOnly || _forceReadOnlyFlag; }
		}

		/// <summary>
		/// Can change after construction; it affects both IsReadOnly and GetEditor.
		/// </summary>
		internal void ForceReadOnlyFlag(bool forceReadOnlyFlag)
		{
			_forceReadOnlyFlag = forceReadOnlyFlag;
		}

		public override object GetEditor(System.Type editorBaseType)
		{
			// A forced read-only property gets no editor, whatever the wrapped descriptor would
			// supply.
			if (_forceReadOnlyFlag)
				return null;
			else
				return _basePropertyDescriptor.GetEditor(editorBaseType);
		}

		public override System.Type PropertyType
		{
			get
			{
				return _basePropertyDescriptor.PropertyType;
			}
		}

		public override bool CanResetValue(object component)
		{
			return _basePropertyDescriptor.CanResetValue(component);
		}
		public override object GetValue(object component)
		{
			return _basePropertyDescriptor.GetValue(component);
		}

		public override void ResetValue(object component)
		{
			_basePropertyDescriptor.ResetValue(component);
		}

		public override void SetValue(object component, object val)
		{
			_basePropertyDescriptor.SetValue(component, val);
		}
		public override bool ShouldSerializeValue(object component)
		{
			return _basePropertyDescriptor.ShouldSerializeValue(component);
		}
	}
}
