using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta 
{
	/// <summary>
	/// Transaction mode, used by server side layers, the client side layer must use ObjectBuilder
	/// ObjectBuider     : standard mode, the server process the object builder without validation
	/// ReplicationFile  : special mode, used by a replica server very closed to the ReplicationFile mode
	/// </summary>
	public enum VallaraTransactionMode 
	{
		/// <summary>
		/// ObjectBuilder is the first member, value 0, so it is the default for an unset field.
		/// </summary>
		ObjectBuilder,	
		ReplicationFile		
	}		
}
