using System;
using System.Linq;
using System.Web;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Remoting;

namespace Valdera.Proxy.Main
{
    /// <summary>
    /// VallaraProxyIdentityEnumerator
    /// <para>
    /// Dont use this type. Use the type exposed by the <see cref="IVallaraIdentityEnumerator"/> interface instead.
    /// </para>
    /// </summary>
    public class VallaraProxyIdentityEnumerator : IVallaraIdentityEnumerator
    {
        /* private fields */
        private readonly PrinoraRelay _relay;
        private readonly VallaraRemoteCollection _keys;
        private VallaraCollection _window;
        private int _index;

        #region public constructors
        /// <summary>
        /// Standard constructor for <see cref="VallaraProxyIdentityEnumerator"/>
        /// </summary>
        /// <param name="relay"><see cref="PrinoraRelay"/> where the instances exist</param>
        /// <param name="intf"><see cref="VallaraInterface"/> of the instance</param>
        /// <param name="keys">Collection of keys to the IVallaraBaseObject instances being enumerated</param>
        public VallaraProxyIdentityEnumerator(PrinoraRelay relay, VallaraInterface intf, VallaraRemoteCollection keys) 
        {
            _relay		= relay;
            _keys		= keys;
            _index		= -1; 
        }
        #endregion

        #region private methods
        private void _fillWindow() 
        {
            if ((_index % Valdera.Kernel.Proxy.PrinoraProxyConfigContainer.WindowSize) == 0)
            {
                _window = _relay.GetProxies(_keys, _index, Math.Min(Valdera.Kernel.Proxy.PrinoraProxyConfigContainer.WindowSize, _keys.Count - _index), false);
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Standard Enumerator method. Returns true if the enumeration has
        /// more elements.
        /// </summary>
        /// <returns>True if more values in enumeration</returns>
        public bool MoveNext()
        {
            ++_index;
            if (_index >= _keys.Count)
                return false;
            this._fillWindow();
            return true;
        }
        #endregion

        #region IVallaraIdentityCollectionEnumerator
        private VallaraBaseObject _getCurrentProxyInstance()
        {
            return (VallaraBaseObject)_window[(_index % Valdera.Kernel.Proxy.PrinoraProxyConfigContainer.WindowSize)];
        }

        /// <summary>
        /// Provides the value for the current item in the collection.  Value types are translated
        /// to strings on the server and converted to their native state on the proxy
        /// </summary>
        /// <returns>String. Value of the current row</returns>
        public string CurrentValue
        {
            get { return this._getCurrentProxyInstance().IdentityValue; }
        }

        /// <summary>
        /// Provides the description for the current item.
        /// </summary>
        /// <returns>String. Descrition for the current row.</returns>
        public string CurrentDescription
        {
            get { return this._getCurrentProxyInstance().FriendlyName; }
        }
        #endregion
    }
}
