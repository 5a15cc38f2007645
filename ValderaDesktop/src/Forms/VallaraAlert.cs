/*
 * Static helpers that show standard message boxes with a fixed icon and caption for each kind of
 * message. Captions come from VallaraFormsStringsBase unless a caller passes one, and the Error
 * overloads funnel into Error(caption, message). YesNo and Confirm return true only when Yes is
 * pressed, while YesNoCancel returns the raw DialogResult.
 */
using System;
using System.Windows.Forms;
using Valdera.Kernel.Core;

namespace Valdera.Desktop.Forms
{
	/// <summary>
	/// Abstract, and every member is static and called on the class.
	/// </summary>
	public abstract class VallaraAlert
	{
		public static void Ok(string title, string message)
		{
			MessageBox.Show(message, title, MessageBoxButtons.OK ,MessageBoxIcon.Information);
		}

		/// <summary>
		/// Shows only ex.Message. VallaraErrorDialog shows the details and the stack trace.
		/// </summary>
		public static void Error(Exception ex)
		{
			Error(ex.Message);
		}

		public static void Error(string message)
		{
			Error(VallaraFormsStringsBase.CaptionError,message);
		}

		public static void Error(string caption, string message)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK ,MessageBoxIcon.Error);
		}

		public static void Warning(string message)
		{
			// Uses the error caption with the warning icon.
			Warning(VallaraFormsStringsBase.CaptionError,message);
		}

		public static void Warning(string caption, string message)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK ,MessageBoxIcon.Warning);
		}

		public static void Failure(string message)
		{
			MessageBox.Show(message,VallaraFormsStringsBase.FailureCaption,MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		public static void Success(string message)
		{
			MessageBox.Show(message,VallaraFormsStringsBase.SuccessCaption,MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		public static void Information(string message)
		{
			// The single-argument form reuses the success caption.
			MessageBox.Show(message,VallaraFormsStringsBase.SuccessCaption,MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		public static void Information(string caption, string message)
		{
			MessageBox.Show(message,caption,MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		public static void Niy()
		{
			// The NIY caption string is shown both as the text and as the title.
			MessageBox.Show(VallaraFormsStringsBase.NiyCaption,VallaraFormsStringsBase.NiyCaption,MessageBoxButtons.OK ,MessageBoxIcon.Error);
		}

		public static void Fatal(string message)
		{
			MessageBox.Show(message,VallaraFormsStringsBase.FatalCaption,MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		public static DialogResult YesNoCancel(string caption,string message, bool yesDefault)
		{
			MessageBoxDefaultButton db;
			// Button1 is Yes and Button2 is No for YesNoCancel, so yesDefault=false makes No the
			// choice for Enter.
			if(yesDefault)
			{
				db = MessageBoxDefaultButton.Button1;
			}
			else
			{
				db = MessageBoxDefaultButton.Button2;
			}

			return MessageBox.Show(message, caption, 
			MessageBoxButtons.YesNoCancel ,MessageBoxIcon.Question, db);
		}

		public static bool YesNo(string caption,string message)
		{
			return MessageBox.Show(message, caption, 
				MessageBoxButtons.YesNo ,MessageBoxIcon.Question)==DialogResult.Yes;
		}

		public static bool Confirm(string caption, string message, bool yesDefault)
		{
			MessageBoxDefaultButton db;
			if(yesDefault)
			{
				db = MessageBoxDefaultButton.Button1;
			}
			else
			{
				db = MessageBoxDefaultButton.Button2;
			}

			// Returns true only for Yes. With yesDefault false, pressing Enter picks No and gives
			// false.
			return MessageBox.Show(message, caption, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning, db)==DialogResult.Yes;
		}
	}
}
