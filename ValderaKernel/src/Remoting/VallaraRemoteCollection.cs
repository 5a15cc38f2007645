/*
 * Holds the ordered keys or values of one remote query result, together with its sort and
 * restriction parameters, and counts how often each property is read through its keys. The
 * constructor links every VallaraRemoteKey back to this collection, so a key's IncrementQueryCount
 * lands here. Once a property's count passes the configured threshold, a segment of keys starting
 * at the queried key is preloaded through the relay, and the covered index range is remembered.
 * The counting and preload state is not serialized and is rebuilt lazily in the receiving process.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Quantities;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Proxy;
using Valdera.Proxy.Main;

namespace Valdera.Kernel.Remoting
{
    [Serializable()]
    public class VallaraRemoteCollection
    {
        private readonly string _domainName;
        private Object[] _values;
        private readonly string[] _sortStrings;
        private readonly Object[] _restrictingValues;
        private readonly int _sortBits;

        [NonSerialized]
        private VallaraBitSet _propertyBitsToPreload;

        [NonSerialized]
        private Dictionary<VallaraProperty, int> _queryCountByProperty;

        /// <summary>
        /// Indices of _values already preloaded. It is reset to null when a new property joins the
        /// preload set, so that earlier segments are fetched again together with that property.
        /// </summary>
        [NonSerialized]
        private VallaraLineRegion<int> _preloadedRange;

        [NonSerialized]
        private VallaraCollection _issuedCollection;

        private String _indexName;

        /// <summary>
        /// values must not be null. Keys are detected from the first element only, so when it is a
        /// key every element must be one, or the cast in the loop throws.
        /// </summary>
        internal VallaraRemoteCollection(String domainName, String indexName, Object[] values, String[] sortStrings, int sortBits, Object[] restrictingValues)
        {
            _indexName = indexName;
            _domainName = domainName;
            _values = values;
            _sortStrings = sortStrings;
            _sortBits = sortBits;
            _restrictingValues = restrictingValues;

            if (values.Length > 0 && values[0] is VallaraRemoteKey)
            {
                foreach (VallaraRemoteKey key in values)
                    key.RemoteCollection = this;
            }
        }

        public string DomainName
        {
            get { return _domainName; }
        }

        public Object[] Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Works on a copy and replaces the array only when an equal key is found, so the array
        /// reference stays the same when nothing matches. Equality is by interface name and key,
        /// and only the first match is removed.
        /// </summary>
        internal void RemoveKey(VallaraRemoteKey keyToRemove)
        {
            List<Object> copy = new List<Object>(_values);
            if (!copy.Remove(keyToRemove))
                return;
            _values = copy.ToArray();
        }

        /// <summary>
        /// Each key removes at most one matching entry; the array is rebuilt once, and only if at
        /// least one removal happened.
        /// </summary>
        internal void RemoveKeys(IEnumerable<VallaraRemoteKey> keysToRemove)
        {
            Boolean removedOne = false;
            List<Object> copy = new List<Object>(_values);
            foreach (VallaraRemoteKey key in keysToRemove)
            {
                if (copy.Remove(key))
                    removedOne = true;
            }
            if (!removedOne)
                return;
            _values = copy.ToArray();
        }

        public string[] SortStrings
        {
            get { return _sortStrings; }
        }

        public int SortBits
        {
            get { return _sortBits; }
        }

        public object[] RestrictingValues
        {
            get { return _restrictingValues; }
        }

        public int Count
        {
            get { return _values.Length; }
        }

        internal string IndexName
        {
            get { return _indexName; }
        }

        internal VallaraCollection IssuedCollection
        {
            get { return _issuedCollection; }
            set { _issuedCollection = value; }
        }

        /// <summary>
        /// When preloading is disabled, the method returns at once and leaves
        /// allPropertyHasBeenPreloaded as the caller set it. Otherwise each property's count goes
        /// up by one. For example, with a threshold of 3, the fourth read of a property adds it to
        /// the preload bits and, on that exact crossing, clears the preloaded range.
        /// </summary>
        internal void IncrementQueryCount(PrinoraRelay relay, VallaraRemoteKey remoteKey, VallaraProperty[] properties, ref bool allPropertyHasBeenPreloaded)
        {
            if (!PrinoraProxyConfigContainer.RelayAutoPreloadPropertiesEnabled)
                return;

            if (_queryCountByProperty == null)
                _queryCountByProperty = new Dictionary<VallaraProperty, int>();

            int queryCount = 0;
            int preloadCount = 0;
            foreach (VallaraProperty property in properties)
            {
                // TryGetValue sets queryCount to 0 for a property not seen before, so no value
                // carries over from the previous property.
                _queryCountByProperty.TryGetValue(property, out queryCount);
                queryCount++;
                if (queryCount > PrinoraProxyConfigContainer.RelayAutoPreloadPropertiesThreshold)
                {
                    if (_propertyBitsToPreload == null)
                        _propertyBitsToPreload = VallaraBitSet.Empty;
                    _propertyBitsToPreload = _propertyBitsToPreload.Union(property.ValueOffset);
                    if (queryCount == PrinoraProxyConfigContainer.RelayAutoPreloadPropertiesThreshold + 1)
                        _preloadedRange = null;
                    preloadCount++;
                }
                _queryCountByProperty[property] = queryCount;
            }

            if (preloadCount > 0)
                _preloadProperties(relay, remoteKey);

            int keyIndex = remoteKey.IndexInIssuedCollection;
            // True only when every requested property is past the threshold and this key's index
            // lies in a preloaded segment; an empty property array also gives true.
            allPropertyHasBeenPreloaded = preloadCount == properties.Length
                && (preloadCount == 0 || (keyIndex != -1 && _preloadedRange.Contains(keyIndex)));
        }

        /// <summary>
        /// Loads one segment of keys starting at the queried key's index and records it. For
        /// example, with a segment size of 100 and 250 values, index 200 gives end 250 and preloads
        /// 50 keys. An index of -1, meaning the key has no position, or an index already covered
        /// loads nothing.
        /// </summary>
        private void _preloadProperties(PrinoraRelay relay, VallaraRemoteKey remoteKey)
        {
            if (_preloadedRange == null)
                _preloadedRange = VallaraLineRegion<int>.Empty;

            int begin = remoteKey.IndexInIssuedCollection;
            if (begin == -1)
                return;

            if (_preloadedRange.Contains(begin))
                return;

            int end = begin + PrinoraProxyConfigContainer.RelayAutoPreloadPropertiesSegmentSize;
            if (end > _values.Length)
            {
                end = _values.Length;
            }

            VallaraRemoteKey[] remoteKeys = new VallaraRemoteKey[end - begin];
            for (int i = 0; i < remoteKeys.Length; i++)
                remoteKeys[i] = (VallaraRemoteKey)_values[i + begin];

            relay.PreloadProperties(_issuedCollection, this, remoteKeys, _propertyBitsToPreload);
            _preloadedRange = _preloadedRange.Union(new VallaraLineRegion<int>(begin, end));
        }
    }
}
