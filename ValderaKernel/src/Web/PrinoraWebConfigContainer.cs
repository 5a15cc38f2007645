/*
 * Keeps mail settings in static fields that InitConfig fills from SctConfiguration, passing "none"
 * as the default for the SMTP host and false as the default for mail logging. A single static
 * instance is created when the class is first initialized.
 */
namespace Valdera.Kernel.Web
{
	using System.Web;
	using Sage.Common.Tools.Configuration;
	using log4net;

	using Valdera.Kernel.Core;
	using static Valdera.Kernel.Core.VallaraConfiguration;

	#region PrinoraWebConfigContainer
	public class PrinoraWebConfigContainer : AbstractConfigContainer
	{
		// -----------------------------------
		// Membres
		// -----------------------------------
		#region Web Configuration Members  
		internal static string SmtpHost = "none";
		/// <summary>
		/// Other kernel web code reads these fields directly; until InitConfig runs they hold their
		/// initializer values.
		/// </summary>
		internal static bool LogMailSent = false;
		#endregion

		#region private
		// -----------------------------------
		// Membres
		// -----------------------------------
		private static PrinoraWebConfigContainer ConfigContainer = new PrinoraWebConfigContainer();
		#endregion


		// -----------------------------------
		// Getion du Container
		// -----------------------------------

		protected override void InitConfig()
		{
			// Web Configuration 
			SmtpHost = SctConfiguration.GetStringValue(VallaraConfigurationKeys.MailerSmtpHost, "none");
			LogMailSent = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MailerLogMailSent, false); 
		}
	}

	#endregion

}
