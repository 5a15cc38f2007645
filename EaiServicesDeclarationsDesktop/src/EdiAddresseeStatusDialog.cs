/*
 * Shows a declaration's status history in a read-only grid, each row given a status icon, and lets
 * the user sort, group and hide columns from a right-click menu on the column headers. The
 * constructor applies the saved grid layout, shows the columns for the declaration's type and then
 * binds the status rows. Right-clicking a header stores that column in _colDropDown, and the menu
 * handlers act on it. On closing, the grid layout is saved under the name "AddresseeStatus" and
 * the window size is saved to the application settings, and both are read back the next time the
 * dialog is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Eai.Services.Declarations.Model;
using Eai.Services.Declarations.Model.Declaration;

using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Main.Serialization;

using Janus.Windows.UI.Dock;
using Janus.Windows.GridEX;

using Syncfusion.Windows.Forms.Tools.XPMenus;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms;

using Eai.Shell.Desktop.Main;
using Eai.Services.Declarations.Protocol;
using Valdera.Kernel.Collections;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Summary description for EdiAddresseeStatusDialog.
	/// </summary>
	internal class EdiAddresseeStatusDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList _iconsGrid;
		private System.ComponentModel.IContainer components;
		private Eai.Services.Declarations.Desktop.EdiVatDesktopService _desktopService;
		private Eai.Services.Declarations.Model.Declaration.EdiDeclaration _declaration;
		private System.Windows.Forms.ImageList _iconsColumnHeader;
		private PopupMenusManager _popupMenusManager;
		private PopupMenu _popupMenuColumnHeader;
		private ParentBarItem parentBarItem1;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderHideField;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderFieldChooser;
		/// <summary>
		/// Held but not read by any code in this class.
		/// </summary>
		private Eai.Services.Declarations.Model.Declaration.IEdiDeclarationManager _declarationManager;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderAscending;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderDescending;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderGroupByThisField;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem _barItemColumnHeaderGroupByBox;
		private Janus.Windows.UI.Dock.UIPanel uiPanel0;
		private Janus.Windows.UI.Dock.UIPanelInnerContainer uiPanel0Container;
		private Janus.Windows.EditControls.UIButton _buttonClose;
		private Janus.Windows.UI.Dock.UIPanelManager uiPanelManager1;
		private System.Windows.Forms.Panel panel1;
		private Janus.Windows.GridEX.GridEX _gridEXStatusDetail;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Column under the last right-click on a header; set in _gridEXStatusDetail_MouseDown and
		/// used by every column-header menu handler.
		/// </summary>
		private Janus.Windows.GridEX.GridEXColumn _colDropDown;
		/// <summary>
		/// Saved grid configuration; null when LoadGridConfig finds none, in which case
		/// _saveGridContext creates one.
		/// </summary>
		private EaiGridConfig _gridConfig;
		private System.Windows.Forms.ImageList _iconsGridSmall;
		/// <summary>
		/// Default layout built from a resource; _loadConfiguration clones it into the grid each
		/// time the dialog is built.
		/// </summary>
		private Janus.Windows.GridEX.GridEXLayout _gridLayout;

		/// <summary>
		/// The fields are set before InitializeComponent, and the steps after it run in order:
		/// styling, then layout and saved config, then columns for the declaration type, then data
		/// binding.
		/// </summary>
		public EdiAddresseeStatusDialog(Eai.Services.Declarations.Desktop.EdiVatDesktopService desktopService, IEdiDeclarationManager declarationManager,
			EdiDeclaration declaration)
		{
			_desktopService = desktopService;
			_declaration = declaration;
			_declarationManager = declarationManager;
			_gridLayout = new GridEXLayout() { LayoutString = Eai.Services.Declarations.Desktop.Properties.Resources.gridLayout_status };

			InitializeComponent();

			Size = EaiApplicationSettings.AddresseeStatusSize;

			_init();
			_loadConfiguration();
			// Runs after the saved config is applied, so the visibility rules for the declaration
			// type take the last word over it.
			EdiDeclarationPage.SetVisibleColumnsByType(_gridEXStatusDetail.RootTable, _declaration.Type, null, true);
			_fillGrid();
		}

		private void _init()
		{
			// Shares the main form's visual style manager so the button, panels and grid match the
			// rest of the shell; this needs the controls that InitializeComponent creates.
			EaiMainForm mainForm = _desktopService.DesktopManager.MainForm;
			_buttonClose.VisualStyleManager = mainForm.VisualStyleManager;
			uiPanelManager1.VisualStyleManager = mainForm.VisualStyleManager;
			GridEX grd = _gridEXStatusDetail;
			grd.VisualStyleManager = mainForm.VisualStyleManager;
			grd.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
			grd.ColumnAutoResize = false;
			grd.ColumnAutoSizeMode = Janus.Windows.GridEX.ColumnAutoSizeMode.DataWidthAndColumnHeader;
			grd.DefaultBackColorAlphaMode = Janus.Windows.GridEX.AlphaMode.UseAlpha;
			grd.DynamicFiltering = true;
			grd.FocusCellDisplayMode = Janus.Windows.GridEX.FocusCellDisplayMode.AlwaysVisible;
			grd.ThemedAreas = Janus.Windows.GridEX.ThemedArea.All;
			grd.EmptyRows = true;
			grd.SelectedFormatStyle.Alpha = 200;
			grd.SelectedFormatStyle.BackColorAlphaMode = Janus.Windows.GridEX.AlphaMode.Opaque;
		}

		private void _fillGrid()
		{
			// Binds the declaration's StatusDetails as a VallaraList; each row then reaches
			// _gridEXStatusDetail_FormattingRow as an EdiStatusDetail.
			VallaraList<EdiStatusDetail> statuses = _declaration.StatusDetails.MakeWriteable();

			// On remplit la grille :
			_gridEXStatusDetail.SetDataBinding(statuses, "");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur Windows Form

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EdiAddresseeStatusDialog));
			Janus.Windows.GridEX.GridEXLayout _gridEXStatusDetail_DesignTimeLayout = new Janus.Windows.GridEX.GridEXLayout();
			this._iconsGrid = new System.Windows.Forms.ImageList(this.components);
			this._iconsColumnHeader = new System.Windows.Forms.ImageList(this.components);
			this._popupMenusManager = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenusManager(this.components);
			this._popupMenuColumnHeader = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
			this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this._barItemColumnHeaderAscending = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this._barItemColumnHeaderDescending = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this._barItemColumnHeaderGroupByThisField = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this._barItemColumnHeaderGroupByBox = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this._barItemColumnHeaderHideField = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this._barItemColumnHeaderFieldChooser = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.uiPanelManager1 = new Janus.Windows.UI.Dock.UIPanelManager(this.components);
			this.uiPanel0 = new Janus.Windows.UI.Dock.UIPanel();
			this.uiPanel0Container = new Janus.Windows.UI.Dock.UIPanelInnerContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this._gridEXStatusDetail = new Janus.Windows.GridEX.GridEX();
			this._iconsGridSmall = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this._buttonClose = new Janus.Windows.EditControls.UIButton();
			((System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.uiPanel0)).BeginInit();
			this.uiPanel0.SuspendLayout();
			this.uiPanel0Container.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._gridEXStatusDetail)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _iconsGrid
			// 
			this._iconsGrid.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this._iconsGrid.ImageSize = new System.Drawing.Size(16, 16);
			this._iconsGrid.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _iconsColumnHeader
			// 
			this._iconsColumnHeader.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_iconsColumnHeader.ImageStream")));
			this._iconsColumnHeader.TransparentColor = System.Drawing.Color.Transparent;
			this._iconsColumnHeader.Images.SetKeyName(0, "");
			this._iconsColumnHeader.Images.SetKeyName(1, "");
			this._iconsColumnHeader.Images.SetKeyName(2, "");
			this._iconsColumnHeader.Images.SetKeyName(3, "");
			this._iconsColumnHeader.Images.SetKeyName(4, "");
			// 
			// _popupMenusManager
			// 
			this._popupMenusManager.ParentForm = this;
			// 
			// _popupMenuColumnHeader
			// 
			this._popupMenuColumnHeader.ParentBarItem = this.parentBarItem1;
			// 
			// parentBarItem1
			// 
			this.parentBarItem1.ImageList = this._iconsColumnHeader;
			this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
																										this._barItemColumnHeaderAscending,
																										this._barItemColumnHeaderDescending,
																										this._barItemColumnHeaderGroupByThisField,
																										this._barItemColumnHeaderGroupByBox,
																										this._barItemColumnHeaderHideField,
																										this._barItemColumnHeaderFieldChooser});
			this.parentBarItem1.LargeImageList = this._iconsColumnHeader;
			this.parentBarItem1.SeparatorIndices.AddRange(new int[] {
																		2,
																		4});
			// 
			// _barItemColumnHeaderAscending
			// 
			this._barItemColumnHeaderAscending.ID = "&Tri croissant";
			this._barItemColumnHeaderAscending.ImageIndex = 0;
			this._barItemColumnHeaderAscending.ImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderAscending.LargeImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderAscending.Text = "&Tri croissant";
			this._barItemColumnHeaderAscending.Click += new System.EventHandler(this._barItemColumnHeaderAscending_Click);
			// 
			// _barItemColumnHeaderDescending
			// 
			this._barItemColumnHeaderDescending.ID = "T&ri décroissant";
			this._barItemColumnHeaderDescending.ImageIndex = 1;
			this._barItemColumnHeaderDescending.ImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderDescending.LargeImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderDescending.Text = "T&ri décroissant";
			this._barItemColumnHeaderDescending.Click += new System.EventHandler(this._barItemColumnHeaderDescending_Click);
			// 
			// _barItemColumnHeaderGroupByThisField
			// 
			this._barItemColumnHeaderGroupByThisField.ID = "R&egrouper par ce champ";
			this._barItemColumnHeaderGroupByThisField.ImageIndex = 2;
			this._barItemColumnHeaderGroupByThisField.ImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderGroupByThisField.LargeImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderGroupByThisField.Text = "R&egrouper par ce champ";
			this._barItemColumnHeaderGroupByThisField.Click += new System.EventHandler(this._barItemColumnHeaderGroupByThisField_Click);
			// 
			// _barItemColumnHeaderGroupByBox
			// 
			this._barItemColumnHeaderGroupByBox.ID = "&Boîte de regroupement";
			this._barItemColumnHeaderGroupByBox.ImageIndex = 3;
			this._barItemColumnHeaderGroupByBox.ImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderGroupByBox.LargeImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderGroupByBox.Text = "&Boîte de regroupement";
			this._barItemColumnHeaderGroupByBox.Click += new System.EventHandler(this._barItemColumnHeaderGroupByBox_Click);
			// 
			// _barItemColumnHeaderHideField
			// 
			this._barItemColumnHeaderHideField.ID = "&Supprimer la colonne";
			this._barItemColumnHeaderHideField.Text = "&Supprimer la colonne";
			this._barItemColumnHeaderHideField.Click += new System.EventHandler(this._barItemColumnHeaderHideField_Click);
			// 
			// _barItemColumnHeaderFieldChooser
			// 
			this._barItemColumnHeaderFieldChooser.ID = "Sé&lecteur de champs";
			this._barItemColumnHeaderFieldChooser.ImageIndex = 4;
			this._barItemColumnHeaderFieldChooser.ImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderFieldChooser.LargeImageList = this._iconsColumnHeader;
			this._barItemColumnHeaderFieldChooser.Text = "Sé&lecteur de champs";
			this._barItemColumnHeaderFieldChooser.Click += new System.EventHandler(this._barItemColumnHeaderFieldChooser_Click);
			// 
			// uiPanelManager1
			// 
			this.uiPanelManager1.ContainerControl = this;
			uiPanel0.Id = new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace");
			this.uiPanelManager1.Panels.Add(this.uiPanel0);
			this.uiPanelManager1.BeginPanelInfo();
			this.uiPanelManager1.AddDockPanelInfo(new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace"), Janus.Windows.UI.Dock.PanelDockStyle.Left, new System.Drawing.Size(617, 261), true);
			this.uiPanelManager1.AddFloatingPanelInfo(new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace"), new System.Drawing.Point(-1, -1), new System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.EndPanelInfo();
			// 
			// uiPanel0
			// 
			this.uiPanel0.BorderPanel = Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.CaptionVisible = Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.InnerContainer = this.uiPanel0Container;
			this.uiPanel0.Location = new System.Drawing.Point(3, 3);
			this.uiPanel0.Name = "uiPanel0";
			this.uiPanel0.Size = new System.Drawing.Size(617, 261);
			this.uiPanel0.TabIndex = 4;
			this.uiPanel0.Text = "Panel 0";
			// 
			// uiPanel0Container
			// 
			this.uiPanel0Container.Controls.Add(this.panel1);
			this.uiPanel0Container.Controls.Add(this.panel2);
			this.uiPanel0Container.Location = new System.Drawing.Point(0, 0);
			this.uiPanel0Container.Name = "uiPanel0Container";
			this.uiPanel0Container.Size = new System.Drawing.Size(617, 261);
			this.uiPanel0Container.TabIndex = 0;
			this.uiPanel0Container.Text = "²";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Controls.Add(this._gridEXStatusDetail);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(617, 227);
			this.panel1.TabIndex = 5;
			// 
			// _gridEXStatusDetail
			// 
			this._gridEXStatusDetail.AllowDrop = true;
			this._gridEXStatusDetail.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
			this._gridEXStatusDetail.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><GroupByBoxInfo>Faite" +
				"s glisser ici l\'en-tête d\'une colonne pour regrouper par cette colonne.</GroupByBoxInfo></LocalizableData>";
			_gridEXStatusDetail_DesignTimeLayout.LayoutString = resources.GetString("_gridEXStatusDetail_DesignTimeLayout.LayoutString");
			this._gridEXStatusDetail.DesignTimeLayout = _gridEXStatusDetail_DesignTimeLayout;
			this._gridEXStatusDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this._gridEXStatusDetail.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Default;
			this._gridEXStatusDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._gridEXStatusDetail.GroupByBoxVisible = false;
			this._gridEXStatusDetail.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXStatusDetail.ImageList = this._iconsGridSmall;
			this._gridEXStatusDetail.Location = new System.Drawing.Point(0, 0);
			this._gridEXStatusDetail.Name = "_gridEXStatusDetail";
			this._gridEXStatusDetail.Size = new System.Drawing.Size(617, 227);
			this._gridEXStatusDetail.TabIndex = 0;
			this._gridEXStatusDetail.FormattingRow += new Janus.Windows.GridEX.RowLoadEventHandler(this._gridEXStatusDetail_FormattingRow);
			this._gridEXStatusDetail.GroupsChanging += new Janus.Windows.GridEX.GroupsChangingEventHandler(this._gridGroupsChanging);
			this._gridEXStatusDetail.MouseDown += new System.Windows.Forms.MouseEventHandler(this._gridEXStatusDetail_MouseDown);
			this._gridEXStatusDetail.MouseUp += new System.Windows.Forms.MouseEventHandler(this._gridEXStatusDetail_MouseUp);
			// 
			// _iconsGridSmall
			// 
			this._iconsGridSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_iconsGridSmall.ImageStream")));
			this._iconsGridSmall.TransparentColor = System.Drawing.Color.Transparent;
			this._iconsGridSmall.Images.SetKeyName(0, "");
			this._iconsGridSmall.Images.SetKeyName(1, "flux_envoye.png");
			this._iconsGridSmall.Images.SetKeyName(2, "Stat_BlueOrange.png");
			this._iconsGridSmall.Images.SetKeyName(3, "flux_en_traitement.png");
			this._iconsGridSmall.Images.SetKeyName(4, "flux_accepte.png");
			this._iconsGridSmall.Images.SetKeyName(5, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(6, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(7, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(8, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(9, "flux_accepte.png");
			this._iconsGridSmall.Images.SetKeyName(10, "Stat_BlueOrange.png");
			this._iconsGridSmall.Images.SetKeyName(11, "encoursavecacceptation.png");
			this._iconsGridSmall.Images.SetKeyName(12, "clotureapresremise_grille.png");
			this._iconsGridSmall.Images.SetKeyName(13, "partiellementrejetee_grille.png");
			this._iconsGridSmall.Images.SetKeyName(14, "encoursavecrejet_grille.png");
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.Controls.Add(this._buttonClose);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 227);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(617, 34);
			this.panel2.TabIndex = 4;
			// 
			// _buttonClose
			// 
			this._buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonClose.Appearance = Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonClose.HighlightActiveButton = false;
			this._buttonClose.Location = new System.Drawing.Point(528, 6);
			this._buttonClose.Name = "_buttonClose";
			this._buttonClose.Size = new System.Drawing.Size(80, 23);
			this._buttonClose.TabIndex = 2;
			this._buttonClose.Text = "Fermer";
			this._buttonClose.Click += new System.EventHandler(this._buttonClose_Click);
			// 
			// EdiAddresseeStatusDialog
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._buttonClose;
			this.ClientSize = new System.Drawing.Size(623, 267);
			this.Controls.Add(this.uiPanel0);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EdiAddresseeStatusDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Détail de l\'envoi";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EdiAddresseeStatusDialog_Closing);
			((System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.uiPanel0)).EndInit();
			this.uiPanel0.ResumeLayout(false);
			this.uiPanel0Container.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._gridEXStatusDetail)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Picks the row's icon from _iconsGridSmall by testing the status in a fixed order where
		/// the first match wins, with 0 when nothing matches. For example, a portal status gets 4
		/// if IsFinalStatus is true and 3 if not, while ReceivedBySBM gets 1 whatever the other
		/// flags say.
		/// </summary>
		private void _gridEXStatusDetail_FormattingRow(object sender, RowLoadEventArgs e)
		{
			if (e.Row.RowType == RowType.Record)
			{
				GridEXCell statusCell = e.Row.Cells["Status"];
				EdiStatusDetail detail = e.Row.DataRow as EdiStatusDetail;
				// Rows with no status value keep their default icon.
				if (statusCell.Value == null)
				{
					// Uniquement les boutons. Pas d'infos
					return;
				}

				// Gestion du statut final
				GridEXCell cell = e.Row.Cells["IsFinalStatus"];
				// Read from the cell here, but the last branch tests detail.IsFinalStatus.
				bool isFinalStatus = (bool)cell.Value;

				DeclarationBizlogStatusEnum status = (DeclarationBizlogStatusEnum)statusCell.Value;

				int imediIconIndex = 0;
				// These two statuses are tested before the portal and error flags, so those flags
				// cannot change their icon.
				if (status == DeclarationBizlogStatusEnum.ReceivedBySBM)
				{
					imediIconIndex = 1;
				}
				else if (status == DeclarationBizlogStatusEnum.RejectedBySage)
				{
					imediIconIndex = 5;
				}
				else if (detail.IsEdiPortalStatus)
				{
					if (isFinalStatus)
						imediIconIndex = 4;
					else
						imediIconIndex = 3;
				}
				else if (detail.IsErrorStatus)
				{
					imediIconIndex = 5;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.PartlyRejected)
				{
					//Terminé avec refus partiel
					imediIconIndex = 13;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.NonConformantData)
				{
					//Terminé avec rejet
					imediIconIndex = 5;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.PostedThenClosed)
				{
					//Terminé succès annexe acceptée
					imediIconIndex = 12;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.InProgressWithErrors)
				{
					//EnCoursAvecRejet
					imediIconIndex = 14;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.InProgressWithAcceptance)
				{
					// Index 11 is keyed "encoursavecacceptation.png" in _iconsGridSmall; 12, 13
					// and 14 likewise match the key names set in InitializeComponent.
					imediIconIndex = 11;
				}
				else if (detail.IsFinalStatus)
				{
					imediIconIndex = 4;
				}

				// MAJ Cell Icon
				e.Row.Cells["Icon"].ImageIndex = imediIconIndex;
			}

		}

		/// <summary>
		/// Only adding a group is checked; removing a group always goes ahead.
		/// </summary>
		private void _gridGroupsChanging(object sender, GroupsChangingEventArgs e)
		{
			if (e.Action == GroupChangeAction.Add)
			{
				GridEXGroup group = e.Group;
				GridEXColumn col = group.Column;
				GridEXTable table = col.Table;

				// Ne pas grouper si une seule colonne restante
				if (!_checkVisibleColumns(table))
				{
					// The grid hides grouped columns, so grouping the only countable column left
					// would leave none shown.
					e.Cancel = true;
					return;
				}

				foreach (GridEXGroup oldGroup in table.Groups)
				{
					// Grouping a column that already has a group is cancelled, so a column is
					// never grouped twice.
					if (oldGroup.Column.Key.Equals(group.Column.Key))
					{
						e.Cancel = true;
						return;
					}
				}
			}
		}

		#region Menucontext

		// When the user right-clicks the column header, show the menu with options
		private void _gridEXStatusDetail_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				GridEX grd = (GridEX)sender;
				if (grd.HitTest(e.X, e.Y) == GridArea.ColumnHeader)
				{
					// Stored for the menu handlers; a right-click on a header spot that has no
					// column leaves the menu unattached.
					_colDropDown = grd.ColumnFromPoint(e.X, e.Y);
					if (_colDropDown == null)
					{
						return;
					}
					if (_colDropDown.IsGrouped)
					{
						_barItemColumnHeaderGroupByThisField.Text = EaiShellDesktopBaseStrings.NotGroupByThisFieldText;
					}
					else
					{
						_barItemColumnHeaderGroupByThisField.Text = EaiShellDesktopBaseStrings.GroupByThisFieldText;
					}

					// Columns that cannot be sorted also have grouping and hiding turned off; the
					// group-box item stays on.
					if (_colDropDown.AllowSort)
					{
						_barItemColumnHeaderAscending.Enabled = true;
						_barItemColumnHeaderDescending.Enabled = true;
						_barItemColumnHeaderGroupByThisField.Enabled = true;
						_barItemColumnHeaderHideField.Enabled = true;
						// The checkmarks follow the column's current sort order, so the Click
						// handlers can toggle them.
						_barItemColumnHeaderAscending.Checked =
							(_colDropDown.SortOrder == Janus.Windows.GridEX.SortOrder.Ascending);
						_barItemColumnHeaderDescending.Checked =
							(_colDropDown.SortOrder == Janus.Windows.GridEX.SortOrder.Descending);
					}
					else
					{
						_barItemColumnHeaderAscending.Enabled = false;
						_barItemColumnHeaderDescending.Enabled = false;
						_barItemColumnHeaderGroupByThisField.Enabled = false;
						_barItemColumnHeaderHideField.Enabled = false;
					}
					_barItemColumnHeaderGroupByBox.Checked = grd.GroupByBoxVisible;

					_popupMenusManager.SetXPContextMenu(grd, _popupMenuColumnHeader);
				}
			}
		}

		private void _gridEXStatusDetail_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				GridEX grd = (GridEX)sender;
				if (grd.HitTest(e.X, e.Y) == GridArea.ColumnHeader)
				{
					// Raises the popup's BeforePopup step by hand when a right-click on a header
					// is released.
					_popupMenuColumnHeader.ParentBarItem.OnBeforePopup(new CancelEventArgs(false));
				}
			}
		}

		private void _buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Counts the columns the user could still see and remove: those with a non-empty caption,
		/// a key other than "SBMId", AllowRemove not False, and Visible set. It returns false for 0
		/// or 1; for example, two such columns give true.
		/// </summary>
		private static bool _checkVisibleColumns(GridEXTable table)
		{
			// Initialisation du compteur de colonnes visibles

			int visibleColumnsNumber = 0;

            // Recherche des colonnes visibles et non supprimables
            foreach (GridEXColumn col in table.Columns)
			{
				string sKey = col.Key;
				string sCaption = col.Caption;

				if ((sCaption.Length > 0) && (!sKey.Equals("SBMId")) && (col.AllowRemove != InheritableBoolean.False)
					&& col.Visible)
				{
					visibleColumnsNumber++;
				}
			}
			if (visibleColumnsNumber <= 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The checkmark is flipped first and decides the action. When checked, a sorted column's
		/// key is set to ascending, a grouped one has its group sorted, and any other column gets a
		/// new sort key. When unchecked, the sort key is removed only if it was ascending.
		/// </summary>
		private void _barItemColumnHeaderAscending_Click(object sender, System.EventArgs e)
		{
			_barItemColumnHeaderAscending.Checked = !_barItemColumnHeaderAscending.Checked;
			if (_barItemColumnHeaderAscending.Checked)
			{
				if (_colDropDown.IsSorted)
				{
					_colDropDown.SortKey.SortOrder = Janus.Windows.GridEX.SortOrder.Ascending;
				}
				else
				{
					if (_colDropDown.IsGrouped)
					{
						_colDropDown.Group.SortOrder = Janus.Windows.GridEX.SortOrder.Ascending;
					}
					else
					{
						_colDropDown.Table.SortKeys.Add(
							new GridEXSortKey(_colDropDown, Janus.Windows.GridEX.SortOrder.Ascending));
					}
				}
			}
			else if (_colDropDown.IsSorted)
			{
				if (_colDropDown.SortKey.SortOrder == Janus.Windows.GridEX.SortOrder.Ascending)
				{
					_colDropDown.Table.SortKeys.Remove(_colDropDown.SortKey);
				}
			}
		}

		/// <summary>
		/// Same as the ascending handler, but for descending order.
		/// </summary>
		private void _barItemColumnHeaderDescending_Click(object sender, System.EventArgs e)
		{
			_barItemColumnHeaderDescending.Checked = !_barItemColumnHeaderDescending.Checked;
			if (_barItemColumnHeaderDescending.Checked)
			{
				if (_colDropDown.IsSorted)
				{
					_colDropDown.SortKey.SortOrder = Janus.Windows.GridEX.SortOrder.Descending;
				}
				else
				{
					if (_colDropDown.IsGrouped)
					{
						_colDropDown.Group.SortOrder = Janus.Windows.GridEX.SortOrder.Descending;
					}
					else
					{
						_colDropDown.Table.SortKeys.Add(
							new GridEXSortKey(_colDropDown, Janus.Windows.GridEX.SortOrder.Descending));
					}
				}
			}
			else if (_colDropDown.IsSorted)
			{
				if (_colDropDown.SortKey.SortOrder == Janus.Windows.GridEX.SortOrder.Descending)
				{
					_colDropDown.Table.SortKeys.Remove(_colDropDown.SortKey);
				}
			}
		}

		private void _barItemColumnHeaderFieldChooser_Click(object sender, System.EventArgs e)
		{
			GridEX gridEditActive = _gridEXStatusDetail;
			// Opens the field chooser over the main form for the grid's current table; the final
			// argument is passed as true.
			gridEditActive.ShowFieldChooser(_desktopService.DesktopManager.MainForm,
				EaiShellDesktopBaseStrings.FieldChooserTitle, gridEditActive.CurrentTable, true);
		}

		private void _barItemColumnHeaderGroupByBox_Click(object sender, System.EventArgs e)
		{
			// The checkmark and the group box visibility are each flipped here.
			_barItemColumnHeaderGroupByBox.Checked = !_barItemColumnHeaderGroupByBox.Checked;
			if (_gridEXStatusDetail.GroupByBoxVisible)
			{
				_gridEXStatusDetail.GroupByBoxVisible = false;
			}
			else
			{
				_gridEXStatusDetail.GroupByBoxVisible = true;
			}
		}

		/// <summary>
		/// Adds a group or removes the existing one, following the menu text set in MouseDown. An
		/// added group still passes through _gridGroupsChanging, which can cancel it.
		/// </summary>
		private void _barItemColumnHeaderGroupByThisField_Click(object sender, System.EventArgs e)
		{
			if (!_colDropDown.IsGrouped)
			{
				_colDropDown.Table.Groups.Add(new GridEXGroup(_colDropDown));
			}
			else
			{
				_colDropDown.Table.Groups.Remove(_colDropDown.Group);
			}
		}
		
		private void _barItemColumnHeaderHideField_Click(object sender, System.EventArgs e)
		{
			// Columns whose AllowRemove is False stay visible even though the menu item is
			// clicked.
			if (_colDropDown.AllowRemove != InheritableBoolean.False)
			{
				_colDropDown.Visible = false;
			}
		}
    #endregion
		
		/// <summary>
		/// Saves the grid and the window size; the constructor reads this size back through
		/// AddresseeStatusSize.
		/// </summary>
		private void EdiAddresseeStatusDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_saveGridContext();
			EaiApplicationSettings.AddresseeStatusSize = this.Size;
		}

		/// <summary>
		/// The root table key ends with the declaration type, so each type gets its own settings
		/// within the one "AddresseeStatus" config; it is set before UpdateGridConfig, as in
		/// _loadConfiguration.
		/// </summary>
		private void _saveGridContext()
		{
			// On met la clé à la fin pour l'avoir bien unique
			// On la passe une fois à la construction dans le loadConfiguration
			_gridEXStatusDetail.RootTable.Key = "StatusDetails" + _declaration.Type;

			if (_gridConfig == null)
			{
				_gridConfig = new EaiGridConfig() { Name = "AddresseeStatus" };
			}

			// On met à jour l'objet de configuration
			EaiSerializationTools.UpdateGridConfig(_gridEXStatusDetail, _gridConfig, true);//les métadonnées sont sauvegardées dans la grille). 

			// Set again after the update so the config is saved under the name that
			// _loadConfiguration looks up.
			_gridConfig.Name = "AddresseeStatus";

            EaiSerializationTools.SaveGridConfig(_gridConfig);
		}

		/// <summary>
		/// Starts from a clone of the resource layout, so the saved config is applied over a known
		/// base each time.
		/// </summary>
		private void _loadConfiguration()
		{
			_gridEXStatusDetail.DesignTimeLayout = _gridLayout.CloneLayout(true);

            _gridConfig = EaiSerializationTools.LoadGridConfig("AddresseeStatus");

			// On met la clé à la fin pour l'avoir bien unique
			_gridEXStatusDetail.RootTable.Key = "StatusDetails" + _declaration.Type;

			// With no saved config, the grid keeps the resource layout.
			if (_gridConfig != null)
			{
                EaiSerializationTools.LoadGridConfig(_gridEXStatusDetail, _gridConfig, true);             
			}

			// Moves to the first row when no row is current.
			if (_gridEXStatusDetail.Row < 0)
			{
				_gridEXStatusDetail.MoveFirst();
			}

			// pas de hiérarchie des colonnes
			// Force le comportement souhaité
			_gridEXStatusDetail.Hierarchical = false;
			// These settings come after the saved config is loaded, so no saved config can change
			// them.
			_gridEXStatusDetail.EmptyRows = true;
			_gridEXStatusDetail.ColumnAutoResize = false;
			_gridEXStatusDetail.GridLines = Janus.Windows.GridEX.GridLines.Horizontal;
			_gridEXStatusDetail.GridLineStyle = Janus.Windows.GridEX.GridLineStyle.Dotted;
			_gridEXStatusDetail.AllowRemoveColumns = InheritableBoolean.True;
			_gridEXStatusDetail.HideSelection = HideSelection.Highlight;
			_gridEXStatusDetail.FilterRowButtonStyle = FilterRowButtonStyle.ConditionOperatorDropDown;
			_gridEXStatusDetail.FilterRowUpdateMode = Janus.Windows.GridEX.FilterRowUpdateMode.WhenValueChanges;
			// Automatic filtering becomes manual; any other filter mode from the config is kept.
			if (_gridEXStatusDetail.FilterMode == Janus.Windows.GridEX.FilterMode.Automatic)
			{
				_gridEXStatusDetail.FilterMode = Janus.Windows.GridEX.FilterMode.Manual;
			}
		}

	}

}
