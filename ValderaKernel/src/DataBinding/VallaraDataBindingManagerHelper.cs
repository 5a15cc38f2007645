/*
 * Static helpers that resolve binding paths and metadata for data binding objects. A path is a
 * dot-separated list of property names walked with TypeDescriptor, starting from a root type that
 * is usually the manager's DataBindingObjectType. Indexers such as "[0]" are rewritten to
 * SingleItem before the walk. GetInterfaceFromType maps a binding type to a metadata interface
 * through the world and caches the result per type under a lock. The class also builds filter
 * strings from dictionaries, converts lists of binding objects into kernel collections, and reads
 * the manager-type attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.DataBinding
{
    public static class VallaraDataBindingManagerHelper
    {
        /// <summary>
        /// Keyed only by CLR type. An interface resolved through one world is therefore returned
        /// for later calls made with any world. All access is serialised by locking this
        /// dictionary.
        /// </summary>
        private static Dictionary<System.Type, VallaraInterface> _cache = new Dictionary<System.Type, VallaraInterface>();

        public static VallaraInterface GetInterfaceFromType(VallaraBaseWorld world, System.Type t)
        {
            lock (_cache)
            {
                VallaraInterface ret = null;
                // A null result from an earlier lookup is never reused; a second miss looks the
                // name up again and overwrites the entry stored under this key.
                _cache.TryGetValue(t, out ret);
                if (ret != null)
                    return ret;
                string name = t.Name;
                int i = name.LastIndexOf(".");
                if (i >= 0)
                {
                    name = name.Substring(i + 1);
                }
                // The name is derived from the type. For example, "OrderBindingObject" without the
                // factory-name attribute gives "Order"; with the attribute, its FactoryName is
                // used instead. A name that does not contain "BindingObject" is looked up
                // unchanged, and in that case the attribute is never read.
                i = name.LastIndexOf("BindingObject");
                if (i >= 0)
                {
                    object[] loAttributes = t.GetCustomAttributes(typeof(VallaraDataBindingFactoryNameAttribute), false);
                    if (loAttributes.Length > 0)
                    {
                        VallaraDataBindingFactoryNameAttribute dataBindingFactoryNameAttribute = (VallaraDataBindingFactoryNameAttribute)loAttributes[0];
                        name = dataBindingFactoryNameAttribute.FactoryName;
                    }
                    else
                        name = name.Substring(0, i);
                }
                ret = world.LookupInterface(name);
                _cache[t] = ret;
                return ret;
            }
        }

        public static VallaraDataSourceFieldSchema GetPropertyDescriptorFromType(IDataBindingManager dataBindingManager, System.Type currentType, string propertyPath)
        {
            if (propertyPath.Contains("["))
                propertyPath = Regex.Replace(propertyPath, @"\[\d+\]", ".SingleItem");
            // Each segment must resolve on the type reached by the previous one, otherwise
            // VallaraException is thrown.
            string[] propertyPathList = propertyPath.Split('.');
            PropertyDescriptor ret = null;
            for (int i = 0; i < propertyPathList.Length; i++)
            {
                //En cas d'interface non concrete, on cherche la property depuis VallaraClass
                if (i == propertyPathList.Length - 1 && typeof(VallaraDataBindingObject).IsAssignableFrom(currentType))
                {
                    // A concrete binding type is instantiated through its parameterless
                    // constructor so that it can report its own schema. Activator.CreateInstance
                    // throws if no such constructor exists.
                    if (!currentType.IsAbstract)
                    {
                        VallaraDataBindingObject dataBindingObject = (VallaraDataBindingObject)Activator.CreateInstance(currentType);
                        return dataBindingObject.GetPropertyDescriptor(propertyPathList[i]);
                    }
                    else
                    {
                        // For an abstract type, the manager's MainManager is cast to
                        // VallaraBaseObject to reach the world. Null is returned when the world,
                        // the interface or the property is missing. Without a manager or
                        // MainManager, the code falls through to the ordinary descriptor walk
                        // below.
                        if (dataBindingManager != null && dataBindingManager.MainManager != null)
                        {
                            VallaraBaseWorld world = ((VallaraBaseObject)dataBindingManager.MainManager).World;
                            if (world != null)
                            {
                                VallaraInterface vallaraInterface = GetInterfaceFromType(world, currentType);
                                if(TypeDescriptor.GetProperties(currentType)[propertyPathList[i]] != null && vallaraInterface != null)
                                    return new VallaraDataSourceFieldSchema(TypeDescriptor.GetProperties(currentType)[propertyPathList[i]], vallaraInterface.GetPropertyByName(propertyPathList[i]), null);
                            }
                            return null;
                        }
                    }
                }
                PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(currentType);
                // The PropertyDescriptorCollection indexer returns null for an unknown name, which
                // is turned into a VallaraException that names both the segment and the full path.
                ret = propertyDescriptors[propertyPathList[i]];
                if (ret != null)
                    currentType = ret.PropertyType;
                else
                    throw new VallaraException(String.Format("Property not found : {0} for property path : {1}", propertyPathList[i], propertyPath));
            }

            // Schema from the plain walk carries no metadata property.
            return new VallaraDataSourceFieldSchema(ret, null, null);
        }

        public static VallaraDataSourceFieldSchema GetPropertyDescriptorFromType(IDataBindingManager dataBindingManager, string propertyPath)
        {
            System.Type currentType = dataBindingManager.DataBindingObjectType;
            return GetPropertyDescriptorFromType(dataBindingManager, currentType, propertyPath);
        }

        /// <summary>
        /// Walks runtime values rather than declared types, so properties that exist only on a
        /// derived instance still resolve. Index rewriting is not applied here, so a segment such
        /// as "Lines[0]" throws VallaraException.
        /// </summary>
        public static object GetPropertyValueFromInstance(object instance, string propertyPath)
        {
            string[] propertyPathList = propertyPath.Split('.');
            for (int i = 0; i < propertyPathList.Length; i++)
            {
                System.Type currentType = instance.GetType();
                PropertyInfo pi = currentType.GetProperty(propertyPathList[i]);
                if (pi != null)
                    instance = pi.GetValue(instance, null);
                else
                    throw new VallaraException(String.Format("Property not found : {0} for property path : {1}", propertyPathList[i], propertyPath));
            }

            return instance;
        }

        public static System.Type GetDeclaringTypeFromType(IDataBindingManager dataBindingManager, System.Type currentType, string propertyPath)
        {
            string[] propertyPathList = propertyPath.Split('.');
            PropertyDescriptor ret = null;
            for (int i = 0; i < propertyPathList.Length; i++)
            {
                // Stops at the last segment once the walk reaches a binding-object type and
                // returns that type. For example, for "Customer.Name" where Customer is a binding
                // object, the Customer property type is returned. A path whose final segment is
                // reached on any other type returns null after the loop.
                if (i == propertyPathList.Length - 1 && typeof(VallaraDataBindingObject).IsAssignableFrom(currentType))
                    //On a atteint l'objet dans lequel est déclaré la property
                    return currentType;
                PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(currentType);
                ret = propertyDescriptors[propertyPathList[i]];
                if (ret != null)
                    currentType = ret.PropertyType;
                else
                    throw new VallaraException(String.Format("Property not found : {0} for property path : {1}", propertyPathList[i], propertyPath));
            }

            return null;
        }

        public static System.Type GetDeclaringTypeFromType(IDataBindingManager dataBindingManager, string propertyPath)
        {
            System.Type currentType = dataBindingManager.DataBindingObjectType;
            return GetDeclaringTypeFromType(dataBindingManager, currentType, propertyPath);
        }

        /// <summary>
        /// Joins one condition per entry with " AND ". If a value contains "{0}", it is used as a
        /// format template filled with the key; otherwise the key and value are concatenated. For
        /// example, Age→" &gt; 18" and Name→"upper({0}) = 'X'" give "Age &gt; 18 AND upper(Name) =
        /// 'X'". A null or empty dictionary returns null.
        /// </summary>
        public static string BuildSuchThatString(IDictionary values)
        {
            string result = string.Empty;
            if (values != null)
            {
                foreach (DictionaryEntry de in values)
                {
                    if (!string.IsNullOrEmpty(result))
                        result += " AND ";
                    if (de.Value.ToString().Contains("{0}"))
                        result += string.Format(de.Value.ToString(), de.Key.ToString());
                    else
                        result += de.Key.ToString() + de.Value;
                }
            }
            return string.IsNullOrEmpty(result) ? null : result;
        }

        public static VallaraCollection ConvertToVallaraCollection<TDataBindingObject>(List<TDataBindingObject> list) where TDataBindingObject : VallaraDataBindingObject
        {
            VallaraCollection ret = null;
            // An empty list returns null rather than an empty collection.
            if (list.Count == 0)
                return ret;
            object[] objects = new object[list.Count];
            int i = 0;
            foreach (TDataBindingObject item in list)
            {
                objects[i] = item.Transactable;
                i++;
            }
            TDataBindingObject dataBindingObject = list[0];
            // The collection is created by the factory of the first item's Transactable and holds
            // the objects in list order.
            ret = dataBindingObject.Transactable.GetFactory().NewCollection(objects, VallaraExpression.EmptyArray, 0, null, true);
            return ret;
        }

        public static System.Type GetDataBindingManagerTypeFromDboType(System.Type dataBindingObjectType)
        {
            // With inherit set to false, an attribute placed only on a base class is not found,
            // and null is returned.
            object[] loAttributes = dataBindingObjectType.GetCustomAttributes(typeof(VallaraDataBindingManagerTypeAttribute), false);
            if (loAttributes.Length > 0)
            {
                VallaraDataBindingManagerTypeAttribute dataBindingManagerTypeAttribute = (VallaraDataBindingManagerTypeAttribute)loAttributes[0];
                return dataBindingManagerTypeAttribute.DataBindingManagerType;
            }
            else
                return null;
        }
    }
}
