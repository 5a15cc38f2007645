namespace Valdera.Kernel.Expressions
{
	/// <summary>
	/// Summary description for VallaraOperation.
	/// </summary>
	public interface VallaraOperation 
	{
		/// <summary>
		/// Returns whether the operation was applied to the given target.
		/// </summary>
		bool ApplyTo(VallaraOperationTarget exp, VallaraOperationParameter parameter);
	}
}
