namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Defines a responsibility for VallaraMainManager server common things management
	/// a mainmanager manages all the instances of a program (be it in the same process or in another)
	/// </summary>
	public interface VallaraManager
	{
		/// <summary>
		/// Each manager points back to the main manager it belongs to.
		/// </summary>
		VallaraMainManager				VallaraMainManager
		{
			get;
		}
	}	
}
