using System;

using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Http
{
	/// <summary>
	/// Summary description for ISessionHandler.
	/// </summary>
	public interface ISessionHandler
	{
		/// <summary>
		/// The filter is untyped, so each implementation defines which filter objects it
		/// understands.
		/// </summary>
		VallaraList<ISession>	GetSessionList(Object filter);
		void InvalidateSession(string sessionKey);
	}
}
