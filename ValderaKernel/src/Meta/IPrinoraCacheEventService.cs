namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for PrinoraCacheEventService.
	/// </summary>
	public interface IPrinoraCacheEventService : Sage.Common.Tools.Services.ISctService
	{
		/// <summary>
		/// Both credentials come back as out parameters and must be assigned on every path.
		/// </summary>
		void NeedPrivilegedDbCredentials(out string login, out string password);
	}
}
