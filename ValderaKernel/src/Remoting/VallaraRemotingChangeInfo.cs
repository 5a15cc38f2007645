/*
 * Serializable change report carrying the current tick, a cache id and session id, and a ClassInfo
 * for each interface with an entry count and the indices of modified entries. The outer
 * constructor is internal, so only this assembly builds reports, while ClassInfo is public and has
 * no setters.
 */
using System;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemotingChangeInfo
    {
        private readonly long _currentTick;
        private readonly ClassInfo[] _classDetails;

        private readonly string _cacheId;
        private readonly long _cacheSessionId;

        /// <summary>
        /// The arrays are stored as given, so later changes made by the caller show through the
        /// report.
        /// </summary>
        internal VallaraRemotingChangeInfo(long currentTick, ClassInfo[] classDetails, string cacheId, long cacheSessionId)
        {
            _currentTick = currentTick;
            _classDetails = classDetails;
            _cacheId = cacheId;
            _cacheSessionId = cacheSessionId;
        }
        public long CurrentTick
        {
            get { return _currentTick; }
        }

        public ClassInfo[] ClassDetails
        {
            get { return _classDetails; }
        }

        public string CacheId
        {
            get { return _cacheId; }
        }

        public long CacheSessionId
        {
            get { return _cacheSessionId; }
        }

        [Serializable]
        public class ClassInfo
        {
            private string _interfaceName;
            private int _entryCount;
            /// <summary>
            /// These fields are not readonly, but nothing in this class writes to them after
            /// construction.
            /// </summary>
            private int[] _modifiedIndices;

            public ClassInfo(string interfaceName, int entryCount, int[] modifiedIndices)
            {
                _interfaceName = interfaceName;
                _entryCount = entryCount;
                _modifiedIndices = modifiedIndices;
            }

            public string InterfaceName
            {
                get { return _interfaceName; }
            }

            public int EntryCount
            {
                get { return _entryCount; }
            }

            public int[] ModifiedIndices
            {
                get { return _modifiedIndices; }
            }
        }
    }
}
