/*
 * Wraps a business object so ASP.NET controls can bind to it and read its schema. An instance
 * points either at a loaded VallaraTransactable or at a slot in a VallaraCollection. The
 * Transactable getter turns that slot into the object on first read, while PrimaryKey can read
 * keys from a raw PrinoraMarker in the slot without loading the row. Opening a transaction scope
 * sets the shared _context and replaces the bound object with one that is created or selected.
 * Posted values go through FillBusinessObject, which resolves each dotted key to a target object
 * and property, converts the value against the property's domain with GetTypedValue, and writes it
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.Design;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.DataBinding
{
	/// <summary>
	/// Subclasses supply object lookup, object creation, the manager and the world. Enumerating an
	/// instance yields only the instance itself, so one object can serve as a one-item data source.
	/// </summary>
	public abstract class VallaraDataBindingObject : IEnumerable, IDataSourceViewSchema
    {
        #region attributes
        	/// <summary>
        	/// Context of the open transaction scope. It is null outside a transaction, and
        	/// IsInTransaction and the scope methods depend on that.
        	/// </summary>
        	private VallaraTransactionContext _context;
            private VallaraTransactable _transactable;
            /// <summary>
            /// Interface metadata captured in the constructor. Name, GetChildren and GetFields fall
            /// back to plain reflection when it is null.
            /// </summary>
            private VallaraInterface _interface;
            /// <summary>
            /// Together with _positionIntoCollection, this describes a row that is not loaded yet.
            /// Both are reset to null and -1 once the object is loaded or replaced.
            /// </summary>
            private VallaraCollection _collection;
            private int _positionIntoCollection;
            /// <summary>
            /// Field schemas keyed by name. GetFields fills this table and GetPropertyDescriptor
            /// reads it.
            /// </summary>
            private Hashtable _properties = new Hashtable();
        #endregion

        #region Constructor
            public VallaraDataBindingObject()
            {
                // The Interface getter does not store its result, so the value is captured here.
                // This call reaches the subclass World getter before the subclass constructor body
                // has run.
                _interface = Interface;
           }
        #endregion

        #region abstract and virtual methods
            /// <summary>
            /// Loads the object whose primary key values are in keys.
            /// OpenTransactionScope(IDictionary) calls it when keys is not null.
            /// </summary>
            public abstract VallaraTransactable SelectObject(IDictionary keys);

            /// <summary>
            /// Builds a new object for insertion. Both OpenTransactionScope overloads use it.
            /// </summary>
            public abstract VallaraTransactable CreateObject();

            [Browsable(false)]
            public abstract VallaraMainManager MainManager { get; }
            [Browsable(false)]
            public abstract VallaraBaseWorld World { get; }
        #endregion

        #region DataBinding methods
        #region Static methods
            public static System.DateTime DateTimeMinValue
            {
                get
                {
                    return System.DateTime.MinValue;
                }
            }
        #endregion

        #region BusinessObject methods
            [Browsable(false)]
            public VallaraTransactable Transactable
            {
                get
                {
                    // The collection slot is read once and then forgotten. Later calls return the
                    // cached object, and PrimaryKey no longer sees the raw marker.
                    if (_transactable == null)
                    {
                        if (_collection != null)
                        {
                            _transactable = (VallaraTransactable)_collection[_positionIntoCollection];
                            _positionIntoCollection = -1;
                            _collection = null;
                        }
                    }
                    return _transactable;
                }
            }

            [Browsable(false)]
            public VallaraInterface Interface
            {
                get
                {
                    // An interface that is already known is returned first. Otherwise one is
                    // looked up from the world and this runtime type, or null is returned when
                    // there is no world; that lookup result is not stored.
                    if (_interface != null)
                        return _interface;
                    VallaraBaseWorld world = World;
                    if (world == null)
                        return (null);
                    return (VallaraDataBindingManagerHelper.GetInterfaceFromType(world, GetType()));
                }
            }

            /// <summary>
            /// Points at row index of coll without loading it. Clearing _transactable makes the
            /// next Transactable read fetch that row.
            /// </summary>
            internal void SetBusinessObject(VallaraCollection coll, int index)
            {
                _positionIntoCollection = index;
                _collection = coll;
                _transactable = null;
            }

            /// <summary>
            /// Binds an already loaded object. _collection and _positionIntoCollection are left
            /// untouched, and Transactable returns this object as long as it is non-null.
            /// </summary>
            public virtual void SetBusinessObject(VallaraTransactable obj)
            {
                _transactable = obj;
            }
        #endregion

        #region Select Methods
            /// <summary>
            /// Keys are added in the factory's primary key property order. The result is an empty
            /// dictionary when no collection marker and no VallaraBaseObject are available.
            /// </summary>
            [Browsable(false)]
            public virtual IOrderedDictionary PrimaryKey
            {
                get
                {
                    // We first try to take the primary key into the collection
                    IOrderedDictionary keys = new OrderedDictionary();
                    if (_collection != null)
                    {
                        // A raw PrinoraMarker carries its factory and key values, so keys are
                        // built without loading the row. For example, PropertyNames {"Id","Line"}
                        // with values {7,3} gives Id=7, Line=3.
                        object raw = _collection.GetRawValueAt(_positionIntoCollection);
                        if (raw is PrinoraMarker)
                        {
                            PrinoraMarker mark = (PrinoraMarker)raw;
                            for (int i = 0; i < mark.Factory.PrimaryKey.PropertyNames.Length; i++)
                                keys.Add(mark.Factory.PrimaryKey.PropertyNames[i], mark.PrimaryKeyValues[i]);
                            return keys;
                        }
                    }
                    // Otherwise the object is loaded through Transactable. Its key values come
                    // from the bizlog context and are matched by position to the factory's key
                    // property names.
                    VallaraBaseObject o = Transactable as VallaraBaseObject;
                    if (o == null)
                        return (keys);
                    VallaraBaseObject.Factory f = o.GetFactory();
                    object[] v = o.BizlogContext.PrimaryKeyValues;
                    for (int i = 0; i < f.PrimaryKey.PropertyNames.Length; i++)
                        keys.Add(f.PrimaryKey.PropertyNames[i], v[i]);
                    return keys;
                }
            }


            /// <summary>
            /// Walks a chain of link properties. At level index it reads, by reflection, the
            /// collection held by hierarchicalLinkPropertyName[index], calls its FindByPrimaryKey
            /// with hierarchicalPrimaryKeys[index + 1], and recurses on the object found. When
            /// index reaches the last name, this object is returned, and the last name is left to
            /// FindDataBindingObject. A missing property, method or child gives null. For example,
            /// names {"Orders","Lines"} search Orders with keys[1] and return that order at index
            /// 1.
            /// </summary>
            public VallaraDataBindingObject FindLinkedDataBindingObject(int index, List<string> hierarchicalLinkPropertyName, List<IDictionary> hierarchicalPrimaryKeys)
            {
                if (index < hierarchicalLinkPropertyName.Count - 1)
                {
                    PropertyInfo info = GetType().GetProperty(hierarchicalLinkPropertyName[index]);
                    if (info != null)
                    {
                        Object linkedTransCollection = info.GetValue(this, null);
                        MethodInfo findByPrimaryKeyDataBindingObject;
                        if (index < hierarchicalLinkPropertyName.Count - 1)
                        {
                            findByPrimaryKeyDataBindingObject = linkedTransCollection.GetType().GetMethod("FindByPrimaryKey");
                            if (findByPrimaryKeyDataBindingObject != null)
                            {
                                VallaraDataBindingObject linkedDataBinding = (VallaraDataBindingObject)findByPrimaryKeyDataBindingObject.Invoke(linkedTransCollection, new object[] { hierarchicalPrimaryKeys[index + 1] });
                                if (linkedDataBinding != null)
                                    return (linkedDataBinding.FindLinkedDataBindingObject(index + 1, hierarchicalLinkPropertyName, hierarchicalPrimaryKeys));
                                else
                                    return null;
                            }
                        }
                        else
                        {
                            findByPrimaryKeyDataBindingObject = linkedTransCollection.GetType().GetMethod("FindByIndex");
                            if (findByPrimaryKeyDataBindingObject != null)
                            {
                                return (VallaraDataBindingObject)findByPrimaryKeyDataBindingObject.Invoke(linkedTransCollection, new object[] { 0 });
                            }
                        }
                    }
                    return null;
                }
                else
                {
                    return this;
                }
            }

            /// <summary>
            /// Finds the parent through FindLinkedDataBindingObject, then searches the collection
            /// held by the last link property with keys. The result is null whenever a step does
            /// not resolve.
            /// </summary>
            public VallaraDataBindingObject FindDataBindingObject(List<string> hierarchicalLinkPropertyName, List<IDictionary> hierarchicalPrimaryKeys, IDictionary keys)
            {
                VallaraDataBindingObject linkDataBindingObject = FindLinkedDataBindingObject(0, hierarchicalLinkPropertyName, hierarchicalPrimaryKeys);
                if (linkDataBindingObject != null)
                {
                    PropertyInfo info = linkDataBindingObject.GetType().GetProperty(hierarchicalLinkPropertyName[hierarchicalLinkPropertyName.Count - 1]);
                    if (info != null)
                    {
                        Object transCollection = info.GetValue(linkDataBindingObject, null);
                        MethodInfo findByPrimaryKeyDataBindingObject = transCollection.GetType().GetMethod("FindByPrimaryKey");
                        if (findByPrimaryKeyDataBindingObject != null)
                        {
                            return (VallaraDataBindingObject)findByPrimaryKeyDataBindingObject.Invoke(transCollection, new object[] { keys });
                        }
                    }
                }
                return null;
            }
        #endregion

        #region Transaction Methods
            internal VallaraTransactionContext Context
            {
                get
                {
                    return (_context);
                }
                set
                {
                    _context = value;
                }
            }

            /// <summary>
            /// True from OpenTransactionScope until CloseTransactionScope, or whenever Context has
            /// been assigned a non-null value.
            /// </summary>
            public bool IsInTransaction()
            {
                return _context != null;
            }

            /// <summary>
            /// Opens a scope on MainManager and binds a new object when keys is null, or the object
            /// selected by keys otherwise. It asserts that no context is set yet.
            /// </summary>
            public VallaraTransactionScope OpenTransactionScope(IDictionary keys)
            {
                VallaraCore.Assert(_context == null);
                VallaraTransactionScope scope = new VallaraTransactionScope(MainManager);
                _context = scope.Context;
                if (keys == null)
                    _transactable = this.CreateObject();
                else
                    _transactable = this.SelectObject(keys);
                // The slot is dropped because PrimaryKey reads it before the bound object and
                // would otherwise report the old row's key.
                _collection = null;
                _positionIntoCollection = -1;
                return scope;
            }

            /// <summary>
            /// With forInsert false, the bound object stays as it is and only the context is set.
            /// The virtual SetBusinessObject is used, so a subclass override sees the new object.
            /// </summary>
            public VallaraTransactionScope OpenTransactionScope(bool forInsert)
            {
                VallaraCore.Assert(_context == null);
                VallaraTransactionScope scope = new VallaraTransactionScope(MainManager);
                _context = scope.Context;
                if (forInsert)
                    this.SetBusinessObject(this.CreateObject());
                return scope;
            }

            /// <summary>
            /// Returns the scope already attached to the context, or a new scope wrapping it. An
            /// open context is required.
            /// </summary>
            public VallaraTransactionScope GetTransactionScope()
            {
                VallaraCore.Assert(_context != null);
                if (_context.Scope != null)
                    return _context.Scope;
                else
                    return new VallaraTransactionScope(MainManager, _context);
            }

            /// <summary>
            /// Disposes the scope and clears _context, so a new scope can be opened. The bound
            /// object is kept.
            /// </summary>
            public void CloseTransactionScope(VallaraTransactionScope transactionScope)
            {
                transactionScope.Dispose();
                _context = null;
            }
        #endregion

        #region Browse methods
            /// <summary>
            /// Evaluates the expression text against the bound object through the running
            /// VallaraHttpApplication. A current HTTP context whose application is of that type is
            /// therefore required.
            /// </summary>
            public object EvaluateExpression(string expressionAsString)
            {
                using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
                {
                    VallaraExpression expr = ((VallaraHttpApplication)System.Web.HttpContext.Current.ApplicationInstance).GetExpression(Transactable, expressionAsString);
                    return expr.GetValue(context, Transactable);
                }
            }
            /// <summary>
            /// Reads a public property of this wrapper by exact name. It returns null when no such
            /// property exists, so a missing name and a null value look the same.
            /// </summary>
            public object GetFieldValue(string name)
            {
                PropertyInfo info = GetType().GetProperty(name);
                if (info != null)
                {
                    return info.GetValue(this, null);
                }
                return null;
            }
        #endregion

        #region Update methods
            /// <summary>
            /// Converts a posted value to propertyType by testing target types in a fixed order:
            /// enums, Guid, nullable Guid, VallaraDate, VallaraTime, empty numeric strings, the
            /// numeric types, VallaraVariant, then everything else. An empty Guid is recorded in
            /// errorContainer, and the container is also passed to the variant parser. Other
            /// failures surface as exceptions from the parse or Convert calls.
            /// </summary>
            internal static object GetTypedValue(object value, Type propertyType, VallaraDomain domain, VallaraVariant previousVariant, VallaraErrorContainer errorContainer)
            {
                object newValue = value;
                string valueAsString = value as string;
                // Enum targets parse a string through the enum domain, and a value that is already
                // an enum is kept.
                if (VallaraType.IsNotNullableEnum(propertyType) && !(typeof(Enum).IsAssignableFrom(newValue.GetType())))
                    newValue = VallaraCSharpEnum.Domain.MakeDomain(propertyType).ParseValue(valueAsString);
                else if (VallaraType.IsNullableEnum(propertyType) && newValue != null && !(typeof(Enum).IsAssignableFrom(newValue.GetType())))
                    newValue = VallaraCSharpEnum.Domain.MakeDomain(propertyType).ParseValue(valueAsString);
                else if (typeof(Guid).IsAssignableFrom(propertyType) && !(value is Guid))
                {
                    // A non-nullable Guid cannot come from null or an empty string, so the error
                    // is recorded and null is returned.
                    if (string.IsNullOrEmpty(valueAsString))
                    {
                        errorContainer.AddError(string.Format("Invalid Guid value : '{0}'", value));
                        return null;
                    }
                    newValue = VallaraGuid.DefaultDomain.ParseValue(valueAsString);
                }
                else if (typeof(Guid?).IsAssignableFrom(propertyType) && !(value is Guid?))
                {
                    // valueAsString is null when value is not a string, and that null is what the
                    // nullable domain receives.
                    newValue = VallaraGuid.NullableDomain.ParseValue(valueAsString);
                }
                else if (typeof(VallaraDate).IsAssignableFrom(propertyType))
                {
                    // VallaraDate and VallaraTime targets take a string value; null and an empty
                    // string become null. The text is parsed with the current culture.
                    if (value != null && valueAsString.Length > 0)
                        newValue = new VallaraDate(System.Convert.ToDateTime(valueAsString));
                    else
                        newValue = null;
                }
                else if (typeof(VallaraTime).IsAssignableFrom(propertyType))
                {
                    if (value != null && valueAsString.Length > 0)
                        newValue = new VallaraTime(System.Convert.ToDateTime(valueAsString));
                    else
                        newValue = null;
                }
                else if (VallaraType.IsNumericNullable(propertyType) && valueAsString != null && valueAsString == "")
                    newValue = null;
                else if (VallaraType.IsNumericNotNullable(propertyType) && valueAsString != null && valueAsString == "")
                    newValue = domain.DefaultValue;
                else if (VallaraType.IsTypeLong(propertyType))
                    newValue = System.Convert.ToInt64(value);
                else if (VallaraType.IsTypeInt(propertyType))
                    newValue = System.Convert.ToInt32(value);
                else if (VallaraType.IsTypeShort(propertyType))
                    newValue = System.Convert.ToInt16(value);
                else if (VallaraType.IsTypeDecimal(propertyType))
                    newValue = System.Convert.ToDecimal(value);
                else if (VallaraType.IsTypeDouble(propertyType))
                    newValue = System.Convert.ToDouble(value);
                else if (VallaraType.IsTypeByte(propertyType))
                    newValue = System.Convert.ToByte(value);
                else if (typeof(VallaraVariant).IsAssignableFrom(propertyType))
                {
                    // For variants, text goes to the previous variant, which builds a new one;
                    // without a previous variant the result is null. A DateTime is wrapped in a
                    // new variant on the previous descriptor, and other values pass through.
                    if (valueAsString != null)
                    {
                        if (previousVariant == null)
                            newValue = null;
                        else
                            newValue = previousVariant.NewVariantFromEditValue((string)newValue, errorContainer);
                    }
                    else
                        if (value is System.DateTime)
                            newValue = new VallaraVariant(previousVariant.DomainDescriptor, newValue);
                }
                else
                {
                    // Fallback: an empty string becomes null for every target except string, since
                    // any type is assignable to object. String targets keep "".
                    string valueAsDataBindingString = newValue as string;
                    if (typeof(object).IsAssignableFrom(propertyType) && !(typeof(string).IsAssignableFrom(propertyType))
                        && valueAsDataBindingString != null && valueAsDataBindingString == "")
                        newValue = null;
                }
                return newValue;
            }

            /// <summary>
            /// Uses the same key syntax as FillBusinessObject. The target comes from the part
            /// before the last dot, and the property from the last segment.
            /// </summary>
            public PropertyInfo GetPropertyInfo(string propertyName)
            {
                return _getPropertyInfo(propertyName, GetPropertyTarget(propertyName));
            }

            public object GetPropertyTarget(string propertyName)
            {
                return _getPropertyTarget(propertyName, this);
            }

            private static PropertyInfo _getPropertyInfo(string propertyName, Object target) 
            {
                // Indexers are first rewritten, so "Lines[0].Qty" becomes "Lines.SingleItem.Qty".
                // Only the last segment is looked up on the target's runtime type, so "Lines[0]"
                // alone resolves to SingleItem.
                if (propertyName.Contains("["))
                    propertyName = Regex.Replace(propertyName, @"\[\d+\]", ".SingleItem");
                string[] splited = propertyName.Split('.');
                Type dataObjectType = target.GetType();
                return dataObjectType.GetProperty(splited[splited.Length - 1]);
            }

            /// <summary>
            /// Resolves everything before the last dot with DataBinder.Eval, which also handles
            /// indexers. For example, "Address.City" gives Eval(obj, "Address"). A name with no
            /// dot, or one that starts with a dot, targets obj itself. Any failure is rethrown as
            /// VallaraException without the inner exception.
            /// </summary>
            private static object _getPropertyTarget(string propertyName, object obj)
            {
                if (propertyName.IndexOf(".") > 0)
                {
                    int pos = propertyName.LastIndexOf(".");
                    string linkedPropertyName = propertyName.Substring(0, pos);
                    try
                    {
                        return DataBinder.Eval(obj, linkedPropertyName);
                    }
                    catch
                    {
                        throw new VallaraException("BoundObject cannot be found for expression : " + propertyName + " on top object :" + obj.ToString());
                    }
                }
                else
                    return obj;
            }

            /// <summary>
            /// Applies posted values to this wrapper's own properties through the static overload.
            /// </summary>
            public void FillBusinessObject(IDictionary values)
            {
                FillBusinessObject(values, this);
            }

            /// <summary>
            /// Keys must be strings. Unknown or read-only properties are skipped without notice.
            /// Without a domain, the posted value is assigned unconverted. Conversion errors are
            /// thrown at the end as one VallaraException.
            /// </summary>
            internal static void FillBusinessObject(IDictionary values, object obj)
            {
                // Errors are gathered across all entries, so every entry is converted and then one
                // exception reports all errors together.
                VallaraErrorContainer errContainer = new VallaraErrorContainer();
                foreach (DictionaryEntry dictEntry in values)
                {
                    Object bindingObject = _getPropertyTarget((string)dictEntry.Key, obj);
                    PropertyInfo info = _getPropertyInfo((string)dictEntry.Key, bindingObject);
                    if (info != null && info.CanWrite)
                    {
                        Type propertyType = info.PropertyType;
                        object newValue = dictEntry.Value;
                        VallaraDomain domain = null;
                        // The domain comes from the field schema of a binding object or DTO. Any
                        // other target has no domain, and its value is assigned unconverted.
                        if (bindingObject is VallaraDataBindingObject)
                            domain = ((VallaraDataBindingObject)bindingObject).GetPropertyDescriptor(info.Name).Domain;
                        else if (bindingObject is VallaraDataBindingDTO)
                            domain = ((VallaraDataBindingDTO)bindingObject).GetPropertyDescriptor(info.Name).Domain;

                        if (domain != null)
                        {
                            VallaraVariant previousVariant = null;
                            // Converting a variant needs the current variant, whose descriptor
                            // shapes the new one.
                            if (typeof(VallaraVariant).IsAssignableFrom(propertyType))
                                previousVariant = (VallaraVariant)info.GetValue(bindingObject, null);
                            newValue = GetTypedValue(dictEntry.Value, propertyType, domain, previousVariant, errContainer);
                        }
                        // After the first error, no later entry is written, but later entries are
                        // still converted so their errors are collected too.
                        if (errContainer.ErrorCount == 0)
                        {
                            Object currentValue = info.GetValue(bindingObject, null);
                            // The setter is called only when the value differs, or when the
                            // current value is null.
                            if (currentValue == null || !currentValue.Equals(newValue))
                                info.SetValue(bindingObject, newValue, null);
                        }
                    }
                }
                if (errContainer.ErrorCount > 0) throw new VallaraException(errContainer);
            }
            /// <summary>
            /// The default reports that no primary key is among the values. Subclasses may override
            /// this.
            /// </summary>
            public virtual bool IsPrimaryKeyInValues(IDictionary values)
            {
                return false;
            }
        #endregion

        #region Refresh methods
            /// <summary>
            /// The schema cache is filled on first use by GetFields. An unknown name returns null.
            /// While the cache is empty, each call runs GetFields again.
            /// </summary>
            public virtual VallaraDataSourceFieldSchema GetPropertyDescriptor(string name)
            {
                if (_properties.Count == 0)
                    GetFields();
                return (VallaraDataSourceFieldSchema)_properties[name];
            }

        #endregion

        #region IEnumerable members
            /// <summary>
            /// Yields this object once.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                yield return this;
            }
        #endregion

        #endregion

        #region IDataSourceViewSchema members
        #region Attributes
            /// <summary>
            /// Uses the interface name when an interface was captured, otherwise the runtime type
            /// name.
            /// </summary>
            [Browsable(false)]
            public string Name
            {
                get
                {
                    if (_interface != null)
                        return _interface.Name;
                    return GetType().Name;
                }
            }
        #endregion

        #region Methods
            /// <summary>
            /// Child schemas come only from the interface; without one the result is null.
            /// </summary>
            public IDataSourceViewSchema[] GetChildren()
            {
                if (_interface != null)
                    return _interface.GetChildren();
                return (null);
            }

            /// <summary>
            /// Builds one schema for each component-model property of this type. Each schema pairs
            /// the property with the interface property of the same name and with the bound object,
            /// and the _properties cache is refreshed. Any exception is logged and null is
            /// returned.
            /// </summary>
            public IDataSourceFieldSchema[] GetFields()
            {
                try
                {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(GetType());
                    IDataSourceFieldSchema[] childProps = new IDataSourceFieldSchema[props.Count];
                    int i = 0;
                    // Cleared before refilling so repeated calls replace entries; Hashtable.Add
                    // throws on a name that is already present.
                    _properties.Clear();
                    foreach (PropertyDescriptor desc in props)
                    {
                        VallaraProperty up = null;
                        if (_interface != null)
                            up = _interface.GetPropertyByName(desc.Name);
                        // Transactable is read for every property, and the first read loads a
                        // pending collection row.
                        childProps[i] = new VallaraDataSourceFieldSchema(desc, up, Transactable);
                        _properties.Add(childProps[i].Name, childProps[i]);
                        i = i + 1;
                    }
                    return childProps;
                }
                catch (Exception e)
                {
                    VallaraLog.Exception(e);
                    return null;
                }
            }
            #endregion

        #endregion
        #region Controls Methods
            /// <summary>
            /// Method to redefined by the developper to change the enabled status of controls.
            /// </summary>
            /// <param name="control">The control.</param>
            /// <param name="isPrimaryKey">Indicate if the field is a primary key.</param>
            /// <returns>True if the control must be active else false (default control enabled).</returns>
            public virtual bool IsControlEnabled(Control control, bool isPrimaryKey)
            {
                return true;
            }

            /// <summary>
            /// Method to redefined by the developper to change the visible status of controls.
            /// </summary>
            /// <param name="control">The control.</param>
            /// <param name="isPrimaryKey">Indicate if the field is a primary key.</param>
            /// <returns>True if the control must be visible else false (default control Visblie).</returns>
            public virtual bool IsControlVisible(Control control, bool isPrimaryKey)
            {
                return true;
            }

            /// <summary>
            /// Return false if the delete command is disable, else true.
            /// </summary>
            public virtual bool IsDeleteCommandValid
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Return false if the edit command is disable, else true.
            /// </summary>
            public virtual bool IsEditCommandValid
            {
                get
                {
                    return true;
                }
            }
        #endregion
    }
}
