/*
 * Holds the remoting settings as static fields that the rest of the remoting code reads directly,
 * such as the callback port or port range that PrinoraRemotingHelper uses. Each field starts with
 * a built-in default. InitConfig then overwrites each field with its configured value and falls
 * back to the same default when the key is absent, so the two defaults must be changed together.
 */
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;
using static Valdera.Kernel.Core.VallaraConfiguration;

namespace Valdera.Kernel.Remoting
{
    public class PrinoraRemotingConfigContainer : AbstractConfigContainer
    {
        internal static int CallbackListeningPort = 8103;
        /// <summary>
        /// Null or empty means PrinoraRemotingHelper uses only CallbackListeningPort; otherwise the
        /// value must read "min-max", for example "9000-9010".
        /// </summary>
        internal static string CallbackListeningPortRange = null;
        internal static bool LogNotifications = false;

        public static int PortRangeStart = 8100;
        public static int PortRangeEnd = 20000;

        public static bool RegistrationLoopIfFail = true;
        public static int RegistrationLoopPeriod = 60;//seconds

        /// <summary>
        /// Defaults to the debug flag, both here and in InitConfig.
        /// </summary>
        public static bool BypassLifetimeManagement = VallaraCore.IsDebug;
        public static int HeartbeatTimeOutInSeconds = 60;//seconds

        private static PrinoraRemotingConfigContainer ConfigContainer = new PrinoraRemotingConfigContainer();

        protected override void InitConfig()
        {
            CallbackListeningPort = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyCallbackPort, 8103);
            CallbackListeningPortRange = SctConfiguration.GetStringValue(VallaraConfigurationKeys.ProxyCallbackPortRange, null);
            LogNotifications = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.RemoteNotificationsLogsEnabled, false);

            PortRangeStart = SctConfiguration.GetIntValue(VallaraConfigurationKeys.PortRangeStart, 8100);
            PortRangeEnd = SctConfiguration.GetIntValue(VallaraConfigurationKeys.PortRangeEnd, 20000);

            RegistrationLoopIfFail = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.RemoteAgentRegistrationLoop, true);
            RegistrationLoopPeriod = SctConfiguration.GetIntValue(VallaraConfigurationKeys.RemoteAgentRegistrationLoopPeriod, 60);

            BypassLifetimeManagement = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.RemoteAgentLifetimeServiceBypass, VallaraCore.IsDebug);

            HeartbeatTimeOutInSeconds = SctConfiguration.GetIntValue(VallaraConfigurationKeys.RemoteHeartbeatTimeOutInSeconds, 60);
        }
    }
}
