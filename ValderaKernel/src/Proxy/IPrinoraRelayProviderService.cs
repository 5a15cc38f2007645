/*
 * A service that registers relays and fetches one back by its PrinoraRelay-derived type.
 */
using Sage.Common.Tools.Services;

using Valdera.Proxy.Main;

namespace Valdera.Kernel.Proxy{

	public interface 	IPrinoraRelayProviderService:ISctService{

		void						RegisterRelay(PrinoraRelay relay);
		RelayType 					GetRelay<RelayType>() where RelayType:PrinoraRelay;
	}




}
