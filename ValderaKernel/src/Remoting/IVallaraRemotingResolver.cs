/*
 * A resolver that maps a remote key to an object.
 */
namespace Valdera.Kernel.Remoting{

	public interface IVallaraRemotingResolver{

		object Resolve(VallaraRemoteKey key);
	}
}
