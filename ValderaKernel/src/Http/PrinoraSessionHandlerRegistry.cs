using System.Collections.Generic;

namespace Valdera.Kernel.Http
{
	/// <summary>
	/// The session handlers of the process (a page server registers itself when it starts).
	/// </summary>
	public static class PrinoraSessionHandlerRegistry
	{
		private static readonly List<ISessionHandler> _handlers = new List<ISessionHandler>();

		public static void RegisterSessionHandler(ISessionHandler handler)
		{
			lock (_handlers)
			{
				if (!_handlers.Contains(handler))
					_handlers.Add(handler);
			}
		}
	}
}
