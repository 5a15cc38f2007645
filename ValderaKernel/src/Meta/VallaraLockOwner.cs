namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for VallaraLockOwner.
	/// </summary>
	public interface VallaraLockOwner
	{
		/// <summary>
		/// A lock owner is identified only by its session id.
		/// </summary>
		string SessionId
		{
			get;
		}
	}
}
