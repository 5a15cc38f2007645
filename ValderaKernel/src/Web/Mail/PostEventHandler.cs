/*
 * A handler that takes a mail message and post event arguments.
 */
namespace Valdera.Kernel.Web.Mail
{
	public delegate void 		PostEventHandler(VallaraMailMessage mess, VallaraMailPostEventHandlerArgs args);
}
