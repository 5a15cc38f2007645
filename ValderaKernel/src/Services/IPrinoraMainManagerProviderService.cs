/*
 * A registry of main managers supporting register, unregister, clear and reset. It also looks up
 * the main manager for a base object instance by type, given either as a generic argument
 * constrained to VallaraMainManager or as a System.Type.
 */
using Sage.Common.Tools.Services;

using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Services{

	public interface IPrinoraMainManagerProviderService:ISctService{

		void 						RegisterMainManager(PrinoraBaseMainManager mainManager);
		void						UnRegisterMainManager(PrinoraBaseMainManager mainManager);
		void						ClearRegisteredMainManagers();

		MainManagerType				GetMainManager<MainManagerType>(VallaraBaseObject instance)	where		MainManagerType:VallaraMainManager;
		VallaraMainManager				GetMainManager(System.Type mainMngType, 	VallaraBaseObject instance);
		bool						IsRegistered<MainManagerType>()				where		MainManagerType:VallaraMainManager;

		void						Reset();

	}
}
