namespace Valdera.Kernel.Core
{
	/// <summary>
	/// Summary description for VallaraLocalProvider.
	/// </summary>
	public interface IVallaraLocalProvider 
	{
		/// <summary>
		/// Resolves text by id. The overload with returnNull lets the caller choose how a missing
		/// id is reported.
		/// </summary>
		string GetLocalizedString(string id);
		string GetLocalizedString(string id, bool returnNull);
	}
}
