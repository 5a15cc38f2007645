/*
 * Holds the thread pool size in a static field that starts at 10 and is replaced by the configured
 * ThreadPoolSize value, itself defaulting to 10, when InitConfig runs.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;

using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Threading
{
	/// <summary>
	/// Conteneur de configuration global pour l'architecture de threads.
	/// </summary>
	public class PrinoraThreadingConfigContainer : VallaraConfiguration.AbstractConfigContainer
	{
		internal static int PoolSize = 10;

		private static PrinoraThreadingConfigContainer ConfigContainer = new PrinoraThreadingConfigContainer();

		protected override void InitConfig()
		{
			PoolSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ThreadPoolSize, 10); 
		}
	}
}
