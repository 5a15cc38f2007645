/*
 * Modal error box that logs an exception and shows a short caller message and the exception's own
 * message. On demand it also shows the full message chain and stack trace. Each static call builds
 * a fresh dialog, unwraps the exception, fills the labels and text box, and starts collapsed. The
 * details button toggles between collapsed and expanded sizes. The OK button hides the form and
 * returns OK, while the second button returns Abort.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Sage.Common.Tools.Base;
using Valdera.Kernel.Core;

namespace Valdera.Desktop.Forms
{
	public class VallaraErrorDialog : System.Windows.Forms.Form
	{
		private string _shortMessage;
		private string _shortSubMessage;
		private string _detailMessage;
		private bool _showDetails;
		
		private System.Windows.Forms.Label _shortMessageLabel;
		private System.Windows.Forms.RichTextBox _stackRichTextBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _detailsButton;
		private System.Windows.Forms.PictureBox _errorPictureBox;
		private System.Windows.Forms.Label _shortSubMessageLabel;
		private System.Windows.Forms.ImageList _imageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;

		/// <summary>
		/// Private, so instances come only from the static methods. The first image in the
		/// designer's image list becomes the error icon.
		/// </summary>
		private VallaraErrorDialog()
		{
			InitializeComponent();
			_errorPictureBox.Image = _imageList.Images[0];
			
			_shortMessage = "";
			_shortSubMessage = "";
			_detailMessage = "";

			_stackRichTextBox.Text = _detailMessage;
			_shortMessageLabel.Text = _shortMessage;
			_shortSubMessageLabel.Text = _shortSubMessage;
		}

		public static DialogResult Show(Exception e, string message)
		{
			// Passes false, so the details button is hidden and the stack trace cannot be opened.
			return new VallaraErrorDialog()._showError(e, message, false);
		}

		public static DialogResult ShowException(Exception e)
		{
			return new VallaraErrorDialog()._showError(e, "", true);
		}

		public static DialogResult ShowException(Exception e, string message)
		{
			return new VallaraErrorDialog()._showError(e, message, true);
		}

		private DialogResult _showError(Exception e, string message, bool stackAvaible)
		{
			// The unwrapped exception is the one logged and shown in every field below.
			e = VallaraException.Unwrap(e);

			VallaraLog.Exception(e);
			
			_shortMessage = StringHelper.EmptyIfNull(message);

			_shortSubMessage = e.Message;
			// Brackets become line breaks, so "Outer [Inner]" turns into "Outer \nInner". A blank
			// line and the full stack trace follow.
			_detailMessage = VallaraException.GetFullMessage(e).Replace("[", "\n").Replace("]", "");
			_detailMessage += "\n\n";
			_detailMessage += VallaraException.GetFullStackTrace(e);

			_shortMessageLabel.Text = _shortMessage;
			_shortSubMessageLabel.Text = _shortSubMessage;
			_stackRichTextBox.Text = _detailMessage;

			Height = 173;
			// Starts collapsed with _showDetails false, so the first details click expands the
			// form to 570x600.
			_showDetails=false;
			
			_detailsButton.Visible = stackAvaible;

			return ShowDialog();
		}

		private void _button1_Click(object sender, System.EventArgs e)
		{
			Hide();
			// Setting DialogResult on a form shown with ShowDialog ends the modal loop and becomes
			// ShowDialog's return value.
			DialogResult = DialogResult.OK;
		}

		private void _detailsButton_Click(object sender, System.EventArgs e)
		{
			_showDetails = !_showDetails;
			if(_showDetails)
			{
				Width = 570;
				Height = 600;
				_stackRichTextBox.Show();
			}
			else
			{
				_stackRichTextBox.Hide();
				Width = 570;
				Height = 180;
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			Hide();
			// Abort lets the caller tell this button apart from OK.
			DialogResult = DialogResult.Abort;
		}

		#region Méthodes générées par le Concepteur Windows Form
		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VallaraErrorDialog));
			this._shortMessageLabel = new System.Windows.Forms.Label();
			this._stackRichTextBox = new System.Windows.Forms.RichTextBox();
			this._okButton = new System.Windows.Forms.Button();
			this._detailsButton = new System.Windows.Forms.Button();
			this._errorPictureBox = new System.Windows.Forms.PictureBox();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._shortSubMessageLabel = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._errorPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _shortMessageLabel
			// 
			this._shortMessageLabel.AccessibleDescription = null;
			this._shortMessageLabel.AccessibleName = null;
			resources.ApplyResources(this._shortMessageLabel, "_shortMessageLabel");
			this._shortMessageLabel.BackColor = System.Drawing.SystemColors.Control;
			this._shortMessageLabel.Name = "_shortMessageLabel";
			// 
			// _stackRichTextBox
			// 
			this._stackRichTextBox.AccessibleDescription = null;
			this._stackRichTextBox.AccessibleName = null;
			resources.ApplyResources(this._stackRichTextBox, "_stackRichTextBox");
			this._stackRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this._stackRichTextBox.BackgroundImage = null;
			this._stackRichTextBox.Font = null;
			this._stackRichTextBox.Name = "_stackRichTextBox";
			this._stackRichTextBox.ReadOnly = true;
			// 
			// _okButton
			// 
			this._okButton.AccessibleDescription = null;
			this._okButton.AccessibleName = null;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.BackgroundImage = null;
			this._okButton.Font = null;
			this._okButton.Name = "_okButton";
			this._okButton.Click += new System.EventHandler(this._button1_Click);
			// 
			// _detailsButton
			// 
			this._detailsButton.AccessibleDescription = null;
			this._detailsButton.AccessibleName = null;
			resources.ApplyResources(this._detailsButton, "_detailsButton");
			this._detailsButton.BackgroundImage = null;
			this._detailsButton.Font = null;
			this._detailsButton.Name = "_detailsButton";
			this._detailsButton.Click += new System.EventHandler(this._detailsButton_Click);
			// 
			// _errorPictureBox
			// 
			this._errorPictureBox.AccessibleDescription = null;
			this._errorPictureBox.AccessibleName = null;
			resources.ApplyResources(this._errorPictureBox, "_errorPictureBox");
			this._errorPictureBox.BackColor = System.Drawing.SystemColors.Control;
			this._errorPictureBox.BackgroundImage = null;
			this._errorPictureBox.Font = null;
			this._errorPictureBox.ImageLocation = null;
			this._errorPictureBox.Name = "_errorPictureBox";
			this._errorPictureBox.TabStop = false;
			// 
			// _imageList
			// 
			this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			this._imageList.Images.SetKeyName(0, "");
			// 
			// _shortSubMessageLabel
			// 
			this._shortSubMessageLabel.AccessibleDescription = null;
			this._shortSubMessageLabel.AccessibleName = null;
			resources.ApplyResources(this._shortSubMessageLabel, "_shortSubMessageLabel");
			this._shortSubMessageLabel.BackColor = System.Drawing.SystemColors.Control;
			this._shortSubMessageLabel.Name = "_shortSubMessageLabel";
			// 
			// button1
			// 
			this.button1.AccessibleDescription = null;
			this.button1.AccessibleName = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.BackgroundImage = null;
			this.button1.Font = null;
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// VallaraErrorDialog
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.button1);
			this.Controls.Add(this._shortSubMessageLabel);
			this.Controls.Add(this._errorPictureBox);
			this.Controls.Add(this._detailsButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._stackRichTextBox);
			this.Controls.Add(this._shortMessageLabel);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VallaraErrorDialog";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this._errorPictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
