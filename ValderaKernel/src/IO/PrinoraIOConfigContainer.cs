/*
 * Holds the compression buffer size (default 512) and a request folder path as static settings,
 * replaced from SctConfiguration when InitConfig runs. The path's fallback is built under the
 * common application data folder.
 */
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.IO
{
	public class PrinoraIOConfigContainer : VallaraConfiguration.AbstractConfigContainer
	{
		#region Internal fields

		internal static int CompressBufferSize = 512;
		internal static string KillHandleRequestPath = "<missing>";

		#endregion

		private static PrinoraIOConfigContainer ConfigContainer = new PrinoraIOConfigContainer();

		protected override void InitConfig()
	    {
			CompressBufferSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.FileCompressBufferSize, 512);
			KillHandleRequestPath = SctConfiguration.GetStringValue(VallaraConfigurationKeys.FileKillHandleRequestPath, VallaraApplicationData.CommonApplicationData + "\\Sage\\Kill Handle Service\\Request\\");
		}

	}
}
