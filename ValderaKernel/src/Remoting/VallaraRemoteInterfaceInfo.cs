/*
 * Serializable carrier for an interface's default values, kept as the array passed in.
 */
using System;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public sealed class VallaraRemoteInterfaceInfo
    {
        private readonly object[] _defaultValues;

        public VallaraRemoteInterfaceInfo(object[] defaultValues)
        {
            _defaultValues = defaultValues;
        }

        public object[] DefaultValues
        {
            get { return _defaultValues; }
        }
    }
}
