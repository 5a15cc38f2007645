/*
 * A service that opens, closes, counts and checks main manager sessions keyed by client Guid, and
 * lists client ids together with their IP addresses.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Sage.Common.Tools.Services;

namespace Valdera.Kernel.Remoting{
	public interface IPrinoraRemoteSessionsManagerService : ISctService
	{


			void 					OpenMainManagerSession(System.Guid clientId);
			void 					CloseMainManagerSession(System.Guid clientId);
			int 					GetMainManagerSessionsCount();
			bool					HasMainManagerSession(System.Guid clientId);

			IEnumerable<System.Guid>GetClientIds();
			IPAddress				GetClientIPAddress(System.Guid clientId);

	}
}
