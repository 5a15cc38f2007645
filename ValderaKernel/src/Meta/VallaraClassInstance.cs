namespace Valdera.Kernel.Meta
{
	public interface VallaraClassInstance
	{
		/// <summary>
		/// Returns the VallaraClass that describes this instance.
		/// </summary>
		VallaraClass			GetFactory();
	}
}
