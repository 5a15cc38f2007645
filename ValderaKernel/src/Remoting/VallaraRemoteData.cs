/*
 * Serializable, immutable snapshot of one remote object's values for an interface and key, with
 * the tick it was taken at and a tracking hash; the values array is stored as given, not copied.
 */
using System;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public sealed class VallaraRemoteData
    {
        private readonly object[] _values;
        private readonly long _tick;
        private readonly int _trackingHash;
        private readonly string _interfaceName;
        private readonly VallaraRemoteKey _key;

        public VallaraRemoteData(String interfaceName, VallaraRemoteKey key, Object[] values, long tick, int trackingHash)
        {
            _interfaceName = interfaceName;
            _key = key;
            _values = values;
            _tick = tick;
            _trackingHash = trackingHash;
        }

        public string InterfaceName
        {
            get { return _interfaceName; }
        }

        public VallaraRemoteKey Key
        {
            get { return _key; }
        }

        public object[] Values
        {
            get { return _values; }
        }

        public long Tick
        {
            get { return _tick; }
        }

        public int TrackingHash
        {
            get { return _trackingHash; }
        }
    }
}
