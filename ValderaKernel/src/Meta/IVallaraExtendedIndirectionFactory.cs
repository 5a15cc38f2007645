namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Adds a lookup of the indirection's PK properties, with a reverse flag.
	/// </summary>
	public interface IVallaraExtendedIndirectionFactory : IVallaraIndirectionFactory
	{
		VallaraProperty[] GetIndirectionPKProperties(bool reverse);
	}
}
