/*
 * Presents one keyed object as a grid row whose columns are defined by its EaiGridDataSource
 * rather than by its own type. A cell read goes to the object found by the source's FindObject, or
 * to a cached sublist for collection properties, or to a computed-field delegate for names the
 * type lacks. A cell write sets the object's property by reflection, inside a committed Vallara
 * transaction for Vallara base objects. The type-descriptor members hand out the source's shared
 * columns, which route back to GetField and SetField.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Valdera.Kernel.Collections;
using System.Reflection;
using Valdera.Kernel.Meta;

namespace Eai.Shell.Winform
{
    public class EaiGridRow : ICustomTypeDescriptor, IEditableObject
    {
        protected EaiGridDataSource _ds;
        protected Hashtable _htSubLists;
        protected object[] _key;
        /// <summary>
        /// Filled only by the three-argument constructor and exposed through Data; GetField and
        /// SetField never read it.
        /// </summary>
        protected object _data;

        public EaiGridRow(EaiGridDataSource ds, object[] key)
        {
            _ds = ds;
            _key = key;
            _htSubLists = new Hashtable();
            _data = null;
        }

        public EaiGridRow(EaiGridDataSource ds, object data,object[] key)
        {
            _ds = ds;
            _key = key;
            _htSubLists = new Hashtable();
            _data = data;
        }

        public object Data
        {
            get { return _data; }
        }

        public object UnderlyingObject
        {
            // Looked up anew through the data source on every access, so each cell read sees the
            // current object for this key.
            get { return _ds.FindObject(_key); }
        }

        public object[] Key
        {
            get { return _key; }
        }

        public EaiGridDataSource DataSource
        {
            get { return _ds; }
        }

        public virtual object GetField(string propName)
        {
            PropertyInfo pi = _ds.ObjectType.GetProperty(propName);
            if (pi == null)
            {
                // Names the object type lacks go to the computed-field delegates, and an
                // unregistered name yields null.
                return _ds.ComputeField(this,propName);
            }
            if (typeof(VallaraCollection).IsAssignableFrom(pi.PropertyType))
            {
                // The sublist is built once per row and property, then reused on later reads.
                if (_htSubLists[propName] == null)
                {
                    _htSubLists[propName] = _ds.CreateSubList(this, pi);
                }
                return _htSubLists[propName];
            }
            else
            {
                object obj = UnderlyingObject;                
                // A key whose object is no longer found shows as an empty cell instead of
                // throwing.
                return obj == null ? null : pi.GetValue(obj, null);
            }
        }

        public virtual void SetField(string name, object value)
        {
            PropertyInfo pi = _ds.ObjectType.GetProperty(name);
            object obj = UnderlyingObject;                
            // Writes with no object, an unknown name or a read-only property are dropped without
            // error.
            if (obj != null && pi != null && pi.CanWrite)
            {
                if (obj is VallaraBaseObject)
                {
                    // If SetValue throws, Commit is skipped and the scope is disposed without
                    // committing.
                    using (VallaraTransactionScope ts = new VallaraTransactionScope(_ds.VallaraManager.VallaraMainManager))
                    {
                        pi.SetValue(obj, value, null);
                        ts.Commit();
                    }
                }
                else
                {
                    pi.SetValue(obj, value, null);
                }
            }
        }

        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            // Passing true bypasses this custom descriptor so these calls do not recurse back into
            // the row.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true); 
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();
            // Columns come from the data source, so every row of one source exposes the same
            // descriptors.
            PropertyDescriptorCollection propd = _ds.GetItemProperties(null);
            for (int i = 0; i < propd.Count; i++)
            {
                // With no filter every column is returned; otherwise a column must carry all the
                // given attributes.
                if (attributes == null || (propd[i].Attributes.Contains(attributes)))
                    coll.Add(propd[i]);
            }
            // The typed array relies on every descriptor being an EaiGridProperty, as all
            // descriptors built by the data source are.
            return new PropertyDescriptorCollection((PropertyDescriptor[])coll.ToArray(typeof(EaiGridProperty)));
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null); 
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returning the row makes binding pass it to EaiGridProperty, which casts its
            // component to EaiGridRow.
            return this;
        }

        #endregion

        #region IEditableObject Members

        /// <summary>
        /// Edits reach the object immediately through SetField, so begin, cancel and end have
        /// nothing to buffer or undo.
        /// </summary>
        public void BeginEdit()
        {
        }

        public void CancelEdit()
        {
        }

        public void EndEdit()
        {
        }
        #endregion


    }
}
