namespace DeclarationClient
{
    partial class DeclarationClientForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._groupBoxIdentification = new System.Windows.Forms.GroupBox();
            this._labelCodeProduit = new System.Windows.Forms.Label();
            this._textBoxCodeProduit = new System.Windows.Forms.TextBox();
            this._labelVersionProduit = new System.Windows.Forms.Label();
            this._textBoxVersionProduit = new System.Windows.Forms.TextBox();
            this._labelNomProduit = new System.Windows.Forms.Label();
            this._textBoxNomProduit = new System.Windows.Forms.TextBox();
            this._labelNumeroSerie = new System.Windows.Forms.Label();
            this._textBoxNumeroSerie = new System.Windows.Forms.TextBox();
            this._labelLogin = new System.Windows.Forms.Label();
            this._textBoxLogin = new System.Windows.Forms.TextBox();
            this._labelPwd = new System.Windows.Forms.Label();
            this._textBoxPwd = new System.Windows.Forms.TextBox();
            this._labelEmails = new System.Windows.Forms.Label();
            this._textBoxEmails = new System.Windows.Forms.TextBox();
            this._labelSiret = new System.Windows.Forms.Label();
            this._textBoxSiret = new System.Windows.Forms.TextBox();
            this._labelSociete = new System.Windows.Forms.Label();
            this._textBoxSociete = new System.Windows.Forms.TextBox();
            this._labelPeriodeDu = new System.Windows.Forms.Label();
            this._textBoxPeriodeDu = new System.Windows.Forms.TextBox();
            this._labelPeriodeAu = new System.Windows.Forms.Label();
            this._textBoxPeriodeAu = new System.Windows.Forms.TextBox();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._tabPageDeclaratif = new System.Windows.Forms.TabPage();
            this._userControlDeclaratif = new DeclarationClient.UserControlDeclaratif();
            this._tabPageArchive = new System.Windows.Forms.TabPage();
            this._userControlArchive = new DeclarationClient.UserControlArchive();
            this._tabPageEbics = new System.Windows.Forms.TabPage();
            this._userControlEbics = new DeclarationClient.UserControlEbics();
            this._tabPageFacture = new System.Windows.Forms.TabPage();
            this._userControlFacture = new DeclarationClient.UserControlFacture();
            this._groupBoxIdentification.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._tabPageDeclaratif.SuspendLayout();
            this._tabPageArchive.SuspendLayout();
            this._tabPageEbics.SuspendLayout();
            this._tabPageFacture.SuspendLayout();
            this.SuspendLayout();
            // 
            // _groupBoxIdentification
            // 
            this._groupBoxIdentification.Controls.Add(this._labelCodeProduit);
            this._groupBoxIdentification.Controls.Add(this._textBoxCodeProduit);
            this._groupBoxIdentification.Controls.Add(this._labelVersionProduit);
            this._groupBoxIdentification.Controls.Add(this._textBoxVersionProduit);
            this._groupBoxIdentification.Controls.Add(this._labelNomProduit);
            this._groupBoxIdentification.Controls.Add(this._textBoxNomProduit);
            this._groupBoxIdentification.Controls.Add(this._labelNumeroSerie);
            this._groupBoxIdentification.Controls.Add(this._textBoxNumeroSerie);
            this._groupBoxIdentification.Controls.Add(this._labelLogin);
            this._groupBoxIdentification.Controls.Add(this._textBoxLogin);
            this._groupBoxIdentification.Controls.Add(this._labelPwd);
            this._groupBoxIdentification.Controls.Add(this._textBoxPwd);
            this._groupBoxIdentification.Controls.Add(this._labelEmails);
            this._groupBoxIdentification.Controls.Add(this._textBoxEmails);
            this._groupBoxIdentification.Controls.Add(this._labelSiret);
            this._groupBoxIdentification.Controls.Add(this._textBoxSiret);
            this._groupBoxIdentification.Controls.Add(this._labelSociete);
            this._groupBoxIdentification.Controls.Add(this._textBoxSociete);
            this._groupBoxIdentification.Controls.Add(this._labelPeriodeDu);
            this._groupBoxIdentification.Controls.Add(this._textBoxPeriodeDu);
            this._groupBoxIdentification.Controls.Add(this._labelPeriodeAu);
            this._groupBoxIdentification.Controls.Add(this._textBoxPeriodeAu);
            this._groupBoxIdentification.Location = new System.Drawing.Point(8, 8);
            this._groupBoxIdentification.Name = "_groupBoxIdentification";
            this._groupBoxIdentification.Size = new System.Drawing.Size(600, 172);
            this._groupBoxIdentification.TabIndex = 0;
            this._groupBoxIdentification.TabStop = false;
            this._groupBoxIdentification.Text = "Identification";
            // 
            // _labelCodeProduit
            // 
            this._labelCodeProduit.Location = new System.Drawing.Point(8, 25);
            this._labelCodeProduit.Name = "_labelCodeProduit";
            this._labelCodeProduit.Size = new System.Drawing.Size(95, 13);
            this._labelCodeProduit.TabIndex = 0;
            this._labelCodeProduit.Text = "Code produit :";
            // 
            // _textBoxCodeProduit
            // 
            this._textBoxCodeProduit.Location = new System.Drawing.Point(108, 22);
            this._textBoxCodeProduit.Name = "_textBoxCodeProduit";
            this._textBoxCodeProduit.Size = new System.Drawing.Size(180, 20);
            this._textBoxCodeProduit.TabIndex = 1;
            // 
            // _labelVersionProduit
            // 
            this._labelVersionProduit.Location = new System.Drawing.Point(8, 49);
            this._labelVersionProduit.Name = "_labelVersionProduit";
            this._labelVersionProduit.Size = new System.Drawing.Size(95, 13);
            this._labelVersionProduit.TabIndex = 2;
            this._labelVersionProduit.Text = "Version produit :";
            // 
            // _textBoxVersionProduit
            // 
            this._textBoxVersionProduit.Location = new System.Drawing.Point(108, 46);
            this._textBoxVersionProduit.Name = "_textBoxVersionProduit";
            this._textBoxVersionProduit.Size = new System.Drawing.Size(180, 20);
            this._textBoxVersionProduit.TabIndex = 3;
            // 
            // _labelNomProduit
            // 
            this._labelNomProduit.Location = new System.Drawing.Point(8, 73);
            this._labelNomProduit.Name = "_labelNomProduit";
            this._labelNomProduit.Size = new System.Drawing.Size(95, 13);
            this._labelNomProduit.TabIndex = 4;
            this._labelNomProduit.Text = "Nom produit :";
            // 
            // _textBoxNomProduit
            // 
            this._textBoxNomProduit.Location = new System.Drawing.Point(108, 70);
            this._textBoxNomProduit.Name = "_textBoxNomProduit";
            this._textBoxNomProduit.Size = new System.Drawing.Size(180, 20);
            this._textBoxNomProduit.TabIndex = 5;
            // 
            // _labelNumeroSerie
            // 
            this._labelNumeroSerie.Location = new System.Drawing.Point(8, 97);
            this._labelNumeroSerie.Name = "_labelNumeroSerie";
            this._labelNumeroSerie.Size = new System.Drawing.Size(95, 13);
            this._labelNumeroSerie.TabIndex = 6;
            this._labelNumeroSerie.Text = "N° de série :";
            // 
            // _textBoxNumeroSerie
            // 
            this._textBoxNumeroSerie.Location = new System.Drawing.Point(108, 94);
            this._textBoxNumeroSerie.Name = "_textBoxNumeroSerie";
            this._textBoxNumeroSerie.Size = new System.Drawing.Size(180, 20);
            this._textBoxNumeroSerie.TabIndex = 7;
            // 
            // _labelLogin
            // 
            this._labelLogin.Location = new System.Drawing.Point(8, 121);
            this._labelLogin.Name = "_labelLogin";
            this._labelLogin.Size = new System.Drawing.Size(95, 13);
            this._labelLogin.TabIndex = 8;
            this._labelLogin.Text = "Login :";
            // 
            // _textBoxLogin
            // 
            this._textBoxLogin.Location = new System.Drawing.Point(108, 118);
            this._textBoxLogin.Name = "_textBoxLogin";
            this._textBoxLogin.Size = new System.Drawing.Size(180, 20);
            this._textBoxLogin.TabIndex = 9;
            // 
            // _labelPwd
            // 
            this._labelPwd.Location = new System.Drawing.Point(8, 145);
            this._labelPwd.Name = "_labelPwd";
            this._labelPwd.Size = new System.Drawing.Size(95, 13);
            this._labelPwd.TabIndex = 10;
            this._labelPwd.Text = "Mot de passe :";
            // 
            // _textBoxPwd
            // 
            this._textBoxPwd.Location = new System.Drawing.Point(108, 142);
            this._textBoxPwd.Name = "_textBoxPwd";
            this._textBoxPwd.Size = new System.Drawing.Size(180, 20);
            this._textBoxPwd.TabIndex = 11;
            this._textBoxPwd.UseSystemPasswordChar = true;
            // 
            // _labelEmails
            // 
            this._labelEmails.Location = new System.Drawing.Point(308, 25);
            this._labelEmails.Name = "_labelEmails";
            this._labelEmails.Size = new System.Drawing.Size(95, 13);
            this._labelEmails.TabIndex = 12;
            this._labelEmails.Text = "Emails :";
            // 
            // _textBoxEmails
            // 
            this._textBoxEmails.Location = new System.Drawing.Point(408, 22);
            this._textBoxEmails.Name = "_textBoxEmails";
            this._textBoxEmails.Size = new System.Drawing.Size(180, 20);
            this._textBoxEmails.TabIndex = 13;
            // 
            // _labelSiret
            // 
            this._labelSiret.Location = new System.Drawing.Point(308, 49);
            this._labelSiret.Name = "_labelSiret";
            this._labelSiret.Size = new System.Drawing.Size(95, 13);
            this._labelSiret.TabIndex = 14;
            this._labelSiret.Text = "Siret :";
            // 
            // _textBoxSiret
            // 
            this._textBoxSiret.Location = new System.Drawing.Point(408, 46);
            this._textBoxSiret.Name = "_textBoxSiret";
            this._textBoxSiret.Size = new System.Drawing.Size(180, 20);
            this._textBoxSiret.TabIndex = 15;
            // 
            // _labelSociete
            // 
            this._labelSociete.Location = new System.Drawing.Point(308, 73);
            this._labelSociete.Name = "_labelSociete";
            this._labelSociete.Size = new System.Drawing.Size(95, 13);
            this._labelSociete.TabIndex = 16;
            this._labelSociete.Text = "Société :";
            // 
            // _textBoxSociete
            // 
            this._textBoxSociete.Location = new System.Drawing.Point(408, 70);
            this._textBoxSociete.Name = "_textBoxSociete";
            this._textBoxSociete.Size = new System.Drawing.Size(180, 20);
            this._textBoxSociete.TabIndex = 17;
            // 
            // _labelPeriodeDu
            // 
            this._labelPeriodeDu.Location = new System.Drawing.Point(308, 97);
            this._labelPeriodeDu.Name = "_labelPeriodeDu";
            this._labelPeriodeDu.Size = new System.Drawing.Size(95, 13);
            this._labelPeriodeDu.TabIndex = 18;
            this._labelPeriodeDu.Text = "Période du :";
            // 
            // _textBoxPeriodeDu
            // 
            this._textBoxPeriodeDu.Location = new System.Drawing.Point(408, 94);
            this._textBoxPeriodeDu.Name = "_textBoxPeriodeDu";
            this._textBoxPeriodeDu.Size = new System.Drawing.Size(180, 20);
            this._textBoxPeriodeDu.TabIndex = 19;
            // 
            // _labelPeriodeAu
            // 
            this._labelPeriodeAu.Location = new System.Drawing.Point(308, 121);
            this._labelPeriodeAu.Name = "_labelPeriodeAu";
            this._labelPeriodeAu.Size = new System.Drawing.Size(95, 13);
            this._labelPeriodeAu.TabIndex = 20;
            this._labelPeriodeAu.Text = "Période au :";
            // 
            // _textBoxPeriodeAu
            // 
            this._textBoxPeriodeAu.Location = new System.Drawing.Point(408, 118);
            this._textBoxPeriodeAu.Name = "_textBoxPeriodeAu";
            this._textBoxPeriodeAu.Size = new System.Drawing.Size(180, 20);
            this._textBoxPeriodeAu.TabIndex = 21;
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this._tabPageDeclaratif);
            this._tabControl.Controls.Add(this._tabPageArchive);
            this._tabControl.Controls.Add(this._tabPageEbics);
            this._tabControl.Controls.Add(this._tabPageFacture);
            this._tabControl.Location = new System.Drawing.Point(8, 188);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(600, 292);
            this._tabControl.TabIndex = 1;
            // 
            // _tabPageDeclaratif
            // 
            this._tabPageDeclaratif.Controls.Add(this._userControlDeclaratif);
            this._tabPageDeclaratif.Location = new System.Drawing.Point(4, 22);
            this._tabPageDeclaratif.Name = "_tabPageDeclaratif";
            this._tabPageDeclaratif.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageDeclaratif.Size = new System.Drawing.Size(592, 266);
            this._tabPageDeclaratif.TabIndex = 0;
            this._tabPageDeclaratif.Text = "Déclaratif";
            this._tabPageDeclaratif.UseVisualStyleBackColor = true;
            // 
            // _userControlDeclaratif
            // 
            this._userControlDeclaratif.Location = new System.Drawing.Point(3, 3);
            this._userControlDeclaratif.Name = "_userControlDeclaratif";
            this._userControlDeclaratif.TabIndex = 0;
            // 
            // _tabPageArchive
            // 
            this._tabPageArchive.Controls.Add(this._userControlArchive);
            this._tabPageArchive.Location = new System.Drawing.Point(4, 22);
            this._tabPageArchive.Name = "_tabPageArchive";
            this._tabPageArchive.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageArchive.Size = new System.Drawing.Size(592, 266);
            this._tabPageArchive.TabIndex = 1;
            this._tabPageArchive.Text = "Archives";
            this._tabPageArchive.UseVisualStyleBackColor = true;
            // 
            // _userControlArchive
            // 
            this._userControlArchive.Location = new System.Drawing.Point(3, 3);
            this._userControlArchive.Name = "_userControlArchive";
            this._userControlArchive.TabIndex = 0;
            // 
            // _tabPageEbics
            // 
            this._tabPageEbics.Controls.Add(this._userControlEbics);
            this._tabPageEbics.Location = new System.Drawing.Point(4, 22);
            this._tabPageEbics.Name = "_tabPageEbics";
            this._tabPageEbics.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageEbics.Size = new System.Drawing.Size(592, 266);
            this._tabPageEbics.TabIndex = 2;
            this._tabPageEbics.Text = "Ebics";
            this._tabPageEbics.UseVisualStyleBackColor = true;
            // 
            // _userControlEbics
            // 
            this._userControlEbics.Location = new System.Drawing.Point(3, 3);
            this._userControlEbics.Name = "_userControlEbics";
            this._userControlEbics.TabIndex = 0;
            // 
            // _tabPageFacture
            // 
            this._tabPageFacture.Controls.Add(this._userControlFacture);
            this._tabPageFacture.Location = new System.Drawing.Point(4, 22);
            this._tabPageFacture.Name = "_tabPageFacture";
            this._tabPageFacture.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageFacture.Size = new System.Drawing.Size(592, 266);
            this._tabPageFacture.TabIndex = 3;
            this._tabPageFacture.Text = "Facture";
            this._tabPageFacture.UseVisualStyleBackColor = true;
            // 
            // _userControlFacture
            // 
            this._userControlFacture.Location = new System.Drawing.Point(3, 3);
            this._userControlFacture.Name = "_userControlFacture";
            this._userControlFacture.TabIndex = 0;
            // 
            // DeclarationClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 488);
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this._groupBoxIdentification);
            this.Name = "DeclarationClientForm";
            this.Text = "DeclarationClient";
            this.Load += new System.EventHandler(this.DeclarationClientForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DeclarationClientForm_FormClosed);
            this._groupBoxIdentification.ResumeLayout(false);
            this._groupBoxIdentification.PerformLayout();
            this._tabPageDeclaratif.ResumeLayout(false);
            this._tabPageArchive.ResumeLayout(false);
            this._tabPageEbics.ResumeLayout(false);
            this._tabPageFacture.ResumeLayout(false);
            this._tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox _groupBoxIdentification;
        private System.Windows.Forms.Label _labelCodeProduit;
        private System.Windows.Forms.TextBox _textBoxCodeProduit;
        private System.Windows.Forms.Label _labelVersionProduit;
        private System.Windows.Forms.TextBox _textBoxVersionProduit;
        private System.Windows.Forms.Label _labelNomProduit;
        private System.Windows.Forms.TextBox _textBoxNomProduit;
        private System.Windows.Forms.Label _labelNumeroSerie;
        private System.Windows.Forms.TextBox _textBoxNumeroSerie;
        private System.Windows.Forms.Label _labelLogin;
        private System.Windows.Forms.TextBox _textBoxLogin;
        private System.Windows.Forms.Label _labelPwd;
        private System.Windows.Forms.TextBox _textBoxPwd;
        private System.Windows.Forms.Label _labelEmails;
        private System.Windows.Forms.TextBox _textBoxEmails;
        private System.Windows.Forms.Label _labelSiret;
        private System.Windows.Forms.TextBox _textBoxSiret;
        private System.Windows.Forms.Label _labelSociete;
        private System.Windows.Forms.TextBox _textBoxSociete;
        private System.Windows.Forms.Label _labelPeriodeDu;
        private System.Windows.Forms.TextBox _textBoxPeriodeDu;
        private System.Windows.Forms.Label _labelPeriodeAu;
        private System.Windows.Forms.TextBox _textBoxPeriodeAu;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _tabPageDeclaratif;
        private DeclarationClient.UserControlDeclaratif _userControlDeclaratif;
        private System.Windows.Forms.TabPage _tabPageArchive;
        private DeclarationClient.UserControlArchive _userControlArchive;
        private System.Windows.Forms.TabPage _tabPageEbics;
        private DeclarationClient.UserControlEbics _userControlEbics;
        private System.Windows.Forms.TabPage _tabPageFacture;
        private DeclarationClient.UserControlFacture _userControlFacture;
    }
}
