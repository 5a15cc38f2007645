using System.ComponentModel;
using System.Windows.Forms;

namespace DeclarationClient
{
    public partial class UserControlEbics
    {
        private IContainer components;
        private GroupBox _groupBoxService;
        private RadioButton radioButtonOrderPaie;
        private RadioButton _radioButtonBankOrder;
        private RadioButton _radioBanque;
        private Button _btnSend;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._groupBoxService = new System.Windows.Forms.GroupBox();
            this.radioButtonOrderPaie = new System.Windows.Forms.RadioButton();
            this._radioButtonBankOrder = new System.Windows.Forms.RadioButton();
            this._radioBanque = new System.Windows.Forms.RadioButton();
            this._btnSend = new System.Windows.Forms.Button();
            this._groupBoxService.SuspendLayout();
            this.SuspendLayout();
            // 
            // _groupBoxService
            // 
            this._groupBoxService.Controls.Add(this.radioButtonOrderPaie);
            this._groupBoxService.Controls.Add(this._radioButtonBankOrder);
            this._groupBoxService.Controls.Add(this._radioBanque);
            this._groupBoxService.Location = new System.Drawing.Point(18, 3);
            this._groupBoxService.Name = "_groupBoxService";
            this._groupBoxService.Size = new System.Drawing.Size(397, 107);
            this._groupBoxService.TabIndex = 8;
            this._groupBoxService.TabStop = false;
            this._groupBoxService.Text = "Type de déclaration";
            // 
            // radioButtonOrderPaie
            // 
            this.radioButtonOrderPaie.AutoSize = true;
            this.radioButtonOrderPaie.Location = new System.Drawing.Point(190, 19);
            this.radioButtonOrderPaie.Name = "radioButtonOrderPaie";
            this.radioButtonOrderPaie.Size = new System.Drawing.Size(101, 17);
            this.radioButtonOrderPaie.TabIndex = 19;
            this.radioButtonOrderPaie.TabStop = true;
            this.radioButtonOrderPaie.Text = "Bank ordre Paie";
            this.radioButtonOrderPaie.UseVisualStyleBackColor = true;
            // 
            // _radioButtonBankOrder
            // 
            this._radioButtonBankOrder.AutoSize = true;
            this._radioButtonBankOrder.Location = new System.Drawing.Point(107, 19);
            this._radioButtonBankOrder.Name = "_radioButtonBankOrder";
            this._radioButtonBankOrder.Size = new System.Drawing.Size(77, 17);
            this._radioButtonBankOrder.TabIndex = 15;
            this._radioButtonBankOrder.TabStop = true;
            this._radioButtonBankOrder.Text = "Bank ordre";
            this._radioButtonBankOrder.UseVisualStyleBackColor = true;
            // 
            // _radioBanque
            // 
            this._radioBanque.AutoSize = true;
            this._radioBanque.Location = new System.Drawing.Point(6, 19);
            this._radioBanque.Name = "_radioBanque";
            this._radioBanque.Size = new System.Drawing.Size(95, 17);
            this._radioBanque.TabIndex = 14;
            this._radioBanque.TabStop = true;
            this._radioBanque.Text = "Bank definition";
            this._radioBanque.UseVisualStyleBackColor = true;
            // 
            // _btnSend
            // 
            this._btnSend.Location = new System.Drawing.Point(340, 116);
            this._btnSend.Name = "_btnSend";
            this._btnSend.Size = new System.Drawing.Size(75, 23);
            this._btnSend.TabIndex = 9;
            this._btnSend.Text = "Envoyer";
            this._btnSend.UseVisualStyleBackColor = true;
            this._btnSend.Click += new System.EventHandler(this._btnSend_Click);
            // 
            // UserControlEbics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnSend);
            this.Controls.Add(this._groupBoxService);
            this.Name = "UserControlEbics";
            this.Size = new System.Drawing.Size(442, 150);
            this._groupBoxService.ResumeLayout(false);
            this._groupBoxService.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
