/*
 * Shell dialogs built on one base that stacks controls top to bottom and keeps a strip of buttons
 * along the bottom edge. Each subclass adds labels, fields and buttons in its constructor, in the
 * order they should appear, and callers read its properties after ShowDialog. The appearance
 * dialog changes the grid live and raises events when it closes. The DADS-U wait dialog sends its
 * request on a background thread and closes itself through BeginInvoke. The message box maps the
 * shell's enums onto the Windows Forms ones and is owned by the main form.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Janus.Windows.GridEX;
using Eai.Shell.Kernel;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Shell.Desktop.Main;

namespace Eai.Shell.Desktop
{
	/// <summary>
	/// Base of the shell dialogs: a fixed dialog whose fields are stacked top to bottom, with its
	/// buttons at the bottom right.
	/// </summary>
	public class EaiDialog : Form
	{
		/// <summary>
		/// Top of the next field, starting at a 12-pixel margin; each AddField moves it down.
		/// </summary>
		private int _y = 12;
		/// <summary>
		/// Docked to the bottom and filled right to left, so the first button added is the
		/// rightmost one.
		/// </summary>
		private FlowLayoutPanel _buttons = new FlowLayoutPanel();

		public EaiDialog(string title)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The width of 420 fixes every field's width at 396; the height of 60 is replaced as
			// soon as the first field is added.
			ClientSize = new Size(420, 60);
			_buttons.FlowDirection = FlowDirection.RightToLeft;
			_buttons.Dock = DockStyle.Bottom;
			_buttons.Height = 36;
			Controls.Add(_buttons);
		}

		/// <summary>
		/// Places the control at the left margin and at _y, stretches it to the width minus both
		/// margins, moves _y past it with a 6-pixel gap, then grows the client height so the button
		/// strip stays below the last field. For example, a first field of height 20 sits at y 12,
		/// _y becomes 38, and the client height becomes 38 + 36 + 6 = 80.
		/// </summary>
		protected T AddField<T>(T control) where T : Control
		{
			control.Location = new Point(12, _y);
			control.Width = ClientSize.Width - 24;
			Controls.Add(control);
			_y += control.Height + 6;
			ClientSize = new Size(ClientSize.Width, _y + _buttons.Height + 6);
			return control;
		}

		protected Label AddLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			// AutoSize is off, so the height is measured with wrapping at the same 396-pixel width
			// that AddField will give the label, plus 4 pixels of padding.
			label.AutoSize = false;
			using (Graphics g = CreateGraphics())
				label.Height = (int)g.MeasureString(text, Font, ClientSize.Width - 24).Height + 4;
			return AddField(label);
		}

		protected Button AddButton(string text, DialogResult result)
		{
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			_buttons.Controls.Add(button);
			// An OK or Yes button answers Enter and a Cancel button answers Escape; a button with
			// DialogResult.None does not close the dialog.
			if (result == DialogResult.OK || result == DialogResult.Yes)
				AcceptButton = button;
			if (result == DialogResult.Cancel)
				CancelButton = button;
			return button;
		}
	}

	/// <summary>
	/// Portal connection: login, password, and as asked the folder shown, the keep-password and
	/// send-later choices.
	/// </summary>
	public class EaiConnexionDialog : EaiDialog
	{
		private TextBox _login = new TextBox();
		private TextBox _password = new TextBox();
		private CheckBox _keepPassword = new CheckBox();
		private CheckBox _sendLater = new CheckBox();

		public EaiConnexionDialog(string login, string password, string folder, bool loginReadOnly, bool withKeepPassword, bool withSendLater)
			: base(EaiShellDesktopBaseStrings.ConnexionTitle)
		{
			// The folder line is shown only when a folder is given.
			if (!string.IsNullOrEmpty(folder))
				AddLabel(EaiShellDesktopBaseStrings.FolderLabel + " " + folder);
			AddLabel(EaiShellDesktopBaseStrings.LoginLabel);
			AddField(_login).Text = login ?? "";
			_login.ReadOnly = loginReadOnly;
			AddLabel(EaiShellDesktopBaseStrings.PasswordLabel);
			AddField(_password).Text = password ?? "";
			_password.UseSystemPasswordChar = true;
			_keepPassword.Text = EaiShellDesktopBaseStrings.KeepPasswordText;
			// The box starts checked even when it is not shown, so KeepPassword reads true when
			// withKeepPassword is false; SendLater reads false when its box is hidden.
			_keepPassword.Checked = true;
			if (withKeepPassword)
				AddField(_keepPassword);
			_sendLater.Text = EaiShellDesktopBaseStrings.SendLaterText;
			if (withSendLater)
				AddField(_sendLater);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			AddButton(EaiShellDesktopBaseStrings.OkText, DialogResult.OK);
		}

		/// <summary>
		/// The login is trimmed but the password is returned exactly as typed.
		/// </summary>
		public string SagePortalLoginName { get { return _login.Text.Trim(); } }
		public string SagePortalPassword { get { return _password.Text; } }
		public bool KeepPassword { get { return _keepPassword.Checked; } }
		public bool SendLater { get { return _sendLater.Checked; } }
	}

	/// <summary>
	/// The address to which the portal sends the notifications of a declaration; OK needs an
	/// address with an @.
	/// </summary>
	public class EaiNotificationEMailDialog : EaiDialog
	{
		private TextBox _email = new TextBox();
		private CheckBox _persistent = new CheckBox();

		public EaiNotificationEMailDialog(ServiceTypeEnum type, string email, bool persistentEmail)
			: base(EaiShellDesktopBaseStrings.NotificationEMailTitle)
		{
			AddLabel(EaiShellDesktopBaseStrings.NotificationEMailLabel);
			AddField(_email).Text = email ?? "";
			_persistent.Text = EaiShellDesktopBaseStrings.PersistentEmailText;
			_persistent.Checked = persistentEmail;
			AddField(_persistent);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			Button ok = AddButton(EaiShellDesktopBaseStrings.OkText, DialogResult.OK);
			// OK is enabled only when an @ follows at least one character of the trimmed address:
			// "a@b" enables it, while "@b" (index 0) and "" (index -1) do not. The check runs
			// again on every text change.
			ok.Enabled = EMail.IndexOf('@') > 0;
			_email.TextChanged += delegate { ok.Enabled = EMail.IndexOf('@') > 0; };
		}

		public string EMail { get { return _email.Text.Trim(); } }
		public bool PersistentEmail { get { return _persistent.Checked; } }
	}

	/// <summary>Confirms a deletion; the box turns the question off for the next ones.</summary>
	public class EaiSuppressionDialog : EaiDialog
	{
		private Label _label;
		private CheckBox _doNotAsk = new CheckBox();

		public EaiSuppressionDialog() : base(EaiShellDesktopBaseStrings.SuppressionTitle)
		{
			// The label starts empty; its text is set afterwards through the Label property.
			_label = AddLabel("");
			_label.Height = 40;
			_doNotAsk.Text = EaiShellDesktopBaseStrings.DoNotAskAgainText;
			AddField(_doNotAsk);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			AddButton(EaiShellDesktopBaseStrings.OkText, DialogResult.OK);
		}

		public string Label
		{
			get { return _label.Text; }
			set { _label.Text = value; }
		}

		/// <summary>
		/// Returns whether the "do not ask again" box is checked.
		/// </summary>
		public bool KeepConnectionTest { get { return _doNotAsk.Checked; } }
	}

	/// <summary>
	/// Appearance of a page's grid: grid lines and alternating colours, applied as they change;
	/// OK keeps them, Cancel goes back, Default applies the default layout.
	/// </summary>
	public class EaiApparenceDialog : EaiDialog
	{
		private GridEX _grid;
		private CheckBox _gridLines = new CheckBox();
		private CheckBox _alternating = new CheckBox();

		public event EventHandler GridStyleChanged;
		public event EventHandler GridStyleCanceled;
		public event EventHandler GridStyleDefaultApplied;

		public EaiApparenceDialog(EaiGridPage page, GridEX grid, GridEXLayout defaultLayout, object options)
			: base(EaiShellDesktopBaseStrings.ApparenceTitle)
		{
			_grid = grid;
			_gridLines.Text = EaiShellDesktopBaseStrings.GridLinesText;
			// Any grid-line setting other than None counts as checked; _apply turns a checked box
			// into Both and an unchecked one into None.
			_gridLines.Checked = grid.GridLines != GridLines.None;
			_alternating.Text = EaiShellDesktopBaseStrings.AlternatingColorsText;
			_alternating.Checked = grid.AlternatingColors;
			AddField(_gridLines).CheckedChanged += delegate { _apply(); };
			AddField(_alternating).CheckedChanged += delegate { _apply(); };
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			AddButton(EaiShellDesktopBaseStrings.OkText, DialogResult.OK);
			// With DialogResult.None this button leaves the dialog open. When a default layout was
			// given, the button replaces the grid's layout with a copy of it; it does not update
			// the two checkboxes.
			Button byDefault = AddButton(EaiShellDesktopBaseStrings.DefaultText, DialogResult.None);
			byDefault.Click += delegate
			{
				if (defaultLayout != null)
					grid.DesignTimeLayout = defaultLayout.CloneLayout(true);
				if (GridStyleDefaultApplied != null)
					GridStyleDefaultApplied(this, EventArgs.Empty);
			};
		}

		/// <summary>
		/// Writes both settings to the grid and refetches it, so each click is seen at once.
		/// </summary>
		private void _apply()
		{
			_grid.GridLines = _gridLines.Checked ? GridLines.Both : GridLines.None;
			_grid.AlternatingColors = _alternating.Checked;
			_grid.Refetch();
		}

		/// <summary>
		/// OK raises GridStyleChanged, and any other way of closing, including the title-bar close
		/// box, raises GridStyleCanceled. The dialog itself does not put the grid back, so that is
		/// left to the handler of GridStyleCanceled.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				if (GridStyleChanged != null)
					GridStyleChanged(this, EventArgs.Empty);
			}
			else if (GridStyleCanceled != null)
				GridStyleCanceled(this, EventArgs.Empty);
			base.OnFormClosed(e);
		}
	}

	/// <summary>DADS-U: Yes creates the declaration, No saves it in a text file, Cancel stops.</summary>
	public class EaiDADSUConfirmDialog : EaiDialog
	{
		public EaiDADSUConfirmDialog() : base(EaiShellDesktopBaseStrings.DADSUConfirmTitle)
		{
			AddLabel(EaiShellDesktopBaseStrings.DADSUConfirmText);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			// Because the strip flows right to left, the buttons read Oui, Non, Annuler from left
			// to right, and Oui is the accept button.
			AddButton("Non", DialogResult.No);
			AddButton("Oui", DialogResult.Yes);
		}
	}

	/// <summary>
	/// Sends the DADS-U insurance contract request to the portal while the user waits; gives the
	/// address to open, or the portal's error.
	/// </summary>
	public class EaiWaitDADSUInscriptionDialog : EaiDialog
	{
		private XmlDocument _document;
		private IEdiDeclarationManager _declarationManager;

		public EaiWaitDADSUInscriptionDialog() : base(EaiShellDesktopBaseStrings.WaitDADSUInscriptionTitle)
		{
			AddLabel(EaiShellDesktopBaseStrings.WaitDADSUInscriptionText);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
		}

		public string URL { get; private set; }
		public string ErrorMessage { get; private set; }

		/// <summary>
		/// The inputs are stored before ShowDialog because the thread started in OnShown reads
		/// them.
		/// </summary>
		public DialogResult Connect(XmlDocument document, IEdiDeclarationManager declarationManager)
		{
			_document = document;
			_declarationManager = declarationManager;
			return ShowDialog();
		}

		/// <summary>
		/// The thread starts only once the form is shown, so its window handle exists for the
		/// BeginInvoke in _send. As a background thread, it does not keep the process alive.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Thread thread = new Thread(_send);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Runs off the UI thread. It sets URL on success, or sets ErrorMessage from a failed
		/// result or a thrown exception, then sets DialogResult to OK on the UI thread, which
		/// closes the dialog. Connect therefore returns OK for both outcomes, and the caller must
		/// check URL or ErrorMessage; Cancel returns Cancel while the request keeps running.
		/// </summary>
		private void _send()
		{
			try
			{
				EdiResult result = _declarationManager.SendDadsuInscriptionDemande(_document.OuterXml, string.Empty);
				if (result.Result)
					URL = result.Url;
				else
					ErrorMessage = result.Message;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
			}
			BeginInvoke(new MethodInvoker(delegate { DialogResult = DialogResult.OK; }));
		}
	}

	/// <summary>Offers to test the portal connection before sending.</summary>
	public class EdiConnectionTestDialog : EaiDialog
	{
		private CheckBox _keep = new CheckBox();

		public EdiConnectionTestDialog() : base(EaiShellDesktopBaseStrings.ConnectionTestTitle)
		{
			AddLabel(EaiShellDesktopBaseStrings.ConnectionTestText);
			_keep.Text = EaiShellDesktopBaseStrings.KeepConnectionTestText;
			// The box starts checked.
			_keep.Checked = true;
			AddField(_keep);
			AddButton(EaiShellDesktopBaseStrings.CancelText, DialogResult.Cancel);
			AddButton(EaiShellDesktopBaseStrings.OkText, DialogResult.OK);
		}

		public bool KeepConnectionTest { get { return _keep.Checked; } }
	}

	public enum EaiMessageBoxIcon { Info, Warning, Error, Question }
	public enum EaiMessageButtons { OK, OKCancel, YesNo, YesNoCancel }

	/// <summary>Message box of the shell, titled with the application's name.</summary>
	public static class EaiMessageBox
	{
		public static DialogResult Show(string text, EaiMessageBoxIcon icon, EaiMessageButtons buttons)
		{
			// Info and any unlisted value map to Information.
			MessageBoxIcon i = icon == EaiMessageBoxIcon.Error ? MessageBoxIcon.Error : icon == EaiMessageBoxIcon.Warning ? MessageBoxIcon.Warning : icon == EaiMessageBoxIcon.Question ? MessageBoxIcon.Question : MessageBoxIcon.Information;
			// Parsed by name: OK, OKCancel, YesNo and YesNoCancel are also member names of
			// MessageBoxButtons, so each maps to the value with the same name.
			MessageBoxButtons b = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), buttons.ToString());
			// The message box is owned by the main form and titled with its text, or with an empty
			// title when there is no main form.
			return MessageBox.Show(EaiMainForm.Instance, text, EaiMainForm.Instance != null ? EaiMainForm.Instance.Text : "", b, i);
		}
	}
}
