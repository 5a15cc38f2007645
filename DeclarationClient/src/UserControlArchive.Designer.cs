namespace DeclarationClient
{
    partial class UserControlArchive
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._btnArchive = new System.Windows.Forms.RadioButton();
            this._brtnSend = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._btnArchive);
            this.groupBox1.Location = new System.Drawing.Point(3, 14);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(397, 63);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Archives";
            // 
            // _btnArchive
            // 
            this._btnArchive.AutoSize = true;
            this._btnArchive.Location = new System.Drawing.Point(8, 20);
            this._btnArchive.Name = "_btnArchive";
            this._btnArchive.Size = new System.Drawing.Size(66, 17);
            this._btnArchive.TabIndex = 10;
            this._btnArchive.TabStop = true;
            this._btnArchive.Text = "Archives";
            this._btnArchive.UseVisualStyleBackColor = true;
            // 
            // _brtnSend
            // 
            this._brtnSend.Location = new System.Drawing.Point(325, 83);
            this._brtnSend.Name = "_brtnSend";
            this._brtnSend.Size = new System.Drawing.Size(75, 23);
            this._brtnSend.TabIndex = 9;
            this._brtnSend.Text = "Envoyer";
            this._brtnSend.UseVisualStyleBackColor = true;
            this._brtnSend.Click += new System.EventHandler(this._brtnSend_Click);
            // 
            // UserControlArchive
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._brtnSend);
            this.Controls.Add(this.groupBox1);
            this.Name = "UserControlArchive";
            this.Size = new System.Drawing.Size(420, 110);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton _btnArchive;
        private System.Windows.Forms.Button _brtnSend;
    }
}
