/*
 * Wraps a serializable model object so that it can act as a one-row ASP.NET data source and
 * describe its own schema to designers. The constructor stores the model and resolves its class
 * metadata through Interface, which caches what the model's factory returns. GetFields reflects
 * over the concrete subclass's properties, pairs each one with the same-named metadata property,
 * and refills a name-keyed table; GetPropertyDescriptor reads that table and builds it on first
 * use. Virtual hooks let subclasses restrict control enablement and visibility and the edit and
 * delete commands, all of which are allowed by default.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;


namespace Valdera.Kernel.DataBinding
{
    public abstract class VallaraDataBindingDTO : IEnumerable, IDataSourceViewSchema
    {
        /// <summary>
        /// Model object supplied at construction; it has no setter, so it is fixed for the
        /// wrapper's lifetime.
        /// </summary>
        private VallaraSerializableObject _modelDto;
        private VallaraClass _interface;
        /// <summary>
        /// Maps property name to VallaraDataSourceFieldSchema, filled only by GetFields.
        /// </summary>
        private Hashtable _properties = new Hashtable();

        #region constructeur
        protected VallaraDataBindingDTO(VallaraSerializableObject modelDto)
        {
            this._modelDto = modelDto;
            // Reading Interface here calls GetFactory on the model and caches the result.
            // GetChildren, GetFields and Name read the field directly, so they see this metadata
            // from construction on.
            this._interface = Interface;
        }
        #endregion

        #region propriete
        public VallaraSerializableObject ModelDto
        {
            get { return _modelDto; }
        }
        #endregion

        #region controls accessibility
        public virtual bool IsControlEnabled(System.Web.UI.Control control, bool isPrimaryKey)
        {
            //Par defaut tous les controles sont actifs
            return true;
        }

        public virtual bool IsControlVisible(System.Web.UI.Control control, bool isPrimaryKey)
        {
            //Par defaut tous les controles sont visibles
            return true;
        }
        #endregion

        #region owner commands authorization
        public virtual bool IsDeleteCommandValid
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsEditCommandValid
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region editable data
        /// <summary>
        /// Looks up a public property of the runtime subclass by exact name through reflection. An
        /// unknown name returns null, which callers cannot tell apart from a property whose value
        /// is null.
        /// </summary>
        public object GetFieldValue(string name)
        {
            PropertyInfo property = GetType().GetProperty(name);
            if (property != null)
            {
                return property.GetValue(this, null);
            }
            return null;
        }
        #endregion

        #region data schema
        public virtual VallaraDataSourceFieldSchema GetPropertyDescriptor(string name)
        {
            // The table is built lazily on the first lookup. If GetFields logged an exception and
            // left the table empty, the next call simply tries again.
            if (_properties.Count == 0)
                GetFields();
            // The Hashtable indexer returns null for a name with no matching property.
            return (VallaraDataSourceFieldSchema)_properties[name];
        }

        #endregion

        #region IDataSource Schema modèle

        [Browsable(false)]
        public VallaraClass Interface
        {
            get
            {
                if (_interface != null) return _interface;
                // Only a null cached value triggers the factory call, so a factory that returns
                // null is asked again on every read.
                _interface = _modelDto.GetFactory();
                return _interface;
            }
        }

        public IDataSourceViewSchema[] GetChildren()
        {
            return _interface != null ? _interface.GetChildren() : null;
        }

        /// <summary>
        /// Clears and rebuilds the table on every call, so later lookups reflect the latest
        /// metadata. The metadata property stays null when no interface was resolved or when no
        /// metadata property has the same name. Any exception is logged and null is returned, which
        /// can leave the table partly filled.
        /// </summary>
        public IDataSourceFieldSchema[] GetFields()
        {
            try
            {
                PropertyDescriptorCollection propertyList = TypeDescriptor.GetProperties(GetType());
                IDataSourceFieldSchema[] fields = new IDataSourceFieldSchema[propertyList.Count];
                int i = 0;
                VallaraProperty property;
                VallaraDataSourceFieldSchema schema;
                _properties.Clear();

                foreach (PropertyDescriptor descriptor in propertyList)
                {
                    property = null;
                    if (_interface != null)
                        property = _interface.GetPropertyByName(descriptor.Name);
                    fields[i] = new VallaraDataSourceFieldSchema(descriptor, property, null);
                    schema = (VallaraDataSourceFieldSchema)fields[i];
                    _properties.Add(schema.Name, schema);

                    i++;
                }
                return fields;
            }
            catch (Exception e)
            {
                VallaraLog.Exception(e);
                return null;
            }
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                // Falls back to the CLR type name when no metadata interface was resolved.
                return _interface != null ? _interface.Name : GetType().Name;
            }
        }
        #endregion

        #region data
        public IEnumerator GetEnumerator()
        {
            // Yields this instance exactly once, so a bound control sees a single row.
            yield return this;
        }
        #endregion
    }
}
