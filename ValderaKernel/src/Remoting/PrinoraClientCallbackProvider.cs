/*
 * A remotable callback object that holds child callback providers keyed by their exact runtime
 * type. Subclasses add children through RegisterSubCallback. Callers retrieve them through
 * GetSubCallback, which returns the provider itself when the requested type is its own type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Services;

namespace Valdera.Kernel.Remoting
{
    public class PrinoraClientCallbackProvider: MarshalByRefObject
    {
        #region Attributes...

        Dictionary<Type, PrinoraClientCallbackProvider> _subCallbackByType = new Dictionary<Type, PrinoraClientCallbackProvider>();

        #endregion
        #region Constructors...

        protected internal PrinoraClientCallbackProvider()
        {
        }

        #endregion
        #region Internal...

        protected void RegisterSubCallback(PrinoraClientCallbackProvider subCallBack)
        {
            // Registering a second provider of the same runtime type replaces the first.
            _subCallbackByType[subCallBack.GetType()] = subCallBack; 
        }
        public SubCallbackType GetSubCallback<SubCallbackType>() where SubCallbackType: PrinoraClientCallbackProvider
        {
            if (typeof(SubCallbackType) == this.GetType())
                return (SubCallbackType)(object)this;

            // The lookup uses the exact type, so a registered subclass of SubCallbackType is not
            // found and the indexer throws KeyNotFoundException.
            return (SubCallbackType)(object)_subCallbackByType[typeof(SubCallbackType)];

        }
        #endregion
    }
}
