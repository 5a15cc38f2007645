/*
 * Identifies a remote object by interface name and key string, and also carries data that plays no
 * part in identity: builder id, deletion stamp, transient flag and position in a collection.
 * Equality, ordering and hashing use only the interface name and key, so a transient copy made by
 * MakeTransient equals its source. A key placed in a VallaraRemoteCollection points back to it and
 * forwards query counting there. That link is not serialized, so a deserialized key stops counting
 * until it is linked again.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Proxy;
using Valdera.Proxy.Main;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemoteKey : VallaraValue, IComparable
    {
        private readonly string _interfaceName;
        private readonly string _key;
        private readonly int _builderId;
        private readonly VallaraTimestamp _deletedStamp;
        private readonly bool _isTransient;

        [NonSerialized]
        private VallaraRemoteCollection _remoteCollection;

        private String _uniqueIndexName;

        /// <summary>
        /// -1 means the key has no position in an issued collection, which makes the collection
        /// skip preloading for it.
        /// </summary>
        private int _indexInIssuedCollection = -1;

        private VallaraRemoteKey(string interfaceName, string key, int builderId, VallaraTimestamp deletedStamp, bool isTransient)
        {
            _interfaceName = interfaceName;
            _key = key;
            _builderId = builderId;
            _deletedStamp = deletedStamp;
            _isTransient = isTransient;
        }


        public VallaraRemoteKey(string interfaceName, string key, int builderId)
            : this(interfaceName, key, builderId, null, false)
        {
        }

        /// <summary>
        /// Leaves _isTransient false, the same as the three-argument constructor.
        /// </summary>
        public VallaraRemoteKey(string interfaceName, string key, int builderId, VallaraTimestamp deletedStamp)
        {
            _interfaceName = interfaceName;
            _key = key;
            _builderId = builderId;
            _deletedStamp = deletedStamp;
        }

        public string InterfaceName
        {
            get { return _interfaceName; }
        }

        public bool IsTransient
        {
            get { return _isTransient; }
        }

        public string Key
        {
            get { return _key; }
        }

        public int BuilderId
        {
            get { return _builderId; }
        }

        public VallaraTimestamp DeletedStamp
        {
            get { return _deletedStamp; }
        }

        internal string UniqueIndexName
        {
            get { return _uniqueIndexName; }
            set { _uniqueIndexName = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Orders by interface name, then by key, using culture-sensitive string comparison, and
        /// both strings must be non-null or this throws. A null or non-key argument returns 1, so
        /// this key sorts after it and Equals reports false.
        /// </summary>
        public int CompareTo(Object obj)
        {
            VallaraRemoteKey other = obj as VallaraRemoteKey;
            if (other == null)
                return 1;

            int rc = _interfaceName.CompareTo(other._interfaceName);
            if (rc != 0)
                return rc;

            return Key.CompareTo(other.Key);
        }

        public override Boolean Equals(Object obj)
        {
            return this.CompareTo(obj) == 0;
        }

        /// <summary>
        /// Consistent with Equals because it uses the same two strings; the sum may wrap around
        /// silently in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            return _interfaceName.GetHashCode() + Key.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Does nothing for a key not linked to a collection, such as one received by
        /// deserialization.
        /// </summary>
        internal void IncrementQueryCount(PrinoraRelay relay, VallaraProperty[] properties, ref Boolean allPropertyHasBeenPreloaded)
        {
            VallaraRemoteCollection remoteCollection = this.RemoteCollection;
            if (remoteCollection == null)
                return;

            remoteCollection.IncrementQueryCount(relay, this, properties, ref allPropertyHasBeenPreloaded);
        }

        /// <summary>
        /// The copy keeps the identity fields but drops the collection link, unique index name and
        /// index, which go back to their defaults.
        /// </summary>
        internal VallaraRemoteKey MakeTransient()
        {
            return new VallaraRemoteKey(_interfaceName, Key, _builderId, _deletedStamp, true);
        }

        public override string ToString()
        {
            return _interfaceName + "/" + Key;
        }

        internal VallaraRemoteCollection RemoteCollection
        {
            get { return _remoteCollection; }
            set { _remoteCollection = value; }
        }

        internal int IndexInIssuedCollection
        {
            get { return _indexInIssuedCollection; }
            set { _indexInIssuedCollection = value; }
        }
    }
}
