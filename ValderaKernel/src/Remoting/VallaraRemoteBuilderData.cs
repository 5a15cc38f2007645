/*
 * Serializable, immutable record of one create, update or delete of a remote object, holding its
 * key, builder id, property values, tick and a bit set of properties. The constructor stores the
 * given array and bit set as they are, so any caller sharing them sees the same instances.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemoteBuilderData
    {
        private readonly ActionEnum _action;
        private readonly VallaraRemoteKey _key;
        private readonly int _builderId;
        private readonly Object[] _values;
        private readonly long _tick;
        private readonly VallaraBitSet _propertyBits;

        public VallaraRemoteBuilderData(ActionEnum action, VallaraRemoteKey key, int builderId, Object[] values, long tick, VallaraBitSet propertyBits)
        {
            _action = action;
            _key = key;
            _builderId = builderId;
            _values = values;
            _tick = tick;
            _propertyBits = propertyBits;
        }

        public ActionEnum Action
        {
            get { return _action; }
        }

        public VallaraRemoteKey Key
        {
            get { return _key; }
        }

        public int BuilderId
        {
            get { return _builderId; }
        }

        public Object[] Values
        {
            get { return _values; }
        }

        public long Tick
        {
            get { return _tick; }
        }

        public VallaraBitSet PropertyBits
        {
            get { return _propertyBits; }
        }

        /// <summary>
        /// A closed set of actions: the constructor is private, so only Create (1), Update (2) and
        /// Delete (3) exist.
        /// </summary>
        [Serializable]
        public sealed class ActionEnum : VallaraEnum
        {
            private ActionEnum(int i)
                : base(i)
            { }

            public static readonly ActionEnum Create = new ActionEnum(1);
            public static readonly ActionEnum Update = new ActionEnum(2);
            public static readonly ActionEnum Delete = new ActionEnum(3);

            /// <summary>
            /// Static fields initialise in textual order, so the three values are already set when
            /// this domain is created.
            /// </summary>
            public static readonly Domain DefaultDomain = new Domain(typeof(ActionEnum), true);
        }
    }
}
