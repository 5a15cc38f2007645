/*
 * Holds retry counts and timeouts for service calls as static fields. Each field starts with a
 * built-in default. InitConfig overwrites every field from SctConfiguration, and a key that is not
 * set keeps the same default value.
 */
using Valdera.Kernel.Core;

using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Service
{
	public class PrinoraServiceConfigContainer : VallaraConfiguration.AbstractConfigContainer
	{
		public static int SendAttempts = 3;
		public static int TimeoutMillis = 5000;
		public static int SendAttemptsPaymentCheckLink = 3;
		public static int TimeoutMillisPaymentCheckLink = 60000;
		public static int SendAttemptsPayment = 3;
		public static int TimeoutMillisPayment = 300000;

		protected override void InitConfig()
		{
			SendAttempts = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServiceSendAttempts, 3);
			TimeoutMillis = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServiceTimeoutMillis, 5000);
			SendAttemptsPaymentCheckLink = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServicePaymentSendAttempts, 3);            
			TimeoutMillisPaymentCheckLink = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServicePaymentTimeoutMillis, 60000);
			SendAttemptsPayment = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServicePaymentSendAttempts, 3);            
			TimeoutMillisPayment = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ServicePaymentTimeoutMillis, 300000);
		}

		/// <summary>
		/// Declared after the default fields, because static initializers run in textual order.
		/// Anything set while constructing this instance is therefore not overwritten by those
		/// defaults afterwards.
		/// </summary>
		private static PrinoraServiceConfigContainer ConfigContainer = new PrinoraServiceConfigContainer();
	}
}
