using System;
using System.Drawing;
using System.Windows.Forms;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Waits, in a modal window, until the declarations queued for sending have left the queue;
	/// Annuler stops the service's status polling and takes them back to ReadyToSend.
	/// </summary>
	internal class EdiFormWaitEnd : Form
	{
		private EdiVatDesktopService _desktopService;
		private Timer _timer;

		public EdiFormWaitEnd()
		{
			Text = "Envoi des déclarations";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 100);
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "Des déclarations sont en cours d'envoi, veuillez patienter...";
			Controls.Add(label);
			Button cancel = new Button();
			cancel.Text = "Annuler";
			cancel.Dock = DockStyle.Bottom;
			cancel.Click += new EventHandler(_cancel_Click);
			Controls.Add(cancel);
			CancelButton = cancel;
			_timer = new Timer();
			_timer.Interval = 500;
			_timer.Tick += new EventHandler(_timer_Tick);
		}

		/// <summary>
		/// Shown over the main window; closes itself once the service's queue is empty.
		/// </summary>
		public DialogResult ShowDialog(EdiVatDesktopService desktopService)
		{
			_desktopService = desktopService;
			_timer.Start();
			try
			{
				return ShowDialog(desktopService.DesktopManager.MainForm);
			}
			finally
			{
				_timer.Stop();
			}
		}

		private void _cancel_Click(object sender, EventArgs e)
		{
			_desktopService.CancelProcessStatus();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			if (!_desktopService.IsDeclarationInQueue())
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
