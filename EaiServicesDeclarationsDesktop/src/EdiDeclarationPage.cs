/*
 * Builds the page's docked layout: a declarations grid with a bottom button bar, above a
 * send-details grid.
 */
namespace Eai.Services.Declarations.Desktop
{
	internal partial class EdiDeclarationPage : global::Eai.Shell.Desktop.Main.EaiGridPage
	{
		/// <summary>
		/// BeginInit/SuspendLayout calls bracket all setup, so layout is applied once at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::Eai.Services.Declarations.Desktop.EdiDeclarationPage));
			global::Janus.Windows.GridEX.GridEXLayout grid_DesignTimeLayout = new global::Janus.Windows.GridEX.GridEXLayout();
			this._iconsGridSmall
				= new global::System.Windows.Forms.ImageList(this.components);
			this.uiPanelManager1 = new global::Janus.Windows.UI.Dock.UIPanelManager(this.components);
			this.uiPanel0 = new global::Janus.Windows.UI.Dock.UIPanelGroup();
			this.uiPanel4 = new global::Janus.Windows.UI.Dock.UIPanelGroup();
			this.uiPanel6 = new global::Janus.Windows.UI.Dock.UIPanel();
			this.uiPanel6Container = new global::Janus.Windows.UI.Dock.UIPanelInnerContainer();
			this._gridEXFollowUp = new global::Janus.Windows.GridEX.GridEX();
			this._panelButtons = new global::System.Windows.Forms.Panel();
			this._buttonSentDeclaration = new global::Janus.Windows.EditControls.UIButton();
			this._buttonImport = new global::Janus.Windows.EditControls.UIButton();
			this._btnBilan = new global::Janus.Windows.EditControls.UIButton();
			this._buttonEdit = new global::Janus.Windows.EditControls.UIButton();
			this._buttonUpdateDeclarationStatus = new global::Janus.Windows.EditControls.UIButton();
			this._btnApercu = new global::Janus.Windows.EditControls.UIButton();
			this._buttonSave = new global::Janus.Windows.EditControls.UIButton();
			this._btnRemboursement = new global::Janus.Windows.EditControls.UIButton();
			this._btnShowAed = new global::Janus.Windows.EditControls.UIButton();
			this.uiPanel5 = new global::Janus.Windows.UI.Dock.UIPanel();
			this.uiPanel5Container = new global::Janus.Windows.UI.Dock.UIPanelInnerContainer();
			this._gridEXStatus = new global::Janus.Windows.GridEX.GridEX();
			this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
			this.uiPanel2 = new global::Janus.Windows.UI.Dock.UIPanel();
			this.uiPanel2Container = new global::Janus.Windows.UI.Dock.UIPanelInnerContainer();
			this.uiPanel3 = new global::Janus.Windows.UI.Dock.UIPanel();
			this.flowLayout1 = new global::Syncfusion.Windows.Forms.Tools.FlowLayout(this.components);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel0)).BeginInit();
			this.uiPanel0.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel4)).BeginInit();
			this.uiPanel4.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel6)).BeginInit();
			this.uiPanel6.SuspendLayout();
			this.uiPanel6Container.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this._gridEXFollowUp)).BeginInit();
			this._panelButtons.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel5)).BeginInit();
			this.uiPanel5.SuspendLayout();
			this.uiPanel5Container.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this._gridEXStatus)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel2)).BeginInit();
			this.uiPanel2.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel3)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.flowLayout1)).BeginInit();
			this.SuspendLayout();
			//
			// _iconsGridSmall
			//
			this._iconsGridSmall.ImageStream
				= ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("_iconsGridSmall.ImageStream")));
			this._iconsGridSmall.TransparentColor = global::System.Drawing.Color.Transparent;
			this._iconsGridSmall.Images.SetKeyName(0, "");
			this._iconsGridSmall.Images.SetKeyName(1, "flux_envoye.png");
			this._iconsGridSmall.Images.SetKeyName(2, "attente_grille.png");
			this._iconsGridSmall.Images.SetKeyName(3, "attente_grille.png");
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
			// uiPanelManager1
			//
			this.uiPanelManager1.ContainerControl = this;
			this.uiPanelManager1.PanelPadding.Bottom = 0;
			this.uiPanelManager1.PanelPadding.Left = 0;
			this.uiPanelManager1.PanelPadding.Right = 0;
			this.uiPanelManager1.PanelPadding.Top = 0;
			this.uiPanelManager1.SplitterSize = 2;
			//
			// uiPanel0
			// 
			this.uiPanel0.Id = new global::System.Guid("ba9501ff-0d18-4e0e-8ed0-b4df34bfb10e");
			this.uiPanel0.StaticGroup = true;
			this.uiPanel4.Id = new global::System.Guid("c8041624-87b7-473b-a37c-26c97a44ea63");
			this.uiPanel4.StaticGroup = true;
			this.uiPanel6.Id = new global::System.Guid("2f62b0ed-7d10-4185-8865-74a425d0428d");
			this.uiPanel4.Panels.Add(this.uiPanel6);
			this.uiPanel0.Panels.Add(this.uiPanel4);
			this.uiPanel5.Id = new global::System.Guid("0b8c9a92-e9d8-430d-b4ef-f92f270323d1");
			this.uiPanel0.Panels.Add(this.uiPanel5);
			this.uiPanelManager1.Panels.Add(this.uiPanel0);
			//
			// Dock panel settings
			//
			this.uiPanelManager1.BeginPanelInfo();
			this.uiPanelManager1.AddDockPanelInfo(new global::System.Guid("ba9501ff-0d18-4e0e-8ed0-b4df34bfb10e"), global::Janus.Windows.UI.Dock.PanelGroupStyle.Default, global::Janus.Windows.UI.Dock.PanelDockStyle.Fill, true, new global::System.Drawing.Size(736, 523), true);
			this.uiPanelManager1.AddDockPanelInfo(new global::System.Guid("c8041624-87b7-473b-a37c-26c97a44ea63"), new global::System.Guid("ba9501ff-0d18-4e0e-8ed0-b4df34bfb10e"), global::Janus.Windows.UI.Dock.PanelGroupStyle.Default, true, 354, true);
			this.uiPanelManager1.AddDockPanelInfo(new global::System.Guid("2f62b0ed-7d10-4185-8865-74a425d0428d"), new global::System.Guid("c8041624-87b7-473b-a37c-26c97a44ea63"), 172, true);
			this.uiPanelManager1.AddDockPanelInfo(new global::System.Guid("0b8c9a92-e9d8-430d-b4ef-f92f270323d1"), new global::System.Guid("ba9501ff-0d18-4e0e-8ed0-b4df34bfb10e"), 159, true);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("ba9501ff-0d18-4e0e-8ed0-b4df34bfb10e"), global::Janus.Windows.UI.Dock.PanelGroupStyle.Default, true, new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("faf414b7-6b37-4797-aca3-8005921c45b4"), new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("6f1725ca-a7a4-462a-9568-8c0b3b48f1c5"), new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("0b8c9a92-e9d8-430d-b4ef-f92f270323d1"), new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("c8041624-87b7-473b-a37c-26c97a44ea63"), global::Janus.Windows.UI.Dock.PanelGroupStyle.Default, true, new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("2f62b0ed-7d10-4185-8865-74a425d0428d"), new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.AddFloatingPanelInfo(new global::System.Guid("623084cf-d2ed-4443-9a2c-52b2627ad9c7"), new global::System.Drawing.Point(-1, -1), new global::System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.EndPanelInfo();
			//
			// uiPanel0.Container
			//
			this.uiPanel0.BorderCaption = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.BorderPanel = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.CaptionVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.Location = new global::System.Drawing.Point(0, 0);
			this.uiPanel0.Margin = new global::System.Windows.Forms.Padding(0);
			this.uiPanel0.Name = "uiPanel0";
			this.uiPanel0.Size = new global::System.Drawing.Size(736, 523);
			this.uiPanel0.TabIndex = 4;
			this.uiPanel0.Text = "Panel 0";
			//
			// uiPanel4.Container
			//
			this.uiPanel4.CaptionVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel4.CloseButtonVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel4.Location = new global::System.Drawing.Point(0, 0);
			this.uiPanel4.Name = "uiPanel4";
			this.uiPanel4.ShowOutlookNavigatorConfigureMenu = false;
			this.uiPanel4.Size = new global::System.Drawing.Size(736, 360);
			this.uiPanel4.TabIndex = 4;
			this.uiPanel4.Text = "Panel 4";
			//
			// uiPanel6.Container
			//
			this.uiPanel6.AllowPanelDrag = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel6.AllowPanelDrop = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel6.AllowResize = global::Janus.Windows.UI.InheritableBoolean.True;
			this.uiPanel6.AutoHideButtonVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel6.CaptionVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel6.CloseButtonVisible = global::Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel6.InnerAreaStyle = global::Janus.Windows.UI.Dock.PanelInnerAreaStyle.ControlWhite;
			this.uiPanel6.InnerContainer = this.uiPanel6Container;
			this.uiPanel6.Location = new global::System.Drawing.Point(0, 0);
			this.uiPanel6.Name = "uiPanel6";
			this.uiPanel6.Size = new global::System.Drawing.Size(736, 360);
			this.uiPanel6.TabIndex = 4;
			this.uiPanel6.Text = "Déclarations";
			//
			// uiPanel6.InnerContainer Controls
			// 
			this.uiPanel6Container.Controls.Add(this._gridEXFollowUp);
			this.uiPanel6Container.Controls.Add(this._panelButtons);
			this.uiPanel6Container.Location = new global::System.Drawing.Point(1, 1);
			this.uiPanel6Container.Margin = new global::System.Windows.Forms.Padding(0);
			this.uiPanel6Container.Name = "uiPanel6Container";
			this.uiPanel6Container.Size = new global::System.Drawing.Size(734, 358);
			this.uiPanel6Container.TabIndex = 0;
			// 
			// _gridEXFollowUp
			// 
			this._gridEXFollowUp.AllowCardSizing = false;
			this._gridEXFollowUp.AllowDelete = global::Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXFollowUp.AllowDrop = true;
			this._gridEXFollowUp.AllowRemoveColumns = global::Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXFollowUp.BorderStyle = global::Janus.Windows.GridEX.BorderStyle.None;
			this._gridEXFollowUp.BuiltInTextsData = resources.GetString("_gridEXFollowUp.BuiltInTextsData");
			this._gridEXFollowUp.CellToolTip = global::Janus.Windows.GridEX.CellToolTip.NoAutoPopUp;
			this._gridEXFollowUp.CenterSingleCard = false;
			this._gridEXFollowUp.Cursor = global::System.Windows.Forms.Cursors.Default;
			grid_DesignTimeLayout.LayoutString = resources.GetString("_gridEXFollowUp_DesignTimeLayout.LayoutString");
			this._gridEXFollowUp.DesignTimeLayout = grid_DesignTimeLayout;
			this._gridEXFollowUp.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this._gridEXFollowUp.EditorsControlStyle.ButtonAppearance = global::Janus.Windows.GridEX.ButtonAppearance.Button;
			this._gridEXFollowUp.ExpandableCards = false;
			this._gridEXFollowUp.FilterMode = global::Janus.Windows.GridEX.FilterMode.Automatic;
			this._gridEXFollowUp.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._gridEXFollowUp.GridLines = global::Janus.Windows.GridEX.GridLines.Horizontal;
			this._gridEXFollowUp.GridLineStyle = global::Janus.Windows.GridEX.GridLineStyle.Dotted;
			this._gridEXFollowUp.GroupMode = global::Janus.Windows.GridEX.GroupMode.Collapsed;
			this._gridEXFollowUp.HasEditorsControlStyle = true;
			this._gridEXFollowUp.HideColumnsWhenGrouped = global::Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXFollowUp.ImageList = this._iconsGridSmall;
			this._gridEXFollowUp.Location = new global::System.Drawing.Point(0, 0);
			this._gridEXFollowUp.Margin = new global::System.Windows.Forms.Padding(0);
			this._gridEXFollowUp.Name = "_gridEXFollowUp";
			this._gridEXFollowUp.RecordNavigator = true;
			this._gridEXFollowUp.RepeatHeaders = global::Janus.Windows.GridEX.InheritableBoolean.False;
			this._gridEXFollowUp.SelectionMode = global::Janus.Windows.GridEX.SelectionMode.MultipleSelection;
			this._gridEXFollowUp.Size = new global::System.Drawing.Size(734, 324);
			this._gridEXFollowUp.TabIndex = 15;
			this._gridEXFollowUp.TableSpacing = 5;
			this._gridEXFollowUp.TreeLines = false;
			this._gridEXFollowUp.WatermarkImage.ImageAlign = global::System.Drawing.ContentAlignment.TopRight;
			// 
			// _panelButtons
			// 
			this._panelButtons.BackColor = global::System.Drawing.Color.Transparent;
			this._panelButtons.Controls.Add(this._buttonSentDeclaration);
			this._panelButtons.Controls.Add(this._buttonImport);
			this._panelButtons.Controls.Add(this._btnBilan);
			this._panelButtons.Controls.Add(this._buttonEdit);
			this._panelButtons.Controls.Add(this._buttonUpdateDeclarationStatus);
			this._panelButtons.Controls.Add(this._btnApercu);
			this._panelButtons.Controls.Add(this._buttonSave);
			this._panelButtons.Controls.Add(this._btnRemboursement);
			this._panelButtons.Controls.Add(this._btnShowAed);
			this._panelButtons.Dock = global::System.Windows.Forms.DockStyle.Bottom;
			this._panelButtons.Location = new global::System.Drawing.Point(0, 324);
			this._panelButtons.Name = "_panelButtons";
			this._panelButtons.Size = new global::System.Drawing.Size(734, 34);
			this._panelButtons.TabIndex = 14;
			// 
			// _buttonSentDeclaration
			// 
			this._buttonSentDeclaration.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonSentDeclaration.ButtonStyle = global::Janus.Windows.EditControls.ButtonStyle.Button;
			this._buttonSentDeclaration.HighlightActiveButton = false;
			this._buttonSentDeclaration.Location = new global::System.Drawing.Point(43, 6);
			this._buttonSentDeclaration.Name = "_buttonSentDeclaration";
			this._buttonSentDeclaration.ShowFocusRectangle = false;
			this._buttonSentDeclaration.Size = new global::System.Drawing.Size(69, 23);
			this._buttonSentDeclaration.TabIndex = 21;
			this._buttonSentDeclaration.Text = "Envoyer";
			this._buttonSentDeclaration.Click += new global::System.EventHandler(this._buttonSentDeclaration_Click);
			// 
			// _buttonImport
			// 
			this._buttonImport.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonImport.HighlightActiveButton = false;
			this._buttonImport.Location = new global::System.Drawing.Point(117, 6);
			this._buttonImport.Name = "_buttonImport";
			this._buttonImport.ShowFocusRectangle = false;
			this._buttonImport.Size = new global::System.Drawing.Size(69, 23);
			this._buttonImport.TabIndex = 20;
			this._buttonImport.Text = "Importer";
			this._buttonImport.Click += new global::System.EventHandler(this._buttonImport_Click);
			// 
			// _btnBilan
			// 
			this._btnBilan.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._btnBilan.HighlightActiveButton = false;
			this._btnBilan.Location = new global::System.Drawing.Point(191, 6);
			this._btnBilan.Name = "_btnBilan";
			this._btnBilan.ShowFocusRectangle = false;
			this._btnBilan.Size = new global::System.Drawing.Size(91, 23);
			this._btnBilan.TabIndex = 15;
			this._btnBilan.Text = "Bilan de retour";
			this._btnBilan.Click += new global::System.EventHandler(this._btnBilan_Click);
			// 
			// _buttonEdit
			// 
			this._buttonEdit.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonEdit.HighlightActiveButton = false;
			this._buttonEdit.Location = new global::System.Drawing.Point(287, 6);
			this._buttonEdit.Name = "_buttonEdit";
			this._buttonEdit.ShowFocusRectangle = false;
			this._buttonEdit.Size = new global::System.Drawing.Size(69, 23);
			this._buttonEdit.TabIndex = 18;
			this._buttonEdit.Text = "Editer";
			this._buttonEdit.Click += new global::System.EventHandler(this._buttonEdit_Click);
			// 
			// _buttonUpdateDeclarationStatus
			// 
			this._buttonUpdateDeclarationStatus.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonUpdateDeclarationStatus.HighlightActiveButton = false;
			this._buttonUpdateDeclarationStatus.Location = new global::System.Drawing.Point(361, 6);
			this._buttonUpdateDeclarationStatus.Name = "_buttonUpdateDeclarationStatus";
			this._buttonUpdateDeclarationStatus.ShowFocusRectangle = false;
			this._buttonUpdateDeclarationStatus.Size = new global::System.Drawing.Size(87, 23);
			this._buttonUpdateDeclarationStatus.TabIndex = 17;
			this._buttonUpdateDeclarationStatus.Text = "Tout actualiser";
			this._buttonUpdateDeclarationStatus.Click += new global::System.EventHandler(this._buttonUpdate_Click);
			// 
			// _btnApercu
			// 
			this._btnApercu.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._btnApercu.HighlightActiveButton = false;
			this._btnApercu.Location = new global::System.Drawing.Point(453, 6);
			this._btnApercu.Name = "_btnApercu";
			this._btnApercu.ShowFocusRectangle = false;
			this._btnApercu.Size = new global::System.Drawing.Size(69, 23);
			this._btnApercu.TabIndex = 16;
			this._btnApercu.Text = "Aperçu";
			this._btnApercu.Click += new global::System.EventHandler(this._btnApercu_Click);
			// 
			// _buttonSave
			// 
			this._buttonSave.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._buttonSave.HighlightActiveButton = false;
			this._buttonSave.Location = new global::System.Drawing.Point(527, 6);
			this._buttonSave.Name = "_buttonSave";
			this._buttonSave.ShowFocusRectangle = false;
			this._buttonSave.Size = new global::System.Drawing.Size(69, 23);
			this._buttonSave.TabIndex = 19;
			this._buttonSave.Text = "Exporter";
			this._buttonSave.Click += new global::System.EventHandler(this._buttonSave_Click);
			// 
			// _btnRemboursement
			// 
			this._btnRemboursement.Location = new global::System.Drawing.Point(601, 6);
			this._btnRemboursement.Name = "_btnRemboursement";
			this._btnRemboursement.Size = new global::System.Drawing.Size(89, 23);
			this._btnRemboursement.TabIndex = 22;
			this._btnRemboursement.Text = "Remboursement";
			this._btnRemboursement.Click += new global::System.EventHandler(this._btnRemboursement_Click);
			// 
			// _btnShowAed
			// 
			this._btnShowAed.Appearance = global::Janus.Windows.UI.Appearance.FlatBorderless;
			this._btnShowAed.HighlightActiveButton = false;
			this._btnShowAed.Location = new global::System.Drawing.Point(321, 34);
			this._btnShowAed.Name = "_btnShowAed";
			this._btnShowAed.ShowFocusRectangle = false;
			this._btnShowAed.Size = new global::System.Drawing.Size(91, 23);
			this._btnShowAed.TabIndex = 15;
			this._btnShowAed.Text = "Attestations AER";
			this._btnShowAed.Click += new global::System.EventHandler(this._btnShowAed_Click);
			// 
			// uiPanel5
			//
			this.uiPanel5.CaptionVisible = global::Janus.Windows.UI.InheritableBoolean.True;
			this.uiPanel5.InnerContainer = this.uiPanel5Container;
			this.uiPanel5.Location = new global::System.Drawing.Point(0, 362);
			this.uiPanel5.Margin = new global::System.Windows.Forms.Padding(0);
			this.uiPanel5.Name = "uiPanel5";
			this.uiPanel5.Size = new global::System.Drawing.Size(736, 161);
			this.uiPanel5.TabIndex = 4;
			this.uiPanel5.Text = "Détails de l\'envoi";
			//
			// uiPanel5.Container
			//
			this.uiPanel5Container.Controls.Add(this._gridEXStatus);
			this.uiPanel5Container.Location = new global::System.Drawing.Point(1, 23);
			this.uiPanel5Container.Margin = new global::System.Windows.Forms.Padding(0);
			this.uiPanel5Container.Name = "uiPanel5Container";
			this.uiPanel5Container.Size = new global::System.Drawing.Size(734, 137);
			this.uiPanel5Container.TabIndex = 0;
			// 
			// _gridEXStatus
			// 
			this._gridEXStatus.BorderStyle = global::Janus.Windows.GridEX.BorderStyle.None;
			this._gridEXStatus.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><RecordNavigator>Enregi" +
				"strement:|De</RecordNavigator></LocalizableData>";
			this._gridEXStatus.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this._gridEXStatus.GridLines = global::Janus.Windows.GridEX.GridLines.Horizontal;
			this._gridEXStatus.GridLineStyle = global::Janus.Windows.GridEX.GridLineStyle.Dotted;
			this._gridEXStatus.Location = new global::System.Drawing.Point(0, 0);
			this._gridEXStatus.Margin = new global::System.Windows.Forms.Padding(0);
			this._gridEXStatus.Name = "_gridEXStatus";
			this._gridEXStatus.RecordNavigator = true;
			this._gridEXStatus.Size = new global::System.Drawing.Size(734, 137);
			this._gridEXStatus.TabIndex = 1;
			//
			// imageList1
			//
			this.imageList1.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "Stat_Blue.png");
			this.imageList1.Images.SetKeyName(2, "Stat_orange.png");
			this.imageList1.Images.SetKeyName(3, "Stat_orange.png");
			this.imageList1.Images.SetKeyName(4, "Stat_green.png");
			this.imageList1.Images.SetKeyName(5, "Stat_red.png");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			this.imageList1.Images.SetKeyName(8, "");
			this.imageList1.Images.SetKeyName(9, "dads_OK.png");
			this.imageList1.Images.SetKeyName(10, "Stat_BlueOrange.png");
			this.imageList1.Images.SetKeyName(11, "directDéclaration.bmp");
			//
			// uiPanel2
			//
			this.uiPanel2.InnerContainer = this.uiPanel2Container;
			this.uiPanel2.Location = new global::System.Drawing.Point(0, 22);
			this.uiPanel2.Name = "uiPanel2";
			this.uiPanel2.Size = new global::System.Drawing.Size(208, 246);
			this.uiPanel2.TabIndex = 4;
			this.uiPanel2.Text = "Panel 2";
			//
			// uiPanel2.Container
			//
			this.uiPanel2Container.Location = new global::System.Drawing.Point(0, 0);
			this.uiPanel2Container.Name = "uiPanel2Container";
			this.uiPanel2Container.Size = new global::System.Drawing.Size(208, 246);
			this.uiPanel2Container.TabIndex = 0;
			//
			// uiPanel3
			//
			this.uiPanel3.BorderPanelColor = global::System.Drawing.Color.White;
			this.uiPanel3.InnerAreaStyle = global::Janus.Windows.UI.Dock.PanelInnerAreaStyle.ControlWhite;
			this.uiPanel3.Location = new global::System.Drawing.Point(0, 272);
			this.uiPanel3.Name = "uiPanel3";
			this.uiPanel3.Size = new global::System.Drawing.Size(208, 245);
			this.uiPanel3.TabIndex = 4;
			this.uiPanel3.Text = "Panel 3";
			//
			// flowLayout1
			// 
			this.flowLayout1.ContainerControl = this._panelButtons;
			this.flowLayout1.TopMargin = 6;
			//
			// EdiDeclarationPage
			// 
			this.Controls.Add(this.uiPanel0);
			this.Name = "EdiDeclarationPage";
			this.Size = new global::System.Drawing.Size(736, 523);
			this.Load += new global::System.EventHandler(this.EdiDeclarationPage_Load);
			this.Controls.SetChildIndex(this.uiPanel0, 0);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel0)).EndInit();
			this.uiPanel0.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel4)).EndInit();
			this.uiPanel4.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel6)).EndInit();
			this.uiPanel6.ResumeLayout(false);
			this.uiPanel6Container.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this._gridEXFollowUp)).EndInit();
			this._panelButtons.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel5)).EndInit();
			this.uiPanel5.ResumeLayout(false);
			this.uiPanel5Container.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this._gridEXStatus)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel2)).EndInit();
			this.uiPanel2.ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)(this.uiPanel3)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.flowLayout1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
