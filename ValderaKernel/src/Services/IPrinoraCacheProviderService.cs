/*
 * A service that creates, gets, lists and removes caches keyed by PrinoraCacheId, creates tenants
 * by name, and is initialized from a cache container.
 */
using System.Collections.Generic;

using Sage.Common.Tools.Services;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Services{

	public interface IPrinoraCacheProviderService:ISctService{

		VallaraCache							GetCache(PrinoraCacheId cacheId);

		VallaraCache							CreateCache(PrinoraCacheId cacheId, bool bInit);
		void								CreateTenant(string tenantName);

		IEnumerable<VallaraCache>				GetAllCaches();

		void								Init(PrinoraCacheContainer cacheContainer);

		bool								RemoveCache(PrinoraCacheId cacheId, bool withData);
	}
}
