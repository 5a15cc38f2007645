/*
 * Describes one grid column to WinForms data binding, mapping a property name onto
 * EaiGridRow.GetField and SetField. The row decides whether the name is a real property, a sublist
 * or a computed field. Read-only state and value type come from reflection on the component type,
 * with fallbacks when no such property exists.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Eai.Shell.Winform
{
    public class EaiGridProperty : PropertyDescriptor
    {
        private string _name;
        private Type _objType;
        
        public EaiGridProperty(Type objType, string name)
            : base(name, null)
        {
            _name = name;
            _objType = objType;
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }


        public override Type ComponentType
        {
            get { return _objType; }
        }

        public PropertyInfo PropertyInfo
        {
            get { return _objType.GetProperty(_name); }
        }

        /// <summary>
        /// The component is always treated as an EaiGridRow; the row's GetPropertyOwner returns the
        /// row itself, so binding passes rows here.
        /// </summary>
        public override object GetValue(object component)
        {
            return ((EaiGridRow)component).GetField(_name);
        }

        public override void SetValue(object component, object value)
        {
            ((EaiGridRow)component).SetField(_name, value);
        }

        public override bool IsReadOnly
        {
            get 
            {
                PropertyInfo pi = _objType.GetProperty(_name);
                // Names with no reflected property, such as computed fields, are read-only.
                if (pi == null) return true;
                else return !pi.CanWrite;
            }
        }

        public override Type PropertyType
        {
            get 
            {
                PropertyInfo pi = _objType.GetProperty(_name);
                // Without a real property the component type stands in as the value type, which is
                // how computed columns declare their type.
                if (pi == null) return _objType;
                else return pi.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
