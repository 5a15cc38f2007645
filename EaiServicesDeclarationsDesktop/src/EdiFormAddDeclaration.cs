/*
 * Builds a fixed-size modal dialog for choosing a declaration type and a file, then passes the
 * file's text to the service's PostDeclaration. Show handles the whole run: it creates and
 * disposes the form, and it posts only when the dialog returns OK and the path names an existing
 * file. The description is the file name and the creation stamp is the local time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Debug command "add declaration": posts a declaration file of the chosen type, as an outside
	/// caller would through the adaptor.
	/// </summary>
	internal class EdiFormAddDeclaration : Form
	{
		private ComboBox _type;
		private TextBox _file;

		private EdiFormAddDeclaration()
		{
			Text = "Ajouter une déclaration";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 110);
			_type = new ComboBox() { Left = 10, Top = 10, Width = 400, DropDownStyle = ComboBoxStyle.DropDownList };
			// The list holds every value of the enum in declared order. DropDownList stops the
			// user from typing a value that the cast in Show could not unbox.
			foreach (object type in Enum.GetValues(typeof(EdiDeclarationDeclarationTypeEnum)))
				_type.Items.Add(type);
			// Selecting index 0 keeps SelectedItem non-null in Show, as long as the enum has at
			// least one value.
			_type.SelectedIndex = 0;
			_file = new TextBox() { Left = 10, Top = 40, Width = 320 };
			Button browse = new Button() { Left = 335, Top = 39, Width = 75, Text = "..." };
			browse.Click += new EventHandler(_browse_Click);
			// Setting DialogResult on the OK and Annuler buttons closes the modal dialog with that
			// result, so they need no click handlers.
			Button ok = new Button() { Left = 250, Top = 75, Width = 75, Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button() { Left = 335, Top = 75, Width = 75, Text = "Annuler", DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { _type, _file, browse, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private void _browse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// There are two filter entries: XML files first, then every file.
			dialog.Filter = "XML (*.xml)|*.xml|*.*|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				_file.Text = dialog.FileName;
		}

		public static void Show(EdiVatDesktopService desktopService)
		{
			using (EdiFormAddDeclaration form = new EdiFormAddDeclaration())
			{
				// Cancel, closing the window, an empty path or a missing file all return here
				// without posting anything.
				if (form.ShowDialog(desktopService.DesktopManager.MainForm) != DialogResult.OK || !File.Exists(form._file.Text))
					return;
				DeclarationInfo info = new DeclarationInfo();
				info.Description = Path.GetFileName(form._file.Text);
				info.CreationStamp = DateTime.Now;
				// The whole file is read into memory as text and sent with a new TaxDebtorInfo
				// that has default values.
				desktopService.PostDeclaration((EdiDeclarationDeclarationTypeEnum)form._type.SelectedItem, info, new TaxDebtorInfo(), File.ReadAllText(form._file.Text), true);
			}
		}
	}
}
