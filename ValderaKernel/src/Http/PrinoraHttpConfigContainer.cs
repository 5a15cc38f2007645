/*
 * Holds HTTP proxy and web server settings as static fields. They start with built-in defaults and
 * are replaced from SctConfiguration when InitConfig runs. The static initializer creates one
 * private instance, and every caller shares the same fields.
 */
using System;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Http
{
	public class PrinoraHttpConfigContainer : VallaraConfiguration.AbstractConfigContainer
	{
		#region Internal fields

		public static bool UseProxy = false;
		public static string UrlProxy = "";
		public static string LoginProxy = "";
		public static string PwdProxy = "";
		public static string VirtualDirectory = "";
		public static string WebServerName = "localhost";
		public static string WebServerIp = "127.0.0.1";
		public static bool RemapUrl = false;
		public static bool IsTestServer = false;

		/// <summary>
		/// Read once during type initialization and readonly, so InitConfig does not refresh it.
		/// </summary>
		public static readonly bool IsHttpsEnabled = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.WebHttpsEnabled, false);

		public static string LocalFolder = "<missing>";

		#endregion

		private static PrinoraHttpConfigContainer ConfigContainer = new PrinoraHttpConfigContainer();

		protected override void InitConfig()
	    {
			UseProxy = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.HttpUtilsUseProxy, false);
			UrlProxy = SctConfiguration.GetStringValue(VallaraConfigurationKeys.HttpUtilsProxyUrl, "");
			LoginProxy = SctConfiguration.GetStringValue(VallaraConfigurationKeys.HttpUtilsProxyLogin, "");
			PwdProxy = SctConfiguration.GetStringValue(VallaraConfigurationKeys.HttpUtilsProxyPwd, "");

			VirtualDirectory = SctConfiguration.GetStringValue(VallaraConfigurationKeys.WebVirtualDirectory, "");
			// This key comes from SctConfigurationKeys, and its fallback is the application host
			// name rather than the field's initial localhost.
			WebServerName = SctConfiguration.GetStringValue(SctConfigurationKeys.WebServerName, VallaraHttpApplication.HostName);
			WebServerIp = SctConfiguration.GetStringValue(VallaraConfigurationKeys.WebServerIp, "127.0.0.1");
			RemapUrl = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.WebRemapUrl, false);
			IsTestServer = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.WebIsTestServer, false);

			LocalFolder = SctConfiguration.GetStringValue(VallaraConfigurationKeys.WebApplicationFolder, "<missing>");
			// Drops a single trailing backslash, so a folder configured as "X\" is stored as "X".
			// Only one character is removed.
			if (LocalFolder.EndsWith("\\"))
				LocalFolder = LocalFolder.Substring(0, LocalFolder.Length - 1);
		}

	}
}
