using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Threading;
using Sage.Common.Tools.Services;

namespace Valdera.Kernel.Meta {
	/// <summary>	
	/// Central class in Valdera for bookkeeping.
	/// If applications need to subclass, use the MainManagerFactory in
	/// order to make management framework create the right subclass
	/// </summary>	
	public delegate VallaraMainManager VallaraMainManagerCreateDelegate();
	
	/// <summary>
	/// Also an ISctServiceContainerProvider, so services are reached through the main manager.
	/// </summary>
	public interface VallaraMainManager : ISctServiceContainerProvider
	{
		VallaraTransactable					ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errors, bool acceptWarnings);

		IVallaraMappingContext				CreateMappingContext(VallaraObjectBuilder builder, bool trackModified);
		IVallaraExportManager				ExportManager
		{
			get;
		}
		
		/// <summary>
		/// Returns this manager as a subtype. The constraint admits only VallaraMainManager types.
		/// </summary>
		MainManagerType GetMainManager<MainManagerType>() where MainManagerType : VallaraMainManager;
		
		IVallaraDomainDescriptorManager		DomainDescriptorManager
		{
			get;
		}
		
		string DisplayName {get;}
		bool ScriptsAllowedForVariants {get;}
		
		IVallaraDomainParameterValueManager	DomainParameterValueManager
		{
			get;
		}
		
		bool IsInTransaction
		{
			get;
		}
		
		bool IsBoundToDataLayer
		{
			get;
		}
		
		PrinoraQueryContext		CreateQueryContext();
		PrinoraQueryContext		CreateQueryContext<InstanceType>() where InstanceType : VallaraTransactable;

		/// <summary>
		/// Row counts can be requested by type parameter or by factory, and both return int.
		/// </summary>
		int						GetRowCount<InstanceType>() where InstanceType : VallaraTransactable;
		int						GetRowCount(VallaraBaseObject.Factory factory);

		/// <summary>
		/// Async jobs are addressed by thread id, both for progress status and for cancellation.
		/// </summary>
		VallaraProgressThreadStatus GetProgressStatus(long threadId);
		
		void CancelAsyncJob(long threadId);
	}
}
