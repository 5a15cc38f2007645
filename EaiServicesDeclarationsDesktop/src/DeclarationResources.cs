/*
 * Loads three icon lists from this component's embedded resources and exposes them through
 * read-only properties. InitializeComponent creates each list under one private container, fills
 * it from a serialized image stream, and names only some entries by key.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Eai.Services.Declarations.Desktop
{
    internal class DeclarationResources : System.ComponentModel.Component
    {
        private System.Windows.Forms.ImageList _smallImageList;
        private System.Windows.Forms.ImageList _largeImageList;
        private System.Windows.Forms.ImageList _portalImageList;
        /// <summary>
        /// Owns the three image lists, since each ImageList is constructed with this container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Adding the component to the container lets the container dispose it.
        /// </summary>
        public DeclarationResources(System.ComponentModel.IContainer container) 
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Builds the lists without adding this component to any outer container.
        /// </summary>
        public DeclarationResources()
        {
            InitializeComponent(); 
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclarationResources));
            this._smallImageList = new System.Windows.Forms.ImageList(this.components);
            this._largeImageList = new System.Windows.Forms.ImageList(this.components);
            this._portalImageList = new System.Windows.Forms.ImageList(this.components);
            this._smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_smallImageList.ImageStream")));
            this._smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._smallImageList.Images.SetKeyName(0, "Grp declarations.png");
            this._smallImageList.Images.SetKeyName(1, "Déclarations.png");
            this._smallImageList.Images.SetKeyName(2, "");
            this._smallImageList.Images.SetKeyName(3, "");
            this._smallImageList.Images.SetKeyName(4, "");
            this._smallImageList.Images.SetKeyName(5, "");
            this._smallImageList.Images.SetKeyName(6, "");
            this._smallImageList.Images.SetKeyName(7, "");
            this._smallImageList.Images.SetKeyName(8, "");
            this._smallImageList.Images.SetKeyName(9, "");
            this._smallImageList.Images.SetKeyName(10, "");
            this._smallImageList.Images.SetKeyName(11, "");
            this._smallImageList.Images.SetKeyName(12, "IconeDue.png");
            this._smallImageList.Images.SetKeyName(13, "Dna16.png");
            this._smallImageList.Images.SetKeyName(14, "Ijs16.png");
            this._smallImageList.Images.SetKeyName(15, "Assurances16.png");
            this._smallImageList.Images.SetKeyName(16, "iban.png");
            // 
            // _largeImageList
            // 
            this._largeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_largeImageList.ImageStream")));
            this._largeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._largeImageList.Images.SetKeyName(0, "");
            this._largeImageList.Images.SetKeyName(1, "");
            this._largeImageList.Images.SetKeyName(2, "");
            this._largeImageList.Images.SetKeyName(3, "");
            this._largeImageList.Images.SetKeyName(4, "");
            this._largeImageList.Images.SetKeyName(5, "");
            this._largeImageList.Images.SetKeyName(6, "");
            this._largeImageList.Images.SetKeyName(7, "");
            this._largeImageList.Images.SetKeyName(8, "");
            this._largeImageList.Images.SetKeyName(9, "");
            this._largeImageList.Images.SetKeyName(10, "iconedue.png");
            this._largeImageList.Images.SetKeyName(11, "Dna32.png");
            this._largeImageList.Images.SetKeyName(12, "Ijs32.png");
            this._largeImageList.Images.SetKeyName(13, "Assurances32.png");
            this._largeImageList.Images.SetKeyName(14, "iban.png");
            // 
            // _portalImageList
            // 
            this._portalImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_portalImageList.ImageStream")));
            this._portalImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._portalImageList.Images.SetKeyName(0, "");
            this._portalImageList.Images.SetKeyName(1, "");
        }
        #endregion

        /// <summary>
        /// Images are looked up by position. The small and large lists hold different counts (17
        /// and 15), so one index does not pick the same icon in both lists.
        /// </summary>
        public ImageList SmallImageList { get { return _smallImageList; } }
        public ImageList LargeImageList { get { return _largeImageList; } }
        /// <summary>
        /// Both of its entries have empty keys, so they can be reached only by index.
        /// </summary>
        public ImageList PortalImageList { get { return _portalImageList; } }
    }
}
