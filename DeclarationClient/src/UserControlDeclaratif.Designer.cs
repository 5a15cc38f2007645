namespace DeclarationClient
{
    partial class UserControlDeclaratif
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox _groupBoxService;
        private System.Windows.Forms.RadioButton _radioRIBRetour;
        private System.Windows.Forms.RadioButton _radioRIBEnvoi;
        private System.Windows.Forms.RadioButton _radioButtonIjssIns;
        private System.Windows.Forms.RadioButton _radioButtonIJSS;
        private System.Windows.Forms.RadioButton radioButtonDADSU_ASSUR;
        private System.Windows.Forms.RadioButton _radioButtonAed;
        private System.Windows.Forms.RadioButton radioArchive;
        private System.Windows.Forms.RadioButton _radioButtonDUE;
        private System.Windows.Forms.RadioButton _radioButtonDads;
        private System.Windows.Forms.RadioButton _radioButtonTdfc;
        private System.Windows.Forms.RadioButton _radioButtonDucs;
        private System.Windows.Forms.RadioButton _radioButtonTva;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.RadioButton _radioButtonSagePilote;
        private System.Windows.Forms.GroupBox _groupProduct;
        private System.Windows.Forms.RadioButton _radioButtonCielDirectDeclaration;
        private System.Windows.Forms.Button _btnSend;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label _labelDeclaration;
        private System.Windows.Forms.RadioButton _btnPaiement;
        private System.Windows.Forms.TextBox _textBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkTest;

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this._groupBoxService = new System.Windows.Forms.GroupBox();
            this._btnPaiement = new System.Windows.Forms.RadioButton();
            this._radioRIBRetour = new System.Windows.Forms.RadioButton();
            this._radioRIBEnvoi = new System.Windows.Forms.RadioButton();
            this._radioButtonIjssIns = new System.Windows.Forms.RadioButton();
            this._radioButtonIJSS = new System.Windows.Forms.RadioButton();
            this.radioButtonDADSU_ASSUR = new System.Windows.Forms.RadioButton();
            this._radioButtonAed = new System.Windows.Forms.RadioButton();
            this.radioArchive = new System.Windows.Forms.RadioButton();
            this._radioButtonDUE = new System.Windows.Forms.RadioButton();
            this._radioButtonDads = new System.Windows.Forms.RadioButton();
            this._radioButtonTdfc = new System.Windows.Forms.RadioButton();
            this._radioButtonDucs = new System.Windows.Forms.RadioButton();
            this._radioButtonTva = new System.Windows.Forms.RadioButton();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this._radioButtonSagePilote = new System.Windows.Forms.RadioButton();
            this._groupProduct = new System.Windows.Forms.GroupBox();
            this._radioButtonCielDirectDeclaration = new System.Windows.Forms.RadioButton();
            this._btnSend = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this._labelDeclaration = new System.Windows.Forms.Label();
            this._textBox2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkTest = new System.Windows.Forms.CheckBox();
            this._groupBoxService.SuspendLayout();
            this._groupProduct.SuspendLayout();
            this.SuspendLayout();
            // 
            // _groupBoxService
            // 
            this._groupBoxService.Controls.Add(this._btnPaiement);
            this._groupBoxService.Controls.Add(this._radioRIBRetour);
            this._groupBoxService.Controls.Add(this._radioRIBEnvoi);
            this._groupBoxService.Controls.Add(this._radioButtonIjssIns);
            this._groupBoxService.Controls.Add(this._radioButtonIJSS);
            this._groupBoxService.Controls.Add(this.radioButtonDADSU_ASSUR);
            this._groupBoxService.Controls.Add(this._radioButtonAed);
            this._groupBoxService.Controls.Add(this.radioArchive);
            this._groupBoxService.Controls.Add(this._radioButtonDUE);
            this._groupBoxService.Controls.Add(this._radioButtonDads);
            this._groupBoxService.Controls.Add(this._radioButtonTdfc);
            this._groupBoxService.Controls.Add(this._radioButtonDucs);
            this._groupBoxService.Controls.Add(this._radioButtonTva);
            this._groupBoxService.Location = new System.Drawing.Point(3, 3);
            this._groupBoxService.Name = "_groupBoxService";
            this._groupBoxService.Size = new System.Drawing.Size(397, 105);
            this._groupBoxService.TabIndex = 8;
            this._groupBoxService.TabStop = false;
            this._groupBoxService.Text = "Type de déclaration";
            // 
            // _btnPaiement
            // 
            this._btnPaiement.Location = new System.Drawing.Point(284, 16);
            this._btnPaiement.Name = "_btnPaiement";
            this._btnPaiement.Size = new System.Drawing.Size(90, 24);
            this._btnPaiement.TabIndex = 19;
            this._btnPaiement.Text = "Edi-Paiement";
            // 
            // _radioRIBRetour
            // 
            this._radioRIBRetour.AutoSize = true;
            this._radioRIBRetour.Location = new System.Drawing.Point(8, 83);
            this._radioRIBRetour.Name = "_radioRIBRetour";
            this._radioRIBRetour.Size = new System.Drawing.Size(78, 17);
            this._radioRIBRetour.TabIndex = 18;
            this._radioRIBRetour.TabStop = true;
            this._radioRIBRetour.Text = "RIB Retour";
            this._radioRIBRetour.UseVisualStyleBackColor = true;
            // 
            // _radioRIBEnvoi
            // 
            this._radioRIBEnvoi.AutoSize = true;
            this._radioRIBEnvoi.Location = new System.Drawing.Point(105, 83);
            this._radioRIBEnvoi.Name = "_radioRIBEnvoi";
            this._radioRIBEnvoi.Size = new System.Drawing.Size(73, 17);
            this._radioRIBEnvoi.TabIndex = 17;
            this._radioRIBEnvoi.TabStop = true;
            this._radioRIBEnvoi.Text = "RIB Envoi";
            this._radioRIBEnvoi.UseVisualStyleBackColor = true;
            // 
            // _radioButtonIjssIns
            // 
            this._radioButtonIjssIns.AutoSize = true;
            this._radioButtonIjssIns.Location = new System.Drawing.Point(105, 60);
            this._radioButtonIjssIns.Name = "_radioButtonIjssIns";
            this._radioButtonIjssIns.Size = new System.Drawing.Size(64, 17);
            this._radioButtonIjssIns.TabIndex = 16;
            this._radioButtonIjssIns.TabStop = true;
            this._radioButtonIjssIns.Text = "IJSS Ins";
            this._radioButtonIjssIns.UseVisualStyleBackColor = true;
            // 
            // _radioButtonIJSS
            // 
            this._radioButtonIJSS.AutoSize = true;
            this._radioButtonIJSS.Location = new System.Drawing.Point(8, 60);
            this._radioButtonIJSS.Name = "_radioButtonIJSS";
            this._radioButtonIJSS.Size = new System.Drawing.Size(47, 17);
            this._radioButtonIJSS.TabIndex = 13;
            this._radioButtonIJSS.TabStop = true;
            this._radioButtonIJSS.Text = "IJSS";
            this._radioButtonIJSS.UseVisualStyleBackColor = true;
            // 
            // radioButtonDADSU_ASSUR
            // 
            this.radioButtonDADSU_ASSUR.AutoSize = true;
            this.radioButtonDADSU_ASSUR.Location = new System.Drawing.Point(206, 39);
            this.radioButtonDADSU_ASSUR.Name = "radioButtonDADSU_ASSUR";
            this.radioButtonDADSU_ASSUR.Size = new System.Drawing.Size(75, 17);
            this.radioButtonDADSU_ASSUR.TabIndex = 12;
            this.radioButtonDADSU_ASSUR.Text = "Assurance";
            this.radioButtonDADSU_ASSUR.UseVisualStyleBackColor = true;
            // 
            // _radioButtonAed
            // 
            this._radioButtonAed.AutoSize = true;
            this._radioButtonAed.Location = new System.Drawing.Point(105, 39);
            this._radioButtonAed.Name = "_radioButtonAed";
            this._radioButtonAed.Size = new System.Drawing.Size(47, 17);
            this._radioButtonAed.TabIndex = 11;
            this._radioButtonAed.TabStop = true;
            this._radioButtonAed.Text = "AED";
            this._radioButtonAed.UseVisualStyleBackColor = true;
            // 
            // radioArchive
            // 
            this.radioArchive.AutoSize = true;
            this.radioArchive.Location = new System.Drawing.Point(206, 83);
            this.radioArchive.Name = "radioArchive";
            this.radioArchive.Size = new System.Drawing.Size(66, 17);
            this.radioArchive.TabIndex = 10;
            this.radioArchive.TabStop = true;
            this.radioArchive.Text = "Archives";
            this.radioArchive.UseVisualStyleBackColor = true;
            // 
            // _radioButtonDUE
            // 
            this._radioButtonDUE.AutoSize = true;
            this._radioButtonDUE.Location = new System.Drawing.Point(206, 59);
            this._radioButtonDUE.Name = "_radioButtonDUE";
            this._radioButtonDUE.Size = new System.Drawing.Size(48, 17);
            this._radioButtonDUE.TabIndex = 9;
            this._radioButtonDUE.Text = "DUE";
            this._radioButtonDUE.UseVisualStyleBackColor = true;
            // 
            // _radioButtonDads
            // 
            this._radioButtonDads.Location = new System.Drawing.Point(206, 16);
            this._radioButtonDads.Name = "_radioButtonDads";
            this._radioButtonDads.Size = new System.Drawing.Size(72, 24);
            this._radioButtonDads.TabIndex = 7;
            this._radioButtonDads.Text = "DADS-U";
            // 
            // _radioButtonTdfc
            // 
            this._radioButtonTdfc.Location = new System.Drawing.Point(8, 35);
            this._radioButtonTdfc.Name = "_radioButtonTdfc";
            this._radioButtonTdfc.Size = new System.Drawing.Size(64, 24);
            this._radioButtonTdfc.TabIndex = 6;
            this._radioButtonTdfc.Text = "TDFC";
            // 
            // _radioButtonDucs
            // 
            this._radioButtonDucs.Checked = true;
            this._radioButtonDucs.Location = new System.Drawing.Point(105, 16);
            this._radioButtonDucs.Name = "_radioButtonDucs";
            this._radioButtonDucs.Size = new System.Drawing.Size(64, 24);
            this._radioButtonDucs.TabIndex = 4;
            this._radioButtonDucs.TabStop = true;
            this._radioButtonDucs.Text = "DUCS";
            // 
            // _radioButtonTva
            // 
            this._radioButtonTva.Location = new System.Drawing.Point(8, 16);
            this._radioButtonTva.Name = "_radioButtonTva";
            this._radioButtonTva.Size = new System.Drawing.Size(64, 24);
            this._radioButtonTva.TabIndex = 3;
            this._radioButtonTva.Text = "TVA";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(406, 19);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(119, 17);
            this.checkBox1.TabIndex = 34;
            this.checkBox1.Text = "Sans transformation";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // _radioButtonSagePilote
            // 
            this._radioButtonSagePilote.Checked = true;
            this._radioButtonSagePilote.Location = new System.Drawing.Point(5, 14);
            this._radioButtonSagePilote.Name = "_radioButtonSagePilote";
            this._radioButtonSagePilote.Size = new System.Drawing.Size(131, 17);
            this._radioButtonSagePilote.TabIndex = 6;
            this._radioButtonSagePilote.TabStop = true;
            this._radioButtonSagePilote.Text = "Sage Pilote";
            // 
            // _groupProduct
            // 
            this._groupProduct.Controls.Add(this._radioButtonSagePilote);
            this._groupProduct.Controls.Add(this._radioButtonCielDirectDeclaration);
            this._groupProduct.Location = new System.Drawing.Point(400, 42);
            this._groupProduct.Name = "_groupProduct";
            this._groupProduct.Size = new System.Drawing.Size(152, 52);
            this._groupProduct.TabIndex = 33;
            this._groupProduct.TabStop = false;
            this._groupProduct.Text = "Product";
            // 
            // _radioButtonCielDirectDeclaration
            // 
            this._radioButtonCielDirectDeclaration.Location = new System.Drawing.Point(5, 31);
            this._radioButtonCielDirectDeclaration.Name = "_radioButtonCielDirectDeclaration";
            this._radioButtonCielDirectDeclaration.Size = new System.Drawing.Size(134, 15);
            this._radioButtonCielDirectDeclaration.TabIndex = 5;
            this._radioButtonCielDirectDeclaration.Text = "Ciel DirectDéclaration";
            // 
            // _btnSend
            // 
            this._btnSend.Location = new System.Drawing.Point(477, 133);
            this._btnSend.Name = "_btnSend";
            this._btnSend.Size = new System.Drawing.Size(75, 23);
            this._btnSend.TabIndex = 35;
            this._btnSend.Text = "Envoyer";
            this._btnSend.UseVisualStyleBackColor = true;
            this._btnSend.Click += new System.EventHandler(this._btnSend_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 133);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 36;
            this.label1.Text = "Itération";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(73, 130);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 37;
            // 
            // _labelDeclaration
            // 
            this._labelDeclaration.AutoSize = true;
            this._labelDeclaration.Location = new System.Drawing.Point(182, 133);
            this._labelDeclaration.Name = "_labelDeclaration";
            this._labelDeclaration.Size = new System.Drawing.Size(183, 13);
            this._labelDeclaration.TabIndex = 38;
            this._labelDeclaration.Text = "Nombre de déclarations Envoyées : /";
            // 
            // _textBox2
            // 
            this._textBox2.Location = new System.Drawing.Point(137, 161);
            this._textBox2.Name = "_textBox2";
            this._textBox2.Size = new System.Drawing.Size(327, 20);
            this._textBox2.TabIndex = 39;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(13, 154);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 27);
            this.label2.TabIndex = 40;
            this.label2.Text = "Id declaration(rib retour) OutputFile (TDFC)";
            // 
            // checkTest
            // 
            this.checkTest.AutoSize = true;
            this.checkTest.Location = new System.Drawing.Point(406, 100);
            this.checkTest.Name = "checkTest";
            this.checkTest.Size = new System.Drawing.Size(47, 17);
            this.checkTest.TabIndex = 41;
            this.checkTest.Text = "Test";
            this.checkTest.UseVisualStyleBackColor = true;
            // 
            // UserControlDeclaratif
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkTest);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._textBox2);
            this.Controls.Add(this._labelDeclaration);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._btnSend);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this._groupProduct);
            this.Controls.Add(this._groupBoxService);
            this.Name = "UserControlDeclaratif";
            this.Size = new System.Drawing.Size(580, 223);
            this._groupBoxService.ResumeLayout(false);
            this._groupBoxService.PerformLayout();
            this._groupProduct.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
