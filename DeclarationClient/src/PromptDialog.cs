/*
 * Shows a modal form that asks for a service type, a file name, a bank code and a send or receive
 * direction. OK copies the current control values into fields exposed by the public properties and
 * closes with DialogResult.OK. Cancel closes with DialogResult.Cancel and leaves those fields as
 * they were. Because the properties touch only the fields, setting them before showing the form
 * does not change what the text boxes display.
 */
#region

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;

#endregion

namespace DeclarationClient
{
	/// <summary>
	/// Summary description for PromptDialog.
	/// </summary>
	public class PromptDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button _buttonOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button _buttonCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton _radioButtonSend;
		private System.Windows.Forms.RadioButton _radioButtonReceive;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label _labelFilename;
		private System.Windows.Forms.TextBox _textBoxFilename;
		private System.Windows.Forms.Label _labelBankCode;
		private System.Windows.Forms.TextBox _textBoxBankCode;
		private System.Windows.Forms.TextBox _textBoxServiceType;


		/// <summary>
		/// Until OK is clicked these hold null and false, or whatever was assigned through the
		/// properties.
		/// </summary>
		private bool _send;
		private string _bankCode;
		private string _filename;
        private string _serviceType;

		public PromptDialog()
		{
			InitializeComponent();


			// Both radio buttons sit in the same group box, so checking Receive leaves Send
			// unchecked and Send reads false unless the user picks Envoyer.
			_radioButtonReceive.Checked = true;

            // InitializeComponent sets every text box to an empty string, so these defaults only
            // take effect because they are assigned after it.
            _textBoxBankCode.Text = "TEST1";
            _textBoxFilename.Text = @"C:\Documents and Settings\All Users\Application Data\Sage\Communication\Telbac\RELEVE.TXT";
            _textBoxServiceType.Text = "Relevé de compte";
         
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region windows forms designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._textBoxServiceType = new System.Windows.Forms.TextBox();
            this._buttonOK = new System.Windows.Forms.Button();
            this._buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._radioButtonSend = new System.Windows.Forms.RadioButton();
            this._radioButtonReceive = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._labelFilename = new System.Windows.Forms.Label();
            this._textBoxFilename = new System.Windows.Forms.TextBox();
            this._labelBankCode = new System.Windows.Forms.Label();
            this._textBoxBankCode = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _textBoxServiceType
            // 
            this._textBoxServiceType.Location = new System.Drawing.Point(128, 8);
            this._textBoxServiceType.Name = "_textBoxServiceType";
            this._textBoxServiceType.Size = new System.Drawing.Size(208, 20);
            this._textBoxServiceType.TabIndex = 0;
            this._textBoxServiceType.Text = "";
            // 
            // _buttonOK
            // 
            this._buttonOK.Location = new System.Drawing.Point(248, 208);
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.Size = new System.Drawing.Size(96, 23);
            this._buttonOK.TabIndex = 1;
            this._buttonOK.Text = "OK";
            this._buttonOK.Click += new System.EventHandler(this._buttonOK_Click);
            // 
            // _buttonCancel
            // 
            this._buttonCancel.Location = new System.Drawing.Point(160, 208);
            this._buttonCancel.Name = "_buttonCancel";
            this._buttonCancel.TabIndex = 2;
            this._buttonCancel.Text = "Annuler";
            this._buttonCancel.Click += new System.EventHandler(this._buttonCancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 7);
            this.label1.Name = "label1";
            this.label1.TabIndex = 3;
            this.label1.Text = "type de service :";
            // 
            // _radioButtonSend
            // 
            this._radioButtonSend.Location = new System.Drawing.Point(24, 24);
            this._radioButtonSend.Name = "_radioButtonSend";
            this._radioButtonSend.TabIndex = 4;
            this._radioButtonSend.Text = "Envoyer";
            // 
            // _radioButtonReceive
            // 
            this._radioButtonReceive.Location = new System.Drawing.Point(24, 56);
            this._radioButtonReceive.Name = "_radioButtonReceive";
            this._radioButtonReceive.TabIndex = 5;
            this._radioButtonReceive.Text = "Recevoir";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._radioButtonSend);
            this.groupBox1.Controls.Add(this._radioButtonReceive);
            this.groupBox1.Location = new System.Drawing.Point(200, 112);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(144, 88);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Direction";
            // 
            // _labelFilename
            // 
            this._labelFilename.Location = new System.Drawing.Point(8, 40);
            this._labelFilename.Name = "_labelFilename";
            this._labelFilename.TabIndex = 8;
            this._labelFilename.Text = "Nom fichier :";
            // 
            // _textBoxFilename
            // 
            this._textBoxFilename.Location = new System.Drawing.Point(128, 40);
            this._textBoxFilename.Name = "_textBoxFilename";
            this._textBoxFilename.Size = new System.Drawing.Size(208, 20);
            this._textBoxFilename.TabIndex = 7;
            this._textBoxFilename.Text = "";
            // 
            // _labelBankCode
            // 
            this._labelBankCode.Location = new System.Drawing.Point(8, 72);
            this._labelBankCode.Name = "_labelBankCode";
            this._labelBankCode.TabIndex = 10;
            this._labelBankCode.Text = "Code banque :";
            // 
            // _textBoxBankCode
            // 
            this._textBoxBankCode.Location = new System.Drawing.Point(128, 72);
            this._textBoxBankCode.Name = "_textBoxBankCode";
            this._textBoxBankCode.Size = new System.Drawing.Size(208, 20);
            this._textBoxBankCode.TabIndex = 9;
            this._textBoxBankCode.Text = "";
            // 
            // PromptDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 237);
            this.Controls.Add(this._labelBankCode);
            this.Controls.Add(this._textBoxBankCode);
            this.Controls.Add(this._labelFilename);
            this.Controls.Add(this._textBoxFilename);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._buttonCancel);
            this.Controls.Add(this._buttonOK);
            this.Controls.Add(this._textBoxServiceType);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PromptDialog";
            this.ShowInTaskbar = false;
            this.Text = "Options bancaires";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Takes a snapshot of the controls at click time, and later edits are not seen because the
		/// dialog is closed.
		/// </summary>
		private void _buttonOK_Click(object sender, System.EventArgs e)
		{

            _serviceType = _textBoxServiceType.Text;
			_bankCode = _textBoxBankCode.Text;
			_filename = _textBoxFilename.Text;

            // Equivalent to copying _radioButtonSend.Checked, since exactly one button of the
            // group is checked.
            if (_radioButtonSend.Checked)
            {
                _send = true;
            }
            else
            {
                _send = false;
            }




			// Set before Close so that ShowDialog returns OK to the caller.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void _buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

        public String ServiceType
        {
            get { return _serviceType; }
            set { this._serviceType = value; }
        }

		public String BankCode
		{
			get {return _bankCode; }
			set { this._bankCode = value; }
		}

		public String Filename
		{
			get { return _filename; }
			set { this._filename = value; }
		}

		public bool Send
		{
			get { return _send; }
			set { _send = value; }
		}
	}
}
