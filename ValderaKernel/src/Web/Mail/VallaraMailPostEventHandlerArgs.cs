/*
 * Carries the sending object and the mapped send status to post-send handlers.
 */
using System;

namespace Valdera.Kernel.Web.Mail
{
	public class VallaraMailPostEventHandlerArgs : EventArgs
	{
		public VallaraMailSender sender;
		public VallaraMailSendMessageStatus status;
		
	}
}
