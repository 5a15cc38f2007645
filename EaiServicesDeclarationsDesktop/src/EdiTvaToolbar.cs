/*
 * Builds a toolbar with three bar items, save, refresh and reset, whose icons come from small and
 * large image lists read from embedded resources. The items are exposed read-only so the hosting
 * code can use them, and disposing the component releases the image lists.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	///    Composant contenant la toolbar ted_tva.
	/// </summary>
	internal class EdiTvaToolbar : System.ComponentModel.Component
	{
        #region Attributs
		private System.ComponentModel.IContainer components;
		private Syncfusion.Windows.Forms.Tools.XPMenus.XPToolBar mToolbar;
		private System.Windows.Forms.ImageList mPictureLarge;
		private System.Windows.Forms.ImageList mPictureSmall;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem mSave;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem mRefresh;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem mReset;
        #endregion Attributs
		internal EdiTvaToolbar()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Adding this component to the given container makes that container dispose it along with
		/// its other components.
		/// </summary>
		internal EdiTvaToolbar(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
        }
        #region Propriétés
		public Syncfusion.Windows.Forms.Tools.XPMenus.BarItem BSave
		{
			get{return mSave;}
		}

		public Syncfusion.Windows.Forms.Tools.XPMenus.BarItem BRefresh
		{
			get{return mRefresh;}
		}

		public Syncfusion.Windows.Forms.Tools.XPMenus.BarItem BReset
		{
			get{return mReset;}
		}
        #endregion Propriétés

        #region Méthodes
		protected override void Dispose(bool disposing)
		{
			// Only the two image lists were created with the components container, so this
			// releases them; the toolbar and its items are not in it.
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EdiTvaToolbar));
            this.mToolbar = new Syncfusion.Windows.Forms.Tools.XPMenus.XPToolBar();
			this.mSave = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.mPictureSmall = new System.Windows.Forms.ImageList(this.components);
			this.mPictureLarge = new System.Windows.Forms.ImageList(this.components);
			this.mRefresh = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.mReset = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.mToolbar.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.mSave,
            this.mRefresh,
            this.mReset});
            this.mToolbar.Location = new System.Drawing.Point(0, 0);
            this.mToolbar.Name = "mToolbar";
            this.mToolbar.Size = new System.Drawing.Size(100, 28);
            this.mToolbar.TabIndex = 0;

			this.mSave.CategoryIndex = -1;
			this.mSave.ID = "1";
			this.mSave.ImageIndex = 0;
			this.mSave.ImageList = this.mPictureSmall;
			this.mSave.LargeImageList = this.mPictureLarge;
			this.mPictureSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mPictureSmall.ImageStream")));
			this.mPictureSmall.TransparentColor = System.Drawing.Color.Fuchsia;
			this.mPictureSmall.Images.SetKeyName(0, "save16.bmp");
			this.mPictureSmall.Images.SetKeyName(1, "compute16.bmp");
			this.mPictureSmall.Images.SetKeyName(2, "refresh16.bmp");
			this.mPictureLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mPictureLarge.ImageStream")));
			this.mPictureLarge.TransparentColor = System.Drawing.Color.Fuchsia;
			this.mPictureLarge.Images.SetKeyName(0, "save32.bmp");
			this.mPictureLarge.Images.SetKeyName(1, "compute32.bmp");
			this.mPictureLarge.Images.SetKeyName(2, "refresh32.bmp");
			this.mRefresh.CategoryIndex = -1;
			this.mRefresh.ID = "2";
			this.mRefresh.ImageIndex = 1;
			this.mRefresh.ImageList = this.mPictureSmall;
			this.mRefresh.LargeImageList = this.mPictureLarge;
			this.mReset.CategoryIndex = -1;
			this.mReset.ID = "3";
			this.mReset.ImageIndex = 2;
			this.mReset.ImageList = this.mPictureSmall;
			this.mReset.LargeImageList = this.mPictureLarge;
		}
        #endregion Méthodes
    }
}
