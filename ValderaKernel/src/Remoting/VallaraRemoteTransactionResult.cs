/*
 * Serializable result of a remote transaction, pairing the errors it raised with a key map; both
 * are stored as given.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemoteTransactionResult
    {
        private readonly VallaraErrorContainer _errorContainer;
        private readonly VallaraHashtable _keyMap;

        public VallaraRemoteTransactionResult(VallaraErrorContainer errorContainer, VallaraHashtable keyMap)
        {
            _errorContainer = errorContainer;
            _keyMap = keyMap;
        }

        public VallaraErrorContainer ErrorContainer
        {
            get { return _errorContainer; }
        }

        public VallaraHashtable KeyMap
        {
            get { return _keyMap; }
        }
    }
}
