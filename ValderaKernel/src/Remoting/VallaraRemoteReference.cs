/*
 * Stands in for a remote object during serialization. FillSerializationInfo writes a resolver id
 * and a key and sets the serialized type to this class, so deserialization runs the protected
 * constructor, which looks the object up through VallaraRemotingRegistry. Because the class
 * implements IObjectReference, GetRealObject then hands back the resolved object in place of this
 * reference.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemoteReference : IObjectReference, ISerializable
    {
        private const String KeyTag = "Key";
        private const String ResolverIdTag = "ResolverId";

        private Object _deserialized;

        protected internal VallaraRemoteReference(SerializationInfo info, StreamingContext context)
        {
            String resolverId = info.GetString(ResolverIdTag);
            VallaraRemoteKey remoteKey = (VallaraRemoteKey)info.GetValue(KeyTag, typeof(VallaraRemoteKey));
            _deserialized = VallaraRemotingRegistry.Resolve(resolverId, remoteKey);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand,
        SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Instances are never written out themselves; only FillSerializationInfo produces
            // their data.
            throw new VallaraException("invalid call to GetObjectData");
        }

        [SecurityPermissionAttribute(SecurityAction.Demand,
        SerializationFormatter = true)]
        public Object GetRealObject(StreamingContext context)
        {
            return _deserialized;
        }

        public static void FillSerializationInfo(SerializationInfo info, String resolverId, VallaraRemoteKey remoteKey)
        {
            info.SetType(typeof(VallaraRemoteReference));

            info.AddValue(KeyTag, remoteKey);
            info.AddValue(ResolverIdTag, resolverId);
        }
    }
}
