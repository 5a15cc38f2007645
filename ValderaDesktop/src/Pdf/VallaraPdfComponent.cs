/*
 * Hosts an ActiveX PDF viewer control, docked to fill, with its toolbar hidden at construction.
 * LoadFile passes the path straight to that viewer. In design mode the viewer is hidden and a gray
 * placeholder labelled "Pdf" is painted instead.
 */
using System.ComponentModel;
using System.Drawing;
using System.Threading;

namespace Valdera.Desktop.Pdf
{
	public class VallaraPdfComponent : System.Windows.Forms.UserControl
	{
		private AxAcroPDFLib.AxAcroPDF axAcroPDF1;
		private System.ComponentModel.IContainer components;
		
		public VallaraPdfComponent() : base() {
			InitializeComponent();
			axAcroPDF1.setShowToolbar(false);
		}

		public void LoadFile(string path) {
			axAcroPDF1.LoadFile(path);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
		}

		/// <summary>
		/// Design mode is read from Site, which is null outside a designer, so at run time painting
		/// is left entirely to the viewer.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			if(axAcroPDF1 != null) {
				if(this.Site != null) {
					if(this.Site.DesignMode) {
						if(axAcroPDF1.Visible)
							axAcroPDF1.Hide();
						int width =	this.Width;
						int height = this.Height;
						e.Graphics.FillRectangle(Brushes.Gray, 0, 0, width, height);
						e.Graphics.DrawString("Pdf", new Font("Arial", 24), Brushes.Black, width/3, height/2);
					}
				}
			}
			base.OnPaint(e);
		}
		
		protected override void Dispose( bool disposing ) 
		{
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VallaraPdfComponent));
			this.axAcroPDF1 = new AxAcroPDFLib.AxAcroPDF();
			((System.ComponentModel.ISupportInitialize)(this.axAcroPDF1)).BeginInit();
			this.SuspendLayout();
			System.Threading.Thread.CurrentThread.ApartmentState = System.Threading.ApartmentState.STA; 
			
			// 
			// axAcroPDF1
			// 
			this.axAcroPDF1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axAcroPDF1.Enabled = true;
			this.axAcroPDF1.Location = new System.Drawing.Point(0, 0);
			this.axAcroPDF1.Name = "axAcroPDF1";
			this.axAcroPDF1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAcroPDF1.OcxState")));
			this.axAcroPDF1.Size = new System.Drawing.Size(391, 376);
			this.axAcroPDF1.TabIndex = 0;
			this.axAcroPDF1.UseWaitCursor = true;
			// 
			// VallaraPdfComponent
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.axAcroPDF1);
			this.Name = "VallaraPdfComponent";
			this.Size = new System.Drawing.Size(391, 376);
			((System.ComponentModel.ISupportInitialize)(this.axAcroPDF1)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
