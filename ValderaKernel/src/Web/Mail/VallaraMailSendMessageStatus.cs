/*
 * The three outcomes of sending a mail message, from success to failure.
 */
namespace Valdera.Kernel.Web.Mail
{

	public enum	VallaraMailSendMessageStatus{
		Succes,
		PartialSucess,
		Failure,
	}
}
