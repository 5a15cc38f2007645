/*
 * Collects company, legal representative, EDI-TVA procedure, payment and third-party data in a
 * dialog. It turns that data into an EDI VAT pivot object and posts the resulting XML through a
 * declaration adaptor. The constructor fills the controls from an IFormCompanyInformation and
 * loads a form-solution XML file whose declarations become tabs in _tabDeclaration. Change
 * handlers chain into each other: the typology combo can force and lock the two subscription
 * boxes, and the telepayment box enables the RIB fields. Declaring validates the input tab by tab,
 * builds and validates the pivot, then posts it, with _information and _formSolution as the state
 * these steps share.
 */
#region Using directives

using System;
using Tools.FormTvaAx.Desktop.Properties;
using Valdera.Kernel.Core;
using Valdera.Desktop.Forms;
using Sage.Common.Tools.Threading;
using Eai.Shell.Adaptor;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using SageEdiTvaLib;
using Tools.FormTvaAx.Model;
using System.Windows.Forms;
using Sage.Common.Tools.Configuration;
using System.IO;
using Valdera.Kernel.DateTime;

#endregion

namespace Tools.FormTvaAx.Desktop 
{
	/// <summary>
	/// Besides its controls, the form depends on two fields: _information, which may be null so
	/// that most pivot values fall back to empty strings, and _formSolution, which is null until a
	/// form file has been loaded.
	/// </summary>
	public class FormMain : Form
	{
		private Button			_callActiveXButton;
		private TabControl		_tabControl1;
		private TabPage			_tabPage1;
		private Label			_lblCompanyCode;
		private TextBox			_txtCompanyCode;
		private Label			_lblFrp;
		private TextBox			_txtFrp;
		private Label			_lblRepresentant;
		private ComboBox		_cmbRepresentant;
		private TabPage			_tabPage2;
		private TabPage			_tabPage;
		/// <summary>
		/// Gates the third-party tab: its state enables those fields, makes them required during
		/// validation and decides whether the pivot's drafter block comes from them or from the
		/// taxpayer.
		/// </summary>
		private CheckBox		_chkOther;
		private TextBox			textBox2; // Temporaire
		private System.ComponentModel.Container components;
		private Label label3;
		/// <summary>
		/// The period pickers feed both the pivot dates and the period strings sent with the posted
		/// declaration.
		/// </summary>
		private DateTimePicker	_dateTo;
		private DateTimePicker	_dateFrom;
		private TabPage tabPage1;
		private TabControl _tabDeclaration;
		private IFormCompanyInformation	 _information;
		private TextBox _txtEMail;
		private Label _lblEmail;
		private TextBox _txtPhone;
		private Label label1;
		private TextBox _txtFonction;
		private Label _lblFonction;
		private TextBox _txtFirstName;
		private Label _lblFirstName;
		private TextBox _txtName;
		private Label _lblName;
		private Label label4;
		private Label label5;
		private GroupBox groupBox3;
		private GroupBox groupBox4;
		private CheckBox _chkCession;
		private CheckBox _chkTelepaiement;
		/// <summary>
		/// Telepayment can be edited only while this box is checked, unless the typology locks both
		/// boxes.
		/// </summary>
		private CheckBox _chkTeledeclaration;
		/// <summary>
		/// The selected index is the company profile read from CompanyProfile, and indexes 1 and 2
		/// lock both subscription boxes checked.
		/// </summary>
		private ComboBox _cmbTypo;
		private Label _lblTypo;
		private Label label6;
		private TextBox _txtEMailTiers;
		private Label _lblEMailTiers;
		private TextBox _txtTiersPhone;
		private Label _lblPhone;
		private TextBox _txtSiret;
		private Label _lblSiret;
		private TextBox _txtCity;
		private Label _lblCity;
		private TextBox _txtPostalCode;
		private Label _lblPostalCode;
		private TextBox _txtAddress2;
		private Label _lblAddress2;
		private TextBox _txtAddress;
		private Label _lblAddress;
		private TextBox _txtCompany;
		private Label _lblCompany;
		private GroupBox groupBox1;
		private Label label8;
		private GroupBox groupBox2;
		private Button button2;
		private Label label9;
		private GroupBox groupBox5;
		private Button button1;
		private Label label2;
		private Label label7;
		private Label label10;
		private Label label11;
		private Label label12;
		private Label label13;
		private Label label14;
		private TextBox _txtBank;
		private TextBox _txtGuichet;
		private TextBox _txtBankAccount;
		private TextBox _TxtRib;
		/// <summary>
		/// Must hold digits only when telepayment is on; a blank or zero amount means no payment is
		/// added and no bank check runs.
		/// </summary>
		private TextBox _txtAmount;
		private Label label15;
		private Button _btnPrint;
		private Button _btnPreviewPrint;
		private CheckBox _checkBoxPI;
		private CheckBox _checkBoxMEA;
		private CheckBox _checkBoxMECA;
		private System.Collections.Hashtable _grids;
		/// <summary>
		/// Holds the declarations loaded from the form file; its list drives both the extra
		/// declaration tabs and the forms added to the pivot.
		/// </summary>
		private FormSolution _formSolution;

		/// <summary>
		/// The order matters: the controls must exist before the fill and load steps write to them,
		/// and _information must be assigned before _fillCompanyInformation reads it.
		/// </summary>
		public FormMain(IFormCompanyInformation information)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_grids = new System.Collections.Hashtable();

			// Configuration de la levée d'exceptions
			Application.ThreadException += 
				new System.Threading.ThreadExceptionEventHandler(this._onThreadException);

			// Initialisation des traces
			_initLog();

			// Récupération des informations de la société
			_information = information;
			this._fillCompanyInformation();
			// When the form file has errors, this shows a message box while the form is still
			// being constructed.
			this._loadFormFile();
		}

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-built layout with three information tabs, a declaration tab control whose first
		/// page is later renamed or complemented from the form file, and the action buttons.
		/// Validation relies on the MaxLength values set here: 5 for the bank and branch codes, 11
		/// for the account, 2 for the key and 14 for the amount and SIRET.
		/// </summary>
		private void InitializeComponent()
		{
			this._callActiveXButton = new System.Windows.Forms.Button();
			this._tabControl1 = new System.Windows.Forms.TabControl();
			this._tabPage1 = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this._txtEMail = new System.Windows.Forms.TextBox();
			this._lblEmail = new System.Windows.Forms.Label();
			this._txtPhone = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._txtFonction = new System.Windows.Forms.TextBox();
			this._lblFonction = new System.Windows.Forms.Label();
			this._txtFirstName = new System.Windows.Forms.TextBox();
			this._lblFirstName = new System.Windows.Forms.Label();
			this._txtName = new System.Windows.Forms.TextBox();
			this._lblName = new System.Windows.Forms.Label();
			this._cmbRepresentant = new System.Windows.Forms.ComboBox();
			this._lblRepresentant = new System.Windows.Forms.Label();
			this._txtFrp = new System.Windows.Forms.TextBox();
			this._lblFrp = new System.Windows.Forms.Label();
			this._txtCompanyCode = new System.Windows.Forms.TextBox();
			this._lblCompanyCode = new System.Windows.Forms.Label();
			this._tabPage2 = new System.Windows.Forms.TabPage();
			this._checkBoxPI = new System.Windows.Forms.CheckBox();
			this._checkBoxMEA = new System.Windows.Forms.CheckBox();
			this._checkBoxMECA = new System.Windows.Forms.CheckBox();
			this.label15 = new System.Windows.Forms.Label();
			this._txtAmount = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this._TxtRib = new System.Windows.Forms.TextBox();
			this._txtBankAccount = new System.Windows.Forms.TextBox();
			this._txtGuichet = new System.Windows.Forms.TextBox();
			this._txtBank = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this._chkCession = new System.Windows.Forms.CheckBox();
			this._chkTelepaiement = new System.Windows.Forms.CheckBox();
			this._chkTeledeclaration = new System.Windows.Forms.CheckBox();
			this._cmbTypo = new System.Windows.Forms.ComboBox();
			this._lblTypo = new System.Windows.Forms.Label();
			this._dateTo = new System.Windows.Forms.DateTimePicker();
			this.label3 = new System.Windows.Forms.Label();
			this._dateFrom = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this._tabPage = new System.Windows.Forms.TabPage();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this._txtEMailTiers = new System.Windows.Forms.TextBox();
			this._lblEMailTiers = new System.Windows.Forms.Label();
			this._txtTiersPhone = new System.Windows.Forms.TextBox();
			this._lblPhone = new System.Windows.Forms.Label();
			this._txtSiret = new System.Windows.Forms.TextBox();
			this._lblSiret = new System.Windows.Forms.Label();
			this._txtCity = new System.Windows.Forms.TextBox();
			this._lblCity = new System.Windows.Forms.Label();
			this._txtPostalCode = new System.Windows.Forms.TextBox();
			this._lblPostalCode = new System.Windows.Forms.Label();
			this._txtAddress2 = new System.Windows.Forms.TextBox();
			this._lblAddress2 = new System.Windows.Forms.Label();
			this._txtAddress = new System.Windows.Forms.TextBox();
			this._lblAddress = new System.Windows.Forms.Label();
			this._txtCompany = new System.Windows.Forms.TextBox();
			this._lblCompany = new System.Windows.Forms.Label();
			this._chkOther = new System.Windows.Forms.CheckBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this._tabDeclaration = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this._btnPrint = new System.Windows.Forms.Button();
			this._btnPreviewPrint = new System.Windows.Forms.Button();
			this._tabControl1.SuspendLayout();
			this._tabPage1.SuspendLayout();
			this._tabPage2.SuspendLayout();
			this._tabPage.SuspendLayout();
			this._tabDeclaration.SuspendLayout();
			this.SuspendLayout();
			// 
			// _callActiveXButton
			// 
			this._callActiveXButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._callActiveXButton.Location = new System.Drawing.Point(379, 528);
			this._callActiveXButton.Name = "_callActiveXButton";
			this._callActiveXButton.Size = new System.Drawing.Size(80, 24);
			this._callActiveXButton.TabIndex = 4;
			this._callActiveXButton.Text = "&Déclarer";
			this._callActiveXButton.Click += new System.EventHandler(this._callActiveXButton_Click);
			// 
			// _tabControl1
			// 
			this._tabControl1.Controls.Add(this._tabPage1);
			this._tabControl1.Controls.Add(this._tabPage2);
			this._tabControl1.Controls.Add(this._tabPage);
			this._tabControl1.Location = new System.Drawing.Point(8, 8);
			this._tabControl1.Name = "_tabControl1";
			this._tabControl1.SelectedIndex = 0;
			this._tabControl1.Size = new System.Drawing.Size(552, 264);
			this._tabControl1.TabIndex = 5;
			// 
			// _tabPage1
			// 
			this._tabPage1.Controls.Add(this.groupBox4);
			this._tabPage1.Controls.Add(this.groupBox3);
			this._tabPage1.Controls.Add(this.label5);
			this._tabPage1.Controls.Add(this.label4);
			this._tabPage1.Controls.Add(this._txtEMail);
			this._tabPage1.Controls.Add(this._lblEmail);
			this._tabPage1.Controls.Add(this._txtPhone);
			this._tabPage1.Controls.Add(this.label1);
			this._tabPage1.Controls.Add(this._txtFonction);
			this._tabPage1.Controls.Add(this._lblFonction);
			this._tabPage1.Controls.Add(this._txtFirstName);
			this._tabPage1.Controls.Add(this._lblFirstName);
			this._tabPage1.Controls.Add(this._txtName);
			this._tabPage1.Controls.Add(this._lblName);
			this._tabPage1.Controls.Add(this._cmbRepresentant);
			this._tabPage1.Controls.Add(this._lblRepresentant);
			this._tabPage1.Controls.Add(this._txtFrp);
			this._tabPage1.Controls.Add(this._lblFrp);
			this._tabPage1.Controls.Add(this._txtCompanyCode);
			this._tabPage1.Controls.Add(this._lblCompanyCode);
			this._tabPage1.Location = new System.Drawing.Point(4, 22);
			this._tabPage1.Name = "_tabPage1";
			this._tabPage1.Size = new System.Drawing.Size(544, 238);
			this._tabPage1.TabIndex = 0;
			this._tabPage1.Text = "Informations société";
			// 
			// groupBox4
			// 
			this.groupBox4.Location = new System.Drawing.Point(200, 131);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(312, 8);
			this.groupBox4.TabIndex = 22;
			this.groupBox4.TabStop = false;
			// 
			// groupBox3
			// 
			this.groupBox3.Location = new System.Drawing.Point(64, 14);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(448, 8);
			this.groupBox3.TabIndex = 21;
			this.groupBox3.TabStop = false;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 12);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(184, 16);
			this.label5.TabIndex = 20;
			this.label5.Text = "Société";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 129);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(176, 16);
			this.label4.TabIndex = 19;
			this.label4.Text = "Informations du représentant légal";
			// 
			// _txtEMail
			// 
			this._txtEMail.Enabled = false;
			this._txtEMail.Location = new System.Drawing.Point(360, 150);
			this._txtEMail.Name = "_txtEMail";
			this._txtEMail.Size = new System.Drawing.Size(152, 20);
			this._txtEMail.TabIndex = 17;
			// 
			// _lblEmail
			// 
			this._lblEmail.Enabled = false;
			this._lblEmail.Location = new System.Drawing.Point(302, 152);
			this._lblEmail.Name = "_lblEmail";
			this._lblEmail.Size = new System.Drawing.Size(56, 16);
			this._lblEmail.TabIndex = 18;
			this._lblEmail.Text = "&E-mail :";
			// 
			// _txtPhone
			// 
			this._txtPhone.Enabled = false;
			this._txtPhone.Location = new System.Drawing.Point(360, 177);
			this._txtPhone.Name = "_txtPhone";
			this._txtPhone.Size = new System.Drawing.Size(152, 20);
			this._txtPhone.TabIndex = 16;
			// 
			// label1
			// 
			this.label1.Enabled = false;
			this.label1.Location = new System.Drawing.Point(302, 180);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 14;
			this.label1.Text = "&Tél. :";
			// 
			// _txtFonction
			// 
			this._txtFonction.Enabled = false;
			this._txtFonction.Location = new System.Drawing.Point(96, 206);
			this._txtFonction.Name = "_txtFonction";
			this._txtFonction.Size = new System.Drawing.Size(192, 20);
			this._txtFonction.TabIndex = 15;
			// 
			// _lblFonction
			// 
			this._lblFonction.Enabled = false;
			this._lblFonction.Location = new System.Drawing.Point(24, 209);
			this._lblFonction.Name = "_lblFonction";
			this._lblFonction.Size = new System.Drawing.Size(56, 16);
			this._lblFonction.TabIndex = 11;
			this._lblFonction.Text = "&Fonction :";
			// 
			// _txtFirstName
			// 
			this._txtFirstName.Enabled = false;
			this._txtFirstName.Location = new System.Drawing.Point(96, 177);
			this._txtFirstName.Name = "_txtFirstName";
			this._txtFirstName.Size = new System.Drawing.Size(192, 20);
			this._txtFirstName.TabIndex = 13;
			// 
			// _lblFirstName
			// 
			this._lblFirstName.Enabled = false;
			this._lblFirstName.Location = new System.Drawing.Point(22, 180);
			this._lblFirstName.Name = "_lblFirstName";
			this._lblFirstName.Size = new System.Drawing.Size(56, 16);
			this._lblFirstName.TabIndex = 10;
			this._lblFirstName.Text = "&Prénom :";
			// 
			// _txtName
			// 
			this._txtName.Enabled = false;
			this._txtName.Location = new System.Drawing.Point(96, 150);
			this._txtName.Name = "_txtName";
			this._txtName.Size = new System.Drawing.Size(192, 20);
			this._txtName.TabIndex = 12;
			// 
			// _lblName
			// 
			this._lblName.Enabled = false;
			this._lblName.Location = new System.Drawing.Point(24, 152);
			this._lblName.Name = "_lblName";
			this._lblName.Size = new System.Drawing.Size(40, 16);
			this._lblName.TabIndex = 9;
			this._lblName.Text = "&Nom :";
			// 
			// _cmbRepresentant
			// 
			this._cmbRepresentant.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cmbRepresentant.Location = new System.Drawing.Point(96, 88);
			this._cmbRepresentant.Name = "_cmbRepresentant";
			this._cmbRepresentant.Size = new System.Drawing.Size(192, 21);
			this._cmbRepresentant.TabIndex = 3;
			this._cmbRepresentant.SelectedIndexChanged += new System.EventHandler(this._cmbRepresentant_SelectedIndexChanged);
			// 
			// _lblRepresentant
			// 
			this._lblRepresentant.Location = new System.Drawing.Point(23, 92);
			this._lblRepresentant.Name = "_lblRepresentant";
			this._lblRepresentant.Size = new System.Drawing.Size(112, 16);
			this._lblRepresentant.TabIndex = 4;
			this._lblRepresentant.Text = "&Rep. légal :";
			// 
			// _txtFrp
			// 
			this._txtFrp.Location = new System.Drawing.Point(96, 61);
			this._txtFrp.MaxLength = 15;
			this._txtFrp.Name = "_txtFrp";
			this._txtFrp.Size = new System.Drawing.Size(192, 20);
			this._txtFrp.TabIndex = 2;
			// 
			// _lblFrp
			// 
			this._lblFrp.Location = new System.Drawing.Point(23, 66);
			this._lblFrp.Name = "_lblFrp";
			this._lblFrp.Size = new System.Drawing.Size(80, 16);
			this._lblFrp.TabIndex = 2;
			this._lblFrp.Text = "&N° FRP :";
			// 
			// _txtCompanyCode
			// 
			this._txtCompanyCode.Location = new System.Drawing.Point(96, 34);
			this._txtCompanyCode.Name = "_txtCompanyCode";
			this._txtCompanyCode.Size = new System.Drawing.Size(192, 20);
			this._txtCompanyCode.TabIndex = 1;
			// 
			// _lblCompanyCode
			// 
			this._lblCompanyCode.Location = new System.Drawing.Point(23, 42);
			this._lblCompanyCode.Name = "_lblCompanyCode";
			this._lblCompanyCode.Size = new System.Drawing.Size(80, 16);
			this._lblCompanyCode.TabIndex = 0;
			this._lblCompanyCode.Text = "&Code :";
			// 
			// _tabPage2
			// 
			this._tabPage2.Controls.Add(this._checkBoxPI);
			this._tabPage2.Controls.Add(this._checkBoxMEA);
			this._tabPage2.Controls.Add(this._checkBoxMECA);
			this._tabPage2.Controls.Add(this.label15);
			this._tabPage2.Controls.Add(this._txtAmount);
			this._tabPage2.Controls.Add(this.label14);
			this._tabPage2.Controls.Add(this._TxtRib);
			this._tabPage2.Controls.Add(this._txtBankAccount);
			this._tabPage2.Controls.Add(this._txtGuichet);
			this._tabPage2.Controls.Add(this._txtBank);
			this._tabPage2.Controls.Add(this.label13);
			this._tabPage2.Controls.Add(this.label12);
			this._tabPage2.Controls.Add(this.label11);
			this._tabPage2.Controls.Add(this.label10);
			this._tabPage2.Controls.Add(this.label7);
			this._tabPage2.Controls.Add(this.groupBox2);
			this._tabPage2.Controls.Add(this.label8);
			this._tabPage2.Controls.Add(this.groupBox1);
			this._tabPage2.Controls.Add(this.label6);
			this._tabPage2.Controls.Add(this._chkCession);
			this._tabPage2.Controls.Add(this._chkTelepaiement);
			this._tabPage2.Controls.Add(this._chkTeledeclaration);
			this._tabPage2.Controls.Add(this._cmbTypo);
			this._tabPage2.Controls.Add(this._lblTypo);
			this._tabPage2.Controls.Add(this._dateTo);
			this._tabPage2.Controls.Add(this.label3);
			this._tabPage2.Controls.Add(this._dateFrom);
			this._tabPage2.Controls.Add(this.label2);
			this._tabPage2.Location = new System.Drawing.Point(4, 22);
			this._tabPage2.Name = "_tabPage2";
			this._tabPage2.Size = new System.Drawing.Size(544, 238);
			this._tabPage2.TabIndex = 1;
			this._tabPage2.Text = "Procédure EDI-TVA";
			// 
			// _checkBoxPI
			// 
			this._checkBoxPI.Location = new System.Drawing.Point(392, 96);
			this._checkBoxPI.Name = "_checkBoxPI";
			this._checkBoxPI.Size = new System.Drawing.Size(152, 16);
			this._checkBoxPI.TabIndex = 40;
			this._checkBoxPI.Text = "Pa&iement par imputation";
			// 
			// _checkBoxMEA
			// 
			this._checkBoxMEA.Location = new System.Drawing.Point(208, 96);
			this._checkBoxMEA.Name = "_checkBoxMEA";
			this._checkBoxMEA.Size = new System.Drawing.Size(152, 16);
			this._checkBoxMEA.TabIndex = 39;
			this._checkBoxMEA.Text = "M&ention expresse 3310A";
			// 
			// _checkBoxMECA
			// 
			this._checkBoxMECA.Location = new System.Drawing.Point(32, 96);
			this._checkBoxMECA.Name = "_checkBoxMECA";
			this._checkBoxMECA.Size = new System.Drawing.Size(168, 16);
			this._checkBoxMECA.TabIndex = 38;
			this._checkBoxMECA.Text = "&Mention expresse 3310CA3";
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(504, 160);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(8, 16);
			this.label15.TabIndex = 37;
			this.label15.Text = "€";
			// 
			// _txtAmount
			// 
			this._txtAmount.Location = new System.Drawing.Point(384, 152);
			this._txtAmount.MaxLength = 14;
			this._txtAmount.Name = "_txtAmount";
			this._txtAmount.Size = new System.Drawing.Size(106, 20);
			this._txtAmount.TabIndex = 36;
			this._txtAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(384, 128);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(56, 16);
			this.label14.TabIndex = 35;
			this.label14.Text = "Montant :";
			// 
			// _TxtRib
			// 
			this._TxtRib.Location = new System.Drawing.Point(296, 152);
			this._TxtRib.MaxLength = 2;
			this._TxtRib.Name = "_TxtRib";
			this._TxtRib.Size = new System.Drawing.Size(38, 20);
			this._TxtRib.TabIndex = 34;
			// 
			// _txtBankAccount
			// 
			this._txtBankAccount.Location = new System.Drawing.Point(200, 152);
			this._txtBankAccount.MaxLength = 11;
			this._txtBankAccount.Name = "_txtBankAccount";
			this._txtBankAccount.Size = new System.Drawing.Size(85, 20);
			this._txtBankAccount.TabIndex = 33;
			// 
			// _txtGuichet
			// 
			this._txtGuichet.Location = new System.Drawing.Point(144, 152);
			this._txtGuichet.MaxLength = 5;
			this._txtGuichet.Name = "_txtGuichet";
			this._txtGuichet.Size = new System.Drawing.Size(48, 20);
			this._txtGuichet.TabIndex = 32;
			// 
			// _txtBank
			// 
			this._txtBank.Location = new System.Drawing.Point(80, 152);
			this._txtBank.MaxLength = 5;
			this._txtBank.Name = "_txtBank";
			this._txtBank.Size = new System.Drawing.Size(48, 20);
			this._txtBank.TabIndex = 31;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(296, 128);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(56, 16);
			this.label13.TabIndex = 30;
			this.label13.Text = "Clé RIB :";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(200, 128);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(80, 16);
			this.label12.TabIndex = 29;
			this.label12.Text = "N° de compte :";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(144, 128);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(56, 16);
			this.label11.TabIndex = 28;
			this.label11.Text = "Guichet :";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(80, 128);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(56, 16);
			this.label10.TabIndex = 27;
			this.label10.Text = "Banque :";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(32, 152);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 16);
			this.label7.TabIndex = 26;
			this.label7.Text = "RIB :";
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(144, 180);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(384, 8);
			this.groupBox2.TabIndex = 25;
			this.groupBox2.TabStop = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(12, 180);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(124, 16);
			this.label8.TabIndex = 24;
			this.label8.Text = "Période de déclaration";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(80, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(448, 8);
			this.groupBox1.TabIndex = 22;
			this.groupBox1.TabStop = false;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(12, 12);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(104, 16);
			this.label6.TabIndex = 21;
			this.label6.Text = "EDI - TVA ";
			// 
			// _chkCession
			// 
			this._chkCession.Location = new System.Drawing.Point(392, 69);
			this._chkCession.Name = "_chkCession";
			this._chkCession.Size = new System.Drawing.Size(128, 16);
			this._chkCession.TabIndex = 14;
			this._chkCession.Text = "&Cession / Cessation";
			// 
			// _chkTelepaiement
			// 
			this._chkTelepaiement.Enabled = false;
			this._chkTelepaiement.Location = new System.Drawing.Point(207, 69);
			this._chkTelepaiement.Name = "_chkTelepaiement";
			this._chkTelepaiement.Size = new System.Drawing.Size(152, 16);
			this._chkTelepaiement.TabIndex = 13;
			this._chkTelepaiement.Text = "Adhésion &télépaiement";
			this._chkTelepaiement.CheckedChanged += new System.EventHandler(this._chkTelepaiement_CheckedChanged);
			// 
			// _chkTeledeclaration
			// 
			this._chkTeledeclaration.Location = new System.Drawing.Point(30, 69);
			this._chkTeledeclaration.Name = "_chkTeledeclaration";
			this._chkTeledeclaration.Size = new System.Drawing.Size(152, 16);
			this._chkTeledeclaration.TabIndex = 12;
			this._chkTeledeclaration.Text = "Ad&hésion télédéclaration";
			this._chkTeledeclaration.CheckedChanged += new System.EventHandler(this._chkTeledeclaration_CheckedChanged);
			// 
			// _cmbTypo
			// 
			this._cmbTypo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cmbTypo.ItemHeight = 13;
			this._cmbTypo.Items.AddRange(new object[] {
														  "Non définie",
														  "Appartient au périmètre de la DGE",
														  "CA supérieur à 15 Millions d\'euros",
														  "CA compris entre 760 000 et 15 Millions d\'euros",
														  "CA inférieur à 760 000 euros"});
			this._cmbTypo.Location = new System.Drawing.Point(187, 35);
			this._cmbTypo.Name = "_cmbTypo";
			this._cmbTypo.Size = new System.Drawing.Size(341, 21);
			this._cmbTypo.TabIndex = 11;
			this._cmbTypo.SelectedIndexChanged += new System.EventHandler(this._cmbTypo_SelectedIndexChanged);
			// 
			// _lblTypo
			// 
			this._lblTypo.Location = new System.Drawing.Point(30, 37);
			this._lblTypo.Name = "_lblTypo";
			this._lblTypo.Size = new System.Drawing.Size(136, 16);
			this._lblTypo.TabIndex = 15;
			this._lblTypo.Text = "T&ypologie de l\'entreprise :";
			// 
			// _dateTo
			// 
			this._dateTo.Location = new System.Drawing.Point(344, 204);
			this._dateTo.Name = "_dateTo";
			this._dateTo.Size = new System.Drawing.Size(168, 20);
			this._dateTo.TabIndex = 9;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(315, 206);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(24, 16);
			this.label3.TabIndex = 10;
			this.label3.Text = "&Au :";
			// 
			// _dateFrom
			// 
			this._dateFrom.Location = new System.Drawing.Point(81, 204);
			this._dateFrom.Name = "_dateFrom";
			this._dateFrom.Size = new System.Drawing.Size(168, 20);
			this._dateFrom.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(30, 206);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 8;
			this.label2.Text = "&Du :";
			// 
			// _tabPage
			// 
			this._tabPage.Controls.Add(this.groupBox5);
			this._tabPage.Controls.Add(this.label9);
			this._tabPage.Controls.Add(this._txtEMailTiers);
			this._tabPage.Controls.Add(this._lblEMailTiers);
			this._tabPage.Controls.Add(this._txtTiersPhone);
			this._tabPage.Controls.Add(this._lblPhone);
			this._tabPage.Controls.Add(this._txtSiret);
			this._tabPage.Controls.Add(this._lblSiret);
			this._tabPage.Controls.Add(this._txtCity);
			this._tabPage.Controls.Add(this._lblCity);
			this._tabPage.Controls.Add(this._txtPostalCode);
			this._tabPage.Controls.Add(this._lblPostalCode);
			this._tabPage.Controls.Add(this._txtAddress2);
			this._tabPage.Controls.Add(this._lblAddress2);
			this._tabPage.Controls.Add(this._txtAddress);
			this._tabPage.Controls.Add(this._lblAddress);
			this._tabPage.Controls.Add(this._txtCompany);
			this._tabPage.Controls.Add(this._lblCompany);
			this._tabPage.Controls.Add(this._chkOther);
			this._tabPage.Location = new System.Drawing.Point(4, 22);
			this._tabPage.Name = "_tabPage";
			this._tabPage.Size = new System.Drawing.Size(544, 238);
			this._tabPage.TabIndex = 2;
			this._tabPage.Text = "Autre tiers émetteur";
			// 
			// groupBox5
			// 
			this.groupBox5.Location = new System.Drawing.Point(175, 12);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(313, 8);
			this.groupBox5.TabIndex = 32;
			this.groupBox5.TabStop = false;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(12, 12);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(176, 16);
			this.label9.TabIndex = 31;
			this.label9.Text = "Identification du tiers émetteur";
			// 
			// _txtEMailTiers
			// 
			this._txtEMailTiers.Enabled = false;
			this._txtEMailTiers.Location = new System.Drawing.Point(304, 193);
			this._txtEMailTiers.MaxLength = 69;
			this._txtEMailTiers.Name = "_txtEMailTiers";
			this._txtEMailTiers.Size = new System.Drawing.Size(184, 20);
			this._txtEMailTiers.TabIndex = 27;
			// 
			// _lblEMailTiers
			// 
			this._lblEMailTiers.Enabled = false;
			this._lblEMailTiers.Location = new System.Drawing.Point(256, 197);
			this._lblEMailTiers.Name = "_lblEMailTiers";
			this._lblEMailTiers.Size = new System.Drawing.Size(48, 16);
			this._lblEMailTiers.TabIndex = 30;
			this._lblEMailTiers.Text = "&E-mail :";
			// 
			// _txtTiersPhone
			// 
			this._txtTiersPhone.Enabled = false;
			this._txtTiersPhone.Location = new System.Drawing.Point(136, 193);
			this._txtTiersPhone.MaxLength = 21;
			this._txtTiersPhone.Name = "_txtTiersPhone";
			this._txtTiersPhone.Size = new System.Drawing.Size(112, 20);
			this._txtTiersPhone.TabIndex = 25;
			// 
			// _lblPhone
			// 
			this._lblPhone.Enabled = false;
			this._lblPhone.Location = new System.Drawing.Point(24, 195);
			this._lblPhone.Name = "_lblPhone";
			this._lblPhone.Size = new System.Drawing.Size(80, 16);
			this._lblPhone.TabIndex = 29;
			this._lblPhone.Text = "&Téléphone :";
			// 
			// _txtSiret
			// 
			this._txtSiret.Enabled = false;
			this._txtSiret.Location = new System.Drawing.Point(136, 166);
			this._txtSiret.MaxLength = 14;
			this._txtSiret.Name = "_txtSiret";
			this._txtSiret.Size = new System.Drawing.Size(352, 20);
			this._txtSiret.TabIndex = 24;
			// 
			// _lblSiret
			// 
			this._lblSiret.Enabled = false;
			this._lblSiret.Location = new System.Drawing.Point(24, 168);
			this._lblSiret.Name = "_lblSiret";
			this._lblSiret.Size = new System.Drawing.Size(80, 16);
			this._lblSiret.TabIndex = 28;
			this._lblSiret.Text = "Numéro &Siret :";
			// 
			// _txtCity
			// 
			this._txtCity.Enabled = false;
			this._txtCity.Location = new System.Drawing.Point(264, 139);
			this._txtCity.MaxLength = 35;
			this._txtCity.Name = "_txtCity";
			this._txtCity.Size = new System.Drawing.Size(224, 20);
			this._txtCity.TabIndex = 23;
			// 
			// _lblCity
			// 
			this._lblCity.Enabled = false;
			this._lblCity.Location = new System.Drawing.Point(224, 141);
			this._lblCity.Name = "_lblCity";
			this._lblCity.Size = new System.Drawing.Size(40, 16);
			this._lblCity.TabIndex = 26;
			this._lblCity.Text = "&Ville :";
			// 
			// _txtPostalCode
			// 
			this._txtPostalCode.Enabled = false;
			this._txtPostalCode.Location = new System.Drawing.Point(136, 139);
			this._txtPostalCode.MaxLength = 9;
			this._txtPostalCode.Name = "_txtPostalCode";
			this._txtPostalCode.Size = new System.Drawing.Size(72, 20);
			this._txtPostalCode.TabIndex = 21;
			// 
			// _lblPostalCode
			// 
			this._lblPostalCode.Enabled = false;
			this._lblPostalCode.Location = new System.Drawing.Point(24, 141);
			this._lblPostalCode.Name = "_lblPostalCode";
			this._lblPostalCode.Size = new System.Drawing.Size(80, 16);
			this._lblPostalCode.TabIndex = 22;
			this._lblPostalCode.Text = "Code &postal :";
			// 
			// _txtAddress2
			// 
			this._txtAddress2.Enabled = false;
			this._txtAddress2.Location = new System.Drawing.Point(136, 112);
			this._txtAddress2.MaxLength = 35;
			this._txtAddress2.Name = "_txtAddress2";
			this._txtAddress2.Size = new System.Drawing.Size(352, 20);
			this._txtAddress2.TabIndex = 19;
			// 
			// _lblAddress2
			// 
			this._lblAddress2.Enabled = false;
			this._lblAddress2.Location = new System.Drawing.Point(24, 114);
			this._lblAddress2.Name = "_lblAddress2";
			this._lblAddress2.Size = new System.Drawing.Size(104, 16);
			this._lblAddress2.TabIndex = 20;
			this._lblAddress2.Text = "Co&mplt d\'adresse :";
			// 
			// _txtAddress
			// 
			this._txtAddress.Enabled = false;
			this._txtAddress.Location = new System.Drawing.Point(136, 84);
			this._txtAddress.MaxLength = 35;
			this._txtAddress.Name = "_txtAddress";
			this._txtAddress.Size = new System.Drawing.Size(352, 20);
			this._txtAddress.TabIndex = 18;
			// 
			// _lblAddress
			// 
			this._lblAddress.Enabled = false;
			this._lblAddress.Location = new System.Drawing.Point(24, 86);
			this._lblAddress.Name = "_lblAddress";
			this._lblAddress.Size = new System.Drawing.Size(56, 16);
			this._lblAddress.TabIndex = 16;
			this._lblAddress.Text = "&Adresse :";
			// 
			// _txtCompany
			// 
			this._txtCompany.Enabled = false;
			this._txtCompany.Location = new System.Drawing.Point(136, 56);
			this._txtCompany.MaxLength = 35;
			this._txtCompany.Name = "_txtCompany";
			this._txtCompany.Size = new System.Drawing.Size(352, 20);
			this._txtCompany.TabIndex = 17;
			// 
			// _lblCompany
			// 
			this._lblCompany.Enabled = false;
			this._lblCompany.Location = new System.Drawing.Point(24, 58);
			this._lblCompany.Name = "_lblCompany";
			this._lblCompany.Size = new System.Drawing.Size(88, 16);
			this._lblCompany.TabIndex = 15;
			this._lblCompany.Text = "&Raison sociale :";
			// 
			// _chkOther
			// 
			this._chkOther.Location = new System.Drawing.Point(136, 32);
			this._chkOther.Name = "_chkOther";
			this._chkOther.Size = new System.Drawing.Size(160, 16);
			this._chkOther.TabIndex = 1;
			this._chkOther.Text = "Autre &tiers émetteur";
			this._chkOther.CheckedChanged += new System.EventHandler(this._chkOther_CheckedChanged);
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(328, 184);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(112, 20);
			this.textBox2.TabIndex = 0;
			// 
			// _tabDeclaration
			// 
			this._tabDeclaration.Controls.Add(this.tabPage1);
			this._tabDeclaration.Location = new System.Drawing.Point(8, 288);
			this._tabDeclaration.Name = "_tabDeclaration";
			this._tabDeclaration.SelectedIndex = 0;
			this._tabDeclaration.Size = new System.Drawing.Size(552, 232);
			this._tabDeclaration.TabIndex = 6;
			// 
			// tabPage1
			// 
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(544, 206);
			this.tabPage1.TabIndex = 0;
			// 
			// button2
			// 
			this.button2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button2.Location = new System.Drawing.Point(468, 528);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 8;
			this.button2.Text = "Quitter";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button1.Location = new System.Drawing.Point(248, 528);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 24);
			this.button1.TabIndex = 9;
			this.button1.Text = "Actualiser Portail";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// _btnPrint
			// 
			this._btnPrint.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this._btnPrint.Location = new System.Drawing.Point(90, 528);
			this._btnPrint.Name = "_btnPrint";
			this._btnPrint.Size = new System.Drawing.Size(80, 24);
			this._btnPrint.TabIndex = 10;
			this._btnPrint.Text = "&Imprimer";
			this._btnPrint.Click += new System.EventHandler(this._btnPrint_Click);
			// 
			// _btnPreviewPrint
			// 
			this._btnPreviewPrint.Location = new System.Drawing.Point(9, 528);
			this._btnPreviewPrint.Name = "_btnPreviewPrint";
			this._btnPreviewPrint.Size = new System.Drawing.Size(72, 24);
			this._btnPreviewPrint.TabIndex = 11;
			this._btnPreviewPrint.Text = "Aperç&u";
			this._btnPreviewPrint.Click += new System.EventHandler(this._btnPreviewPrint_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(570, 561);
			this.Controls.Add(this._btnPreviewPrint);
			this.Controls.Add(this._btnPrint);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this._tabDeclaration);
			this.Controls.Add(this._tabControl1);
			this.Controls.Add(this._callActiveXButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "FormMain";
			this.Text = "Formulaire EDI - TVA";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this._tabControl1.ResumeLayout(false);
			this._tabPage1.ResumeLayout(false);
			this._tabPage1.PerformLayout();
			this._tabPage2.ResumeLayout(false);
			this._tabPage2.PerformLayout();
			this._tabPage.ResumeLayout(false);
			this._tabPage.PerformLayout();
			this._tabDeclaration.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// InitLog is called before the first Info entry, so the start message goes through an
		/// initialised log.
		/// </summary>
		private static void _initLog()
		{
			VallaraCore.InitLog();
			VallaraLog.Info(
				"FORM_TVA_START", 
				"Form TVA started");
		}

		/// <summary>
		/// Copies the company data into the controls. Several setters raise change events, so the
		/// order matters: typology first, then the subscriptions, then the RIB values. With exactly
		/// one representative, selecting index 0 fires the representative handler, which enables
		/// and fills the representative fields.
		/// </summary>
		private void _fillCompanyInformation()
		{
			// on sort si pas d'information société
			if (_information == null)
				return;

			this._txtCompanyCode.Text = _information.CompanyCode;

			// Each item has the form "LastName FirstName", and _findRep later matches against this
			// exact text.
			foreach (IFormLegalCompanyRepresentant rep in _information.FormLegalCompanyRepresentants)
				this._cmbRepresentant.Items.Add(rep.LastName + " " + rep.FirstName);
			// si un seul représentant, on le sélectionne par défaut
			if (_information.FormLegalCompanyRepresentants.Count == 1)
				this._cmbRepresentant.SelectedIndex = 0;

			_txtFrp.Text = _information.FrpNumber != null ? _information.FrpNumber : "";

			// CompanyProfile must be 0 to 4, the index of a typology entry. Setting it fires
			// _cmbTypo_SelectedIndexChanged, which forces both subscription boxes checked for
			// indexes 1 and 2.
			_cmbTypo.SelectedIndex = _information.CompanyProfile;

			// This runs after the typology is set, so it overrides the forced values. The change
			// fires _chkTeledeclaration_CheckedChanged.
			_chkTeledeclaration.Checked = _information.TeledeclarationSubscription;

			// Setting Checked fires _chkTelepaiement_CheckedChanged only when the value changes.
			// The else branch disables the RIB fields for the case where the box was already
			// unchecked and no event fired.
			_chkTelepaiement.Checked = _information.TelepaymentSubscription;
			if (_chkTelepaiement.Checked)
			{
				// RIB values are loaded only when telepayment is on; otherwise these boxes stay
				// empty.
				_txtBank.Text = _information.BankCode != null ? _information.BankCode : "";

				_txtGuichet.Text = _information.GuichetCode != null ? _information.GuichetCode : "";

				_TxtRib.Text = _information.RibKey != null ? _information.RibKey : "";

				_txtBankAccount.Text = _information.BankAccountNumber != null ? _information.BankAccountNumber : "";

				_txtAmount.Text = _information.TvaAmount != null ? _information.TvaAmount : "";
			}
			else
				_enableRibFields(false);

			_chkCession.Checked = _information.Termination;

			// When a date is absent, the picker keeps its default value, the current date.
			if (_information.DeclarationDateBegin != null)
				_dateFrom.Value = new VallaraDate(_information.DeclarationDateBegin).ToDateTime();

			if (_information.DeclarationDateEnd != null)
				_dateTo.Value = new VallaraDate(_information.DeclarationDateEnd).ToDateTime();

			// When this stays false no event fires. The third-party fields stay disabled as set in
			// the designer.
			_chkOther.Checked = _information.HasThirdParty;

			// Third-party values are loaded whether or not HasThirdParty is set, so they are kept
			// but stay disabled when it is false.
			_txtCompany.Text = _information.ThirdPartyCompany != null ? _information.ThirdPartyCompany : "";

			_txtAddress.Text = _information.ThirdPartyAddress != null ? _information.ThirdPartyAddress : "";

			_txtAddress2.Text = _information.ThirdPartyAdditionalAddress != null ? _information.ThirdPartyAdditionalAddress : "";

			_txtPostalCode.Text = _information.ThirdPartyPostalCode != null ? _information.ThirdPartyPostalCode : "";

			_txtCity.Text = _information.ThirdPartyCity != null ? _information.ThirdPartyCity : "";

			_txtSiret.Text = _information.ThirdPartySiretNumber != null ? _information.ThirdPartySiretNumber : "";

			_txtTiersPhone.Text = _information.ThirdPartyPhone != null ? _information.ThirdPartyPhone : "";

			_txtEMailTiers.Text = _information.ThirdPartyEmail != null ? _information.ThirdPartyEmail : "";
		}

		/// <summary>
		/// Switches the bank, branch, account, key and amount boxes as one group.
		/// </summary>
		private void _enableRibFields(bool enable)
		{
			_txtBank.Enabled		=	enable;
			_txtBankAccount.Enabled =	enable;
			_txtGuichet.Enabled		=	enable;
			_TxtRib.Enabled			=	enable;
			_txtAmount.Enabled		=	enable;
		}

		/// <summary>
		/// Reads a fixed XML file under the common application data folder. The constructor calls
		/// it, and so does the portal refresh after the extra tabs have been removed.
		/// </summary>
		private void _loadFormFile()
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
				"\\Sage\\FormTvaAx\\F3310CA3.xml";
			// Without the file, _formSolution stays null and the declaration tabs keep their
			// designer state.
			if (System.IO.File.Exists(path))
			{
				_formSolution = FormSolution.Load(path);
				// On error no tabs are built, but _formSolution keeps the loaded solution.
				if (_formSolution.HasError)
				{
					this._showSolutionErrors();
					return;
				}
				this._createGrids();
			}
		}

		/// <summary>
		/// Builds one message with one error per line and shows it in a single error box.
		/// </summary>
		private void _showSolutionErrors()
		{
			string error = "";
			foreach (string loc in this._formSolution.Errors)
				error = error + loc + "\n";
			MessageBox.Show(error, Properties.Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Each sub-declaration gets a new tab, while a main declaration only renames tab 0. For
		/// example, one main and one sub declaration give two tabs: tab 0 with the main label and
		/// tab 1 with the sub label.
		/// </summary>
		private void _createGrids()
		{
			foreach(FormDeclaration d in _formSolution.FormDeclarations)
			{
				if (d.SubDeclaration)
					this._createNewTabPage(d.Label, d.Code);
				else
					this._tabDeclaration.TabPages[0].Text = d.Label;
			}
		}

		/// <summary>
		/// Adds an empty tab carrying only the declaration label.
		/// </summary>
		private void _createNewTabPage(string name, string code)
		{
			// Onglet de la deuxième déclaration
			System.Resources.ResourceManager resources = 
				new System.Resources.ResourceManager(typeof(FormMain));
			TabPage newTabPage = new TabPage(name);
			
			this._tabDeclaration.TabPages.Add(newTabPage);
		}

		private bool _verifySiret(string text)
		{
			// conversion en nombres
			int[] oddDigits = new int[7];
			int[] pairDigits = new int[7];
			int idx = 0;
			for (int cpt=0; cpt<text.Length; cpt++)
			{
				int digit = int.Parse(text[cpt] + "");
				if (cpt % 2 == 0)
				{
					int mul = 2 * digit;
					if (mul >= 10)
						oddDigits[idx] =1 + mul - 10;
					else
						oddDigits[idx] = mul;
				}
				else
				{
					pairDigits[idx] = digit;
					idx++;
				}
			}
			int total = 0;
			for (int idx2=0; idx2<7; idx2++)
				total = total + oddDigits[idx2] + pairDigits[idx2];
			return (total % 10 ==0);
		}
	

		/// <summary>
		/// Registered in the constructor on Application.ThreadException: the exception from the UI
		/// thread is logged and shown, and the message loop keeps running afterwards.
		/// </summary>
		private void _onThreadException(object sender, System.Threading.ThreadExceptionEventArgs t)
		{
			VallaraLog.Exception(t.Exception);
			VallaraErrorDialog.ShowException(t.Exception);
		}

		private bool _validateInformations()
		{
			// The order sets which tab the user is sent to first: bank data, then third party. The
			// first failure stops the chain and switches to the failing tab.
			if (!this._validateCompanyTab())
				return false;
			if (!this._validatePaymentTab())
				return false;
			if (!this._validateThirdPartyTab())
				return false;
			return true;
		}

		private bool	_validateCompanyTab()
		{
			return true;
		}

		/// <summary>
		/// Returns true without any check when telepayment is off. For example, amount "1500" with
		/// bank "30004", branch "00001" and account "12345" passes every format check here and goes
		/// on to the key check.
		/// </summary>
		private bool	_validatePaymentTab()
		{
			// Si télépaiement, vérifier les informations concernant la TVA
			if (_chkTelepaiement.Checked)
			{
				// The amount must be digits only, with no decimal separator or sign. Double.Parse
				// later relies on this.
				if (!(VallaraString.IsBlankOrEmpty(_txtAmount.Text)) && !(VallaraString.IsDigitsOnly(_txtAmount.Text)))
				{
					MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.AmountError,
						Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					// Each failure selects the EDI-TVA tab so the user lands on the group of
					// fields that failed.
					_tabControl1.SelectedTab = _tabPage2;
					return false;
				}
				// Bank fields are checked only when a non-zero amount is entered. A blank or zero
				// amount skips every RIB check, and the payment block in the declare handler uses
				// the same test, so no unchecked bank data is ever sent.
				if (!(VallaraString.IsBlankOrEmpty(_txtAmount.Text)) && (VallaraInteger.Parse(_txtAmount.Text, -1) != 0))
				{
					// Bank and branch codes have MaxLength 5, so "< 5" means exactly 5 characters
					// are required. The account number may have 5 to 11.
					if ((_txtBank.Text.Length < 5) || !(VallaraString.IsAlphanumeric(_txtBank.Text, true)))
					{
						MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.BankCodeError, 
							Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error);
						_tabControl1.SelectedTab = _tabPage2;
						return false;
					}
					if (_txtGuichet.Text.Length < 5 || !(VallaraString.IsAlphanumeric(_txtGuichet.Text, true)))
					{
						MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.GuichetCodeError, 
							Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error);
						_tabControl1.SelectedTab = _tabPage2;
						return false;
					}
					if (_txtBankAccount.Text.Length < 5 || !(VallaraString.IsAlphanumeric(_txtBankAccount.Text, true)))
					{
						MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.BankAccountCodeError, 
							Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error);
						_tabControl1.SelectedTab = _tabPage2;
						return false;
					}
					// The key check runs last, after the format checks above have passed.
					return this._verifyRibCode();
				}
			}
			return true;
		}

		/// <summary>
		/// Runs four checks in order: the key alone, the bank code, the branch code (checked with
		/// the same bank-code rule), then the whole RIB. Every failure shows the same RIB error and
		/// selects the EDI-TVA tab.
		/// </summary>
		private bool	_verifyRibCode()
		{
			if (!VallaraString.VerifyFrenchRIBKey(_TxtRib.Text))
			{
				MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.RibCodeError, 
					Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				_tabControl1.SelectedTab = _tabPage2;
				return false;
			}
			if (!VallaraString.VerifyFrenchRIBBankCode(_txtBank.Text))
			{
				MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.RibCodeError, 
					Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				_tabControl1.SelectedTab = _tabPage2;
				return false;
			}
			if (!VallaraString.VerifyFrenchRIBBankCode(_txtGuichet.Text))
			{
				MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.RibCodeError, 
					Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				_tabControl1.SelectedTab = _tabPage2;
				return false;
			}
			string accountCode	= this._txtBankAccount.Text;
			int accountCodeLength = accountCode.Length;
			// Left-pads the account number with spaces to 11 characters before the RIB check. For
			// example, "12345" (length 5) becomes 11 spaces plus "12345", and Substring(5) keeps
			// six spaces and "12345". This only works while the text box MaxLength stays at 11.
			accountCode = "           " + accountCode;
			accountCode = accountCode.Substring(accountCodeLength);
			if (!VallaraString.VerifyFrenchRIB(
				_txtBank.Text, 
				_txtGuichet.Text,
				accountCode, 
				_TxtRib.Text))
			{
				MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.RibCodeError, 
					Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				_tabControl1.SelectedTab = _tabPage2;
				return false;
			}
			return true;
		}

		private string _parseBankingCode(string code)
		{
			char[] codeChars = code.ToCharArray();
			string cleanedCode = "";
			for (int cptRib=0; cptRib<codeChars.Length; cptRib++)
			{
				char current = codeChars[cptRib];
				//positions 1, 2, 3
				if (current >='A' && current <='I')
					cleanedCode = cleanedCode + (current - 65 + 1);
				//positions 4, 5, 6
				else if (current >='J' && current <='R')
					cleanedCode = cleanedCode + (current - 74 + 1);
				//positions 7, 8, 9
				else if (current >='S' && current <='Z')
					cleanedCode = cleanedCode + (current - 83 + 2);
				else if (current == ' ')
					cleanedCode = cleanedCode + "0";
				else
					cleanedCode = cleanedCode + current;
			}
			return cleanedCode;
		}

		/// <summary>
		/// Only enforced when a third-party issuer is chosen; the e-mail and address complement are
		/// optional. The blank checks trim the text but the length check uses the raw text, so
		/// "1234567890123" (13 characters) fails, and spaces count toward the 14.
		/// </summary>
		private bool	_validateThirdPartyTab()
		{
			if (_chkOther.Checked)
			{
				if (VallaraString.IsBlankOrEmpty(_txtCompany.Text.Trim()) ||
					VallaraString.IsBlankOrEmpty(_txtSiret.Text.Trim()) ||
					VallaraString.IsBlankOrEmpty(_txtAddress.Text.Trim()) ||
					VallaraString.IsBlankOrEmpty(_txtPostalCode.Text.Trim()) ||
					VallaraString.IsBlankOrEmpty(_txtCity.Text.Trim()) ||
					VallaraString.IsBlankOrEmpty(_txtTiersPhone.Text.Trim()))
				{
					MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.TiersFieldsError, 
						Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption, 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
					_tabControl1.SelectedTab = _tabPage;
					return false;
				}
				if (_txtSiret.Text.Length != 14)
				{
					MessageBox.Show(Tools.FormTvaAx.Desktop.Properties.Resources.SiretError, 
						Tools.FormTvaAx.Desktop.Properties.Resources.ErrorCaption,
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
					_tabControl1.SelectedTab = _tabPage;
					return false;
				}
			}
			return true;
		}

		public void		CallDirect()
		{
			// Runs the same validation and posting path as the button. Sender and args are unused.
			_callActiveXButton_Click(null, null);
		}

		/// <summary>
		/// Validates the input, builds an EDI VAT pivot from the controls and _information,
		/// validates it with the library, writes it to XML and posts it. A failed input check
		/// returns before any pivot is built, and no XML is posted when the pivot reports errors.
		/// </summary>
		private void	_callActiveXButton_Click(object sender, System.EventArgs e)
		{
			// Vérifier les informations de saisie
			if (!this._validateInformations())
				return;

			// Création de la pivot
			EdiTVAPivot10Class edi = new EdiTVAPivot10Class();

			// Partie concernant l'émetteur
			if (_information != null)
			{
				edi.Emetteur.NomApplication = Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationName;
				edi.Emetteur.CodeApplication = Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationCode;
				edi.Emetteur.VersionApplication = Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationVersion;
				edi.Emetteur.EMail = "";
			}
			// The issuer name and code are always set to empty strings, whether or not
			// _information is present.
			edi.Emetteur.Nom = "";
			edi.Emetteur.Code = "";

			// Cession / cessation
			if (_chkCession.Checked)
				edi.Identif.Cession = 1;
			else
				edi.Identif.Cession = 0;

			// Partie concernant l'assujetti
			// .Nom de la société
			edi.Identif.Redevable.NomSociete =	_information != null ? _information.CompanyCode : _txtCompanyCode.Text;

			// .Nom / Prénom du représentant
			IFormLegalCompanyRepresentant rep = _cmbRepresentant.SelectedIndex >= 0 ? this._findRep(_cmbRepresentant.Text) : this._findFirstRep();
			// The representative comes from the combo selection, or is the first one in the list
			// when nothing is selected. A null representative leaves the representative fields of
			// the pivot untouched.
			if (rep != null)
			{
				edi.Identif.Redevable.Representant = rep.LastName + " " + rep.FirstName;

				// .Fonction du signataire
				edi.Identif.Redevable.Fonction = rep.Fonction;

				// .Numéro de téléphone
				edi.Identif.Redevable.Telephone = rep.Phone;

				// .Email du représentant
				edi.Identif.Redevable.EMail = rep.Email;
			}

			// .Numéro FRP de l'entreprise
			edi.Identif.Redevable.FRP = _information != null && _information.FrpNumber != null ? _information.FrpNumber : "";

			// .Numéro SIRET de l'entreprise
			edi.Identif.Redevable.SIRET = _information != null ? _information.Siret : "";

			// .Numéro de TVA intracommunautaire
			edi.Identif.Redevable.TVAIntracom = _information != null ? _information.TvaIntracomNumber : "";

			if (_information != null)
			{
				// .Adresse de l'entreprise
				short streetNumber;
				// The street number is written only when the trimmed text parses as a 16-bit
				// integer: " 12 " gives 12, while "12 bis" is skipped.
				if (!VallaraString.IsBlankOrEmpty(_information.StreetNumber) && Int16.TryParse(_information.StreetNumber.Trim(), out streetNumber))
					edi.Identif.Redevable.Adresse.Numero = streetNumber;
				
				edi.Identif.Redevable.Adresse.Voie = _information.Street;

				edi.Identif.Redevable.Adresse.CodePostal = _information.PostalCode;

				edi.Identif.Redevable.Adresse.Ville = _information.City;
			}

			// Période de déclaration
			edi.Identif.Declaration.Debut = _dateFrom.Value;
			edi.Identif.Declaration.Fin =	_dateTo.Value;

			// Si le tiers émetteur différent de l'entreprise, informations à exploiter
			if (_chkOther.Checked)
			{
				edi.Redacteur.Adresse.CodePostal =	_txtPostalCode.Text;
				edi.Redacteur.Adresse.Complement =	_txtAddress2.Text;
				edi.Redacteur.Adresse.Ville =		_txtCity.Text;
				edi.Redacteur.Adresse.Voie =		_txtAddress.Text;

				edi.Redacteur.EMail =				_txtEMailTiers.Text;

				edi.Redacteur.Nom =					_txtCompany.Text;

				edi.Redacteur.SIRET =				_txtSiret.Text;

				edi.Redacteur.Telephone =			_txtTiersPhone.Text;
			}
			else if (edi.Identif.Redevable != null)
			{
				// Without a third party, the drafter block copies the taxpayer values set above,
				// so this block has to stay after those assignments.
				if (edi.Identif.Redevable.Adresse != null)
				{
					edi.Redacteur.Adresse.CodePostal =	edi.Identif.Redevable.Adresse.CodePostal;
					edi.Redacteur.Adresse.Complement =	edi.Identif.Redevable.Adresse.Complement;
					edi.Redacteur.Adresse.Ville =		edi.Identif.Redevable.Adresse.Ville;
					edi.Redacteur.Adresse.Voie =		edi.Identif.Redevable.Adresse.Voie;
					edi.Redacteur.Adresse.Pays =		edi.Identif.Redevable.Adresse.Pays;
					edi.Redacteur.Adresse.CodePays =	edi.Identif.Redevable.Adresse.CodePays;
				}

				edi.Redacteur.EMail =				edi.Identif.Redevable.EMail;

				edi.Redacteur.Nom =					edi.Identif.Redevable.NomSociete;

				edi.Redacteur.SIRET =				edi.Identif.Redevable.SIRET;

				edi.Redacteur.Telephone =			edi.Identif.Redevable.Telephone;
			}

			// Télépaiement
			if (_chkTelepaiement.Checked && !VallaraString.IsBlankOrEmpty(_txtAmount.Text) && VallaraInteger.Parse(_txtAmount.Text, -1) != 0)
			{
				// Adds one direct-debit payment with one debit entry. The amount text has already
				// been checked as digits only, so Double.Parse gets an integer string, for example
				// "1500" gives 1500.0.
				IEdiTVAPaiement3 payment = edi.Identif.Paiements.AddNew();
				payment.Mode = EdiTVAPaiementMode.ediTVAPaiementModePrelevement;
				IEdiTVAPrelevement2 newPreleve = payment.Prelevements.AddNew();
				newPreleve.Montant = 1.0 * System.Double.Parse(this._txtAmount.Text);
				newPreleve.Rib.Banque = this._txtBank.Text;
				newPreleve.Rib.Cle = this._TxtRib.Text;
				newPreleve.Rib.Compte =  this._txtBankAccount.Text;
				newPreleve.Rib.Guichet = this._txtGuichet.Text;
			}

			// Mention expresse CA3
			if (_checkBoxMECA.Checked)
				edi.MentionExpresse = 1;
			// Mention 3310A
			if (_checkBoxMEA.Checked)
				edi.AnnexeMentionExpresse = 1;
			// Paiement par imputation
			if (_checkBoxPI.Checked)
				edi.Identif.Paiements.PaiementImputation = 1;

			// Onglet / formulaires
			if (_formSolution != null)
			{
				// Each loaded declaration adds one form of the matching type. With no solution, no
				// form is added.
				foreach (FormDeclaration d in _formSolution.FormDeclarations)
				{
					EdiTVAFormulaireType type = this._getType(d.Code);
					edi.Formulaires.AddNew(type);
				}
			}

			// Validation
			edi.Validate();

			if (edi.Errors.Count > 0)
			{
				string message = "";
				// The errors collection is indexed from 1 to Count.
				for (int idx=1; idx<=edi.Errors.Count; idx++)
				{
					message = message + edi.Errors[idx].Text + "\n";
				}
				VallaraAlert.Error(message);
				return;
			}

			// Récupération de la string XML
			string xmlPivot;
			// Write produces the XML string that is saved when debugging is on and then posted.
			edi.Write(out xmlPivot);
			// Writes the XML only when the "DebugXml" setting is exactly "true".
			if (SctConfiguration.GetStringValue("DebugXml", "false").Equals("true"))
			{
				using (StreamWriter writer = File.CreateText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
					"\\Sage\\FormTvaAx\\" + new System.DateTime().Millisecond + ".xml"))
				{
					writer.Write(xmlPivot);
				}
			}
			this._sendDeclaration(xmlPivot);
		}

		private EdiTVAFormulaireType	_getType(string code)
		{
			if (code.Equals("3310A"))
				return EdiTVAFormulaireType.ediFormulaire3310A;
			if (code.Equals("3310CA3"))
				return EdiTVAFormulaireType.ediFormulaire3310CA3Simple;
			// Any code other than "3310A" is sent as a simple 3310CA3 form.
			return EdiTVAFormulaireType.ediFormulaire3310CA3Simple;
		}

		/// <summary>
		/// Sets up the adaptor manager with the EdiVat launch option and the application identity,
		/// gets the declaration adaptor and posts the XML along with the period and debtor data.
		/// Posting exceptions are logged and shown, not rethrown, and the finally block stops all
		/// worker threads whether or not posting succeeded.
		/// </summary>
		private void _sendDeclaration(string declaration)
		{
			// Instanciation de l'EAIAdaptor
			EaiAdaptorManager adaptor = null;
			adaptor = new EaiAdaptorManager();

			((IEaiOptionSet) adaptor).SetOption("launchArgs", "EdiVat");

			EaiApplicationInfo appInfo;
			appInfo = adaptor.ApplicationInfo;
			
			appInfo.ProductId	= Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationCode;
			appInfo.Version		= Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationVersion;
			appInfo.Name		= Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationName;
			appInfo.SerialNumber	= "12345";

			EaiPortalInfo EaiInfo;
			EaiInfo = adaptor.PortalInfo;

			// The adaptor is looked up by the GUID of the IDeclarationAdaptor interface and cast
			// to the concrete class so that its factory methods can be called.
			DeclarationAdaptor itf = (DeclarationAdaptor) adaptor.GetAdaptor(typeof(IDeclarationAdaptor).GUID);
			DeclarationInfo info = itf.CreateDeclarationInfo();
			// Informations générales
			info.Comments = "";
			info.Description = "";
			info.OpCoCode = OpCoCodeEnum.SageFrance;

			// Assujetti à la tva
			TaxDebtorInfo debtorInfo = null;
			Period period = null;

			// Both dates are formatted as yyyy-MM-dd with the invariant culture, so the text does
			// not depend on the user's regional settings.
			period = itf.CreatePeriod(
				_dateFrom.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
				_dateTo.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
				);

			info.Period = period;

			debtorInfo = itf.CreateTaxDebtorInfo();

			// The debtor is identified by SIRET and named with the company code, matching the
			// NomSociete value in the pivot.
			debtorInfo.TaxDebtorId = _information != null && _information.Siret != null ? _information.Siret : "";
			debtorInfo.TaxDebtorName = _information != null ? _information.CompanyCode : "";

			try
			{
				// Post declaration
				itf.PostDeclaration(
					DeclarationTypeEnum.EdiTva,
					info,
					debtorInfo,
					declaration);
			}
			catch (Exception e)
			{
				VallaraLog.Exception(e);
				VallaraErrorDialog.ShowException(e);
			}
			finally
			{
				// Arrêt des threads
				SctThread.StopAll();
			}
		}

		private void	_cmbRepresentant_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Enable the fields of representant
			this._enableRepFields();
			// "Principal" clears the fields. Any other text is looked up as "LastName FirstName".
			if (_cmbRepresentant.Text.Equals("Principal"))
			{
				_txtName.Text		= "";
				_txtFirstName.Text	= "";
				_txtFonction.Text	= "";
				_txtPhone.Text		= "";
				_txtEMail.Text		= "";
			}
			else 
				this._fillRepInfo();
		}

		/// <summary>
		/// Fills the five representative boxes from the match for the combo text, or clears them
		/// when no representative matches.
		/// </summary>
		private void	_fillRepInfo()
		{
			string selection = _cmbRepresentant.Text;

			IFormLegalCompanyRepresentant rep = this._findRep(selection);
			if (rep != null)
			{
				this._txtName.Text		= rep.LastName;
				this._txtFirstName.Text	= rep.FirstName;
				this._txtFonction.Text	= rep.Fonction;
				this._txtPhone.Text		= rep.Phone;
				this._txtEMail.Text		= rep.Email;
			}
			else
			{
				_txtName.Text		= "";
				_txtFirstName.Text	= "";
				_txtFonction.Text	= "";
				_txtPhone.Text		= "";
				_txtEMail.Text		= "";
			}
		}

		private IFormLegalCompanyRepresentant _findFirstRep()
		{
			// Returns null when the company has no representative.
			if (_information != null && _information.FormLegalCompanyRepresentants.Count > 0)
				return (IFormLegalCompanyRepresentant) _information.FormLegalCompanyRepresentants[0];
			return null;
		}

		/// <summary>
		/// Expects _information to be non-null; the combo only has entries when company information
		/// was supplied.
		/// </summary>
		private IFormLegalCompanyRepresentant _findRep(string name)
		{
			// Matches the "LastName FirstName" text built for the combo box. With duplicate names,
			// the first one wins.
			foreach (IFormLegalCompanyRepresentant rep in _information.FormLegalCompanyRepresentants)
				if (name.Equals(rep.LastName + " " + rep.FirstName))
					return rep;
			return null;
		}

		/// <summary>
		/// Enables the representative boxes and their labels. Nothing in this form disables them
		/// again, so they stay enabled after the first selection.
		/// </summary>
		private void	_enableRepFields()
		{
			this._txtName.Enabled				= true;
			this._lblName.Enabled				= true;
			this._txtPhone.Enabled				= true;
			this.label1.Enabled				= true;
			this._txtFirstName.Enabled			= true;
			this._lblFirstName.Enabled			= true;
			this._txtFonction.Enabled			= true;
			this._lblFonction.Enabled			= true;
			this._txtEMail.Enabled				= true;
			this._lblEmail.Enabled				= true;
		}

		private void _chkTeledeclaration_CheckedChanged(object sender, System.EventArgs e)
		{
			// Indexes 1 and 2 (DGE, turnover over 15 million) are locked by the typology handler,
			// so this one leaves them alone.
			if (_cmbTypo.SelectedIndex != 1 && _cmbTypo.SelectedIndex != 2)
			{
				if (this._chkTeledeclaration.Checked)
					this._chkTelepaiement.Enabled = true;
				else
				{
					// Unchecking fires _chkTelepaiement_CheckedChanged, which also disables the
					// RIB fields.
					this._chkTelepaiement.Checked = false;
					this._chkTelepaiement.Enabled = false;
				}
			}
		}

		private void _cmbTypo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_cmbTypo.SelectedIndex != 1 && _cmbTypo.SelectedIndex != 2)
			{
				_chkTeledeclaration.Enabled = true;
				// Leaving a locked profile keeps the boxes checked but unlocks them.
				if (this._chkTeledeclaration.Checked)
					this._chkTelepaiement.Enabled = true;
				else
					this._chkTelepaiement.Enabled = false;
			}
			else
			{
				// These profiles must subscribe to both, so both boxes are forced checked and
				// locked.
				this._chkTeledeclaration.Checked = true;
				// Checking these boxes fires their handlers: the teledeclaration handler does
				// nothing for these indexes, and the telepayment handler enables the RIB fields.
				this._chkTeledeclaration.Enabled = false;
				this._chkTelepaiement.Checked = true;
				this._chkTelepaiement.Enabled = false;
			}
		}

		/// <summary>
		/// Enables or disables the third-party fields to match the box, and keeps their contents
		/// either way.
		/// </summary>
		private void _chkOther_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this._chkOther.Checked)
				this._changeTiersFieldsStatus(true);
			else
				this._changeTiersFieldsStatus(false);
		}

		private void _changeTiersFieldsStatus(bool enable)
		{
			this._txtCompany.Enabled		= enable;
			this._lblCompany.Enabled		= enable;
			this._txtAddress.Enabled		= enable;
			this._lblAddress.Enabled		= enable;
			this._txtAddress2.Enabled		= enable;
			this._lblAddress2.Enabled		= enable;
			this._txtPostalCode.Enabled	= enable;
			this._lblPostalCode.Enabled	= enable;
			this._txtCity.Enabled			= enable;
			this._lblCity.Enabled			= enable;
			this._txtSiret.Enabled		= enable;
			this._lblSiret.Enabled		= enable;
			this._txtTiersPhone.Enabled			= enable;
			this._lblPhone.Enabled		= enable;
			this._txtEMailTiers.Enabled			= enable;
			this._lblEMailTiers.Enabled	= enable;
		}

		private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
		{
		
		}

		private void gridControl1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void gridControl1_Click_1(object sender, System.EventArgs e)
		{
		
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// Exit closes the forms first, then the worker threads are stopped.
			Application.Exit();
			SctThread.StopAll();
		}

		/// <summary>
		/// Asks the portal utility adaptor to fetch the form configuration and, on success,
		/// rebuilds the declaration tabs from the refreshed file.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			EaiAdaptorManager adaptor = null;
			adaptor = new EaiAdaptorManager();
			((IEaiOptionSet) adaptor).SetOption("launchArgs", "EdiVat");
			EaiApplicationInfo appInfo;
			appInfo = adaptor.ApplicationInfo;
			appInfo.ProductId	= "FormTVA";
			appInfo.Version		= "1.0";
			appInfo.Name		= Tools.FormTvaAx.Desktop.Properties.Resources.ApplicationName;
			appInfo.SerialNumber	= "12345";

			EaiShellUtilityAdaptor itf = (EaiShellUtilityAdaptor) adaptor.GetAdaptor(typeof(IEaiShellUtilityAdaptor).GUID);
			// Tabs are rebuilt only when the portal reports the configuration was retrieved.
			// Otherwise the current layout stays.
			if (itf.RetrieveFormTvaConfig())
			{
				VallaraAlert.Information(Tools.FormTvaAx.Desktop.Properties.Resources.FormFileRecuperationEnd);
				// Walks backward because disposing a TabPage removes it from the collection. Tab 0
				// is kept, since _createGrids renames it instead of adding it.
				for (int idx=this._tabDeclaration.TabPages.Count - 1; idx>=1; idx--)
					this._tabDeclaration.TabPages[idx].Dispose();
				_grids = new System.Collections.Hashtable();
				// _loadFormFile replaces _formSolution; if the new file has errors, the removed
				// tabs are not restored and tab 0 keeps its previous label.
				this._loadFormFile();
			}
		}

		/// <summary>
		/// Keeps the RIB fields editable only while telepayment is checked. This is also reached
		/// indirectly when the teledeclaration and typology handlers change the box.
		/// </summary>
		private void _chkTelepaiement_CheckedChanged(object sender, System.EventArgs e)
		{
			this._enableRibFields(_chkTelepaiement.Checked);
		}

		private void _btnPreviewPrint_Click(object sender, System.EventArgs e)
		{
		}

		private void _btnPrint_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Stops the worker threads whenever the form closes, whichever way it is closed.
		/// </summary>
		private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SctThread.StopAll();
		}
	}
}
