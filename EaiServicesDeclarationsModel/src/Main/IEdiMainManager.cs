using Valdera.Kernel.Meta;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Shell.Model.Main;
using Sage.Common.Tools.Services;

namespace Eai.Services.Declarations.Model.Main
{
	/// <summary>
	/// Manages the main concept and provide general purpose methods.
	/// </summary>
	public partial interface IEdiMainManager : VallaraMainManager, ISctServiceContainerProvider
	{
		/// <summary>
		/// Provides access to the declarationManager
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Declaration manager is dynamically assigned to this property" )]
		IEdiDeclarationManager DeclarationManager { get; }

		/// <summary>
		/// Retrieve the EAI Manager Plug-in
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "EAI Manager is dynamically assigned to this property" )]
		IEaiMainManager EaiMainManager { get; }
	}
}
