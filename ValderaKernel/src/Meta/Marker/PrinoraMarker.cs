/*
 * Holds a snapshot of one object's property values and primary key so the object can be sorted,
 * found again in a cache or sent as a remote key. CompareTo orders markers first by declaring
 * class name, then by property values. It can also compare a marker directly against a live
 * VallaraBaseObject. The values are positional: Values[i] belongs to
 * PropertyContainer.Properties[i].
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Meta.Marker
{
	/// <summary>
	/// The marker is a bookmark that refers to an object through its property values
	/// and primary key values. A PrinoraMarker instance is immutable.
	/// </summary>
	/// <remarks>
	/// PrinoraMarker can be sorted. </remarks>
	internal class PrinoraMarker: IComparable
	{
		internal readonly IPrinoraPropertyContainer PropertyContainer;
		internal readonly object[] Values;
		/// <summary>
		/// Positional values matched against Factory.PrimaryKey; LocalKey, ResolveInCache and
		/// GetRemoteKey all build on them.
		/// </summary>
		internal readonly object[] PrimaryKeyValues; // identify the object through the cache
		internal readonly VallaraBaseObject.Factory Factory;

		internal PrinoraMarker(IPrinoraPropertyContainer propContainer, VallaraBaseObject.Factory factory, object[] propsValues, object[] primaryKeyValues)
		{
			PropertyContainer = propContainer;
			Values = propsValues;
			PrimaryKeyValues = primaryKeyValues;
			Factory = factory;
		}

		internal object LocalKey
		{
			get { return VallaraHashKey.BuildLocalKey(Factory, PrimaryKeyValues); }
		}

		/// <summary>
		/// Walks the container's properties in order and returns the first non-zero domain
		/// comparison. Both arrays need at least that many entries. Passing the same array instance
		/// returns 0 at once.
		/// </summary>
		private int _compareKeys(object[] key1, object[] key2)
		{
			if (key1 == key2)
				return 0;

			for (int i = 0; i<PropertyContainer.Properties.Length; ++i)
			{
				var ret = PropertyContainer.Properties[i].Domain.CompareValues(key1[i], key2[i]);
				if (ret!= 0)
					return ret;
			}
			return 0;
		}

		/// <summary>
		/// Markers match if they share the container instance, or if their containers have the same
		/// declaring class and the same property names in the same order.
		/// </summary>
		private bool _sameType(PrinoraMarker marker)
		{
			if (marker.PropertyContainer != PropertyContainer)
			{
				if ((marker.PropertyContainer.DeclaringClass != PropertyContainer.DeclaringClass)) return false;
				if (marker.PropertyContainer.Properties.Length!= PropertyContainer.Properties.Length) return false;
				for (int i=0; i<PropertyContainer.Properties.Length; ++i)
				{
					if (PropertyContainer.Properties[i].Name != marker.PropertyContainer.Properties[i].Name)
						return false;
				}
			}
			return true;
		}

	    /// <summary>
	    /// Order is null first, then declaring class name, then property values when the layouts
	    /// match. When the layouts differ, the primary keys are compared instead.
	    /// </summary>
	    public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
		    var asMarker = obj as PrinoraMarker;
		    if (asMarker != null)
			{
			    var marker = asMarker;
				var compRes = PropertyContainer.DeclaringClass.Name.CompareTo(marker.PropertyContainer.DeclaringClass.Name);
				if (compRes != 0)
					return compRes;
				if (!_sameType(marker))
				{
					return PropertyContainer.DeclaringClass.PrimaryKey.CompareKeys(PrimaryKeyValues, marker.PrimaryKeyValues);
				}
				return _compareKeys(Values, marker.Values);
			}
			// Any argument that is neither a marker nor a VallaraBaseObject makes this cast throw
			// InvalidCastException.
			var vallaraObj = (VallaraBaseObject)obj;
            var compRes2 = Factory.Name.CompareTo(vallaraObj.GetFactory().Name);
			if (compRes2 != 0)
			{
			    // A name mismatch decides the order only when the object's factory cannot be
			    // assigned from this marker's factory. A subclass object still falls through to
			    // the value comparison.
			    if (!vallaraObj.GetFactory().IsAssignableFrom(Factory))
			    {
			        return compRes2;
			    }
			}
			for (int i = 0; i < PropertyContainer.Properties.Length; ++i)
			{
				var prop = PropertyContainer.Properties[i];
			    // The marker's value is the first argument, so this result has the same sign
			    // as the marker-to-marker comparison.
			    var res = prop.Domain.CompareValues(Values[i], vallaraObj.GetPropertyValue(prop));
				if (res != 0)
					return res;
			}
			return 0;
		}
		public override string ToString()
		{
			var ret = "PrinoraMarker of " + Factory.Name + ", Values: (";
			for (int i = 0; i < Values.Length; ++i)
			{
				if (i > 0)
					ret += ",";
				ret += PropertyContainer.Properties[i].RawDomain.FormatValue(Values[i]);
			}
			ret += ")";
			return ret;
		}

		/// <summary>
		/// Uses the default object hash, so two markers with equal values can hash differently.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// The lookup ignores case and uses the current culture. It throws if no property name
		/// matches.
		/// </summary>
		internal object GetPropertyValue(string propName)
		{
			for (int i = 0; i < PropertyContainer.PropertyNames.Length; ++i)
			{
				if (string.Equals(PropertyContainer.PropertyNames[i], propName, StringComparison.CurrentCultureIgnoreCase))
				{
					return Values[i];
				}
			}
		    throw new VallaraException("Marker doesn't contains property '" + propName + "'");
		}

		internal object GetPropertyValue(VallaraProperty prop)
		{
			return GetPropertyValue(prop.Name);
		}

		/// <summary>
		/// If any index property is missing from this marker, the exception is swallowed and null
		/// is returned.
		/// </summary>
		internal object[] GetIndexKeyValues(VallaraIndex index)
		{
            try
            {
                var ret = new object[index.Properties.Length];
                for (int i = 0; i < index.Properties.Length; ++i)
                {
                    ret[i] = GetPropertyValue(index.PropertyNames[i]);
                }
                return ret;
            }
            catch { return null; }
		}

		internal VallaraBaseObject ResolveInCache(VallaraCache cache)
		{
            var cMap = cache.GetClassMap(Factory);
			// The class map lookup runs while the cache's MemorySyncRoot lock is held.
			using (new PrinoraLocker(cache.MemorySyncRoot))
			{
				return cMap.BizlogGetObjectAtKey(PrimaryKeyValues);
			}
		}

		internal VallaraRemoteKey GetRemoteKey()
		{
			// The remote key carries the factory name and the primary key values formatted against
			// the primary key properties. It is tagged with the primary key index name.
			var ret = new VallaraRemoteKey(Factory.Name, VallaraInterface.FormatPropertyValues(PrimaryKeyValues, Factory.PrimaryKey.Properties), 0);
			ret.UniqueIndexName = Factory.PrimaryKey.Name;
			return ret;
		}
	}
}
