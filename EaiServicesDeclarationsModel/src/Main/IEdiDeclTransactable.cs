using ValderaMeta = Valdera.Kernel.Meta;

namespace Eai.Services.Declarations.Model.Main
{
	/// <summary>
	/// Base interface for all transactable edi declarations
	/// </summary>
	public interface IEdiDeclTransactable : ValderaMeta.VallaraTransactable, ValderaMeta.IVallaraInstanceIdHolder
	{
		/// <summary>
		/// The related EdiMainManager instance.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Must stay for consistency")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Must stay for consistency")]
        IEdiMainManager MainManager { get; }
	}
}
