/*
 * Mail sender callbacks: one for log messages and one for exceptions.
 */
using System;
using System.Net.Mail;

namespace Valdera.Kernel.Web.Mail
{
	public delegate		void	VallaraMailSenderLogDelegate(string message);
	public delegate		void	VallaraMailSenderExceptionErrorDelegate(Exception ex);
}
