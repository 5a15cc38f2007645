/*
 * Builds and wires the declaration page: the constructor sets up managers, state collections, grid
 * layouts from embedded resources, event handlers, a version check of the installed PDF reader, a
 * print document and, when notifications are active, a background worker thread. The page holds
 * two grids, a follow-up grid and a status detail grid, and their Enter and Click handlers switch
 * the base class's current grid. The popup, double-click and TypeView code read that current grid.
 * Static status predicates classify declaration statuses and feed _computeImageIndex. The draw
 * handler paints the icon column from an index read out of each row. The tools menu and the table
 * popup both offer an insurance-contracts entry that sends an embedded XML request through a wait
 * dialog and opens the returned URL through the shell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Eai.Services.Declarations.Bizlog.Declaration;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Services;
using Eai.Shell.Model.Services;
using Eai.Shell.Winform;
using Janus.Windows.UI.CommandBars;
using Janus.Windows.GridEX;
using Janus.Windows.UI.Dock;
using Microsoft.Win32;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Core;
using System.Diagnostics;


namespace Eai.Services.Declarations.Desktop
{
    /// <summary>
    /// Déclaration EDI page.
    /// </summary>
    internal partial class EdiDeclarationPage : EaiGridPage
    {
        /// <summary>
        /// Cleared by the first VisibleChanged event, so _initHeight is applied to the panel only
        /// once and not on later show or hide toggles.
        /// </summary>
        private bool _bFirstVisible = true;

        /// <summary>
        /// Key of the icon column; OnGridDrawGridArea custom-paints only cells whose column has
        /// this key.
        /// </summary>
        private string _columnIcon = "Icon";

        private void EdiDeclarationPage_VisibleChanged(object sender, EventArgs e)
        {
            //adaptation de la hauteur des panels a la premiere visibilite
            if (_bFirstVisible)
            {
                // Only the first visibility change sets the height; later calls leave the panel
                // height as it is.
                uiPanel5.Height = _initHeight;
                _bFirstVisible = false;
            }
        }


        /// <summary>
        /// Adds a separator and the insurance-contracts command to the tools-menu commands returned
        /// by the base class. The command is created on the first call and kept in
        /// _showDadsuInscription, whose Visible state the table popup later copies.
        /// </summary>
        public override UICommand[] GetMenuOutilsCommands()
        {
            UICommand[] result = base.GetMenuOutilsCommands();

            if (_showDadsuInscription == null)
            {
                _showDadsuInscription = new UICommand("DadsuInscriptionWizard", "Contrats Assurances");
            }

            _showDadsuInscription.Click += new CommandEventHandler(_showDadsuInscription_Click);
      
            // Growing by two keeps the base commands in place and fills the last two slots. For
            // example, 5 base commands become 7, with the separator at index 5 and the command at
            // index 6.
            Array.Resize(ref result, result.Length + 2);
            result[result.Length - 2] = new UICommand("SEP_DADSU_INSC", "SEP_DADSU_INSC", CommandType.Separator);
            result[result.Length - 1] = _showDadsuInscription;

            return result;
        }

        /// <summary>
        /// Click handler shared by the tools-menu command and the table popup entry. It loads the
        /// request XML from embedded resources and passes it, with the declaration manager, to the
        /// wait dialog's Connect.
        /// </summary>
        private void _showDadsuInscription_Click(object sender, CommandEventArgs e)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(Properties.Resources.dadsuInscription);

            EaiWaitDADSUInscriptionDialog dialog = new EaiWaitDADSUInscriptionDialog();
            // Only an OK result is acted on. An error message takes precedence over a URL, so when
            // both are set only the error is shown and logged.
            if (dialog.Connect(xmlDocument, _declarationManager) == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dialog.ErrorMessage))
                {
                    VallaraAlert.Error("DADSU Inscription", string.Concat("Erreur d'interrogation du portail ", ServiceCapabilities.Instance.CompanyName, "\n", dialog.ErrorMessage));
                    VallaraLog.Debug(dialog.ErrorMessage);
                }
                else if (!string.IsNullOrEmpty(dialog.URL))
                {
                    // UseShellExecute lets the shell choose the program that opens the URL; the
                    // value is wrapped in double quotes so it is passed as a single file name.
                    ProcessStartInfo pi = new ProcessStartInfo();
                    pi.CreateNoWindow = false;
                    pi.UseShellExecute = true;
                    pi.WindowStyle = ProcessWindowStyle.Normal;
                    pi.FileName = "\"" + dialog.URL + "\"";
                    Process.Start(pi);
                }
            }
        }
        /// <summary>
        /// Before grid popup.
        /// </summary>
        protected override void OnBeforeGridPopup(UIContextMenu popup, GridEX grid, System.ComponentModel.CancelEventArgs e)
        {
            // The base class prepares the popup first; this override then adds or hides the
            // page-specific entries.
            base.OnBeforeGridPopup(popup, grid, e);

            if (popup == PopupMenuTable)
            {
                // The status detail grid gets no table popup at all; setting Cancel stops the menu
                // from opening.
                if (_currentGrid == _gridEXStatus) // cancel for detail grid
                {
                    e.Cancel = true;
                    return;
                }

                // The CSV import and export commands are created anew on each opening and added to
                // both the command manager and the popup. PopupMenuTable_Closed removes them
                // again, so each opening starts without them.
                if (DeclarationCapabilities.Instance.ImportCsv)
                {
                    _cmdPopupImportCsv = new UICommand("ImportCSV", "Importer une liste de RIB au format CSV ...");
                    _cmdPopupExportCsv = new UICommand("ExportCSV", "Exporter une liste IBAN + BIC au format CSV ...");

                    PopupMenuTable.CommandManager.Commands.Add(_cmdPopupImportCsv);
                    PopupMenuTable.CommandManager.Commands.Add(_cmdPopupExportCsv);

                    PopupMenuTable.Commands.AddRange(new UICommand[] { new UICommand("sep1", "sep1", CommandType.Separator), _cmdPopupImportCsv, _cmdPopupExportCsv });

                    // The two fields are reassigned to the last two entries of the popup
                    // collection, in the order they were appended, and the handlers and visibility
                    // below are set on those entries.
                    _cmdPopupExportCsv = PopupMenuTable.Commands[PopupMenuTable.Commands.Count - 1];
                    _cmdPopupImportCsv = PopupMenuTable.Commands[PopupMenuTable.Commands.Count - 2];

                    _cmdPopupImportCsv.Click += new CommandEventHandler(OnCommandClick);
                    _cmdPopupExportCsv.Click += new CommandEventHandler(OnCommandClick);

                    // The popup entries copy the visibility of the page's own CSV commands.
                    _cmdPopupExportCsv.Visible = _cmdExportCsv.Visible;
                    _cmdPopupImportCsv.Visible = _cmdImportCsv.Visible;
                }

                // The refund command is created and attached only on the first opening; later
                // openings only refresh its visibility from _cmdRemboursement.
                if (_cmdPopupRemboursement == null)
                {
                    _cmdPopupRemboursement = new UICommand("Remboursement3519", "Créer une demande de remboursement 3519");
                    if (!PopupMenuTable.CommandManager.Commands.Contains(_cmdPopupRemboursement))
                    {
                        PopupMenuTable.CommandManager.Commands.Add(_cmdPopupRemboursement);
                        PopupMenuTable.Commands.AddRange(new UICommand[] { new UICommand("sep1", "sep1", CommandType.Separator), _cmdPopupRemboursement });
                    }
                    _cmdPopupRemboursement.Click += new CommandEventHandler(OnCommandClick);

                }

                _cmdPopupRemboursement.Visible = _cmdRemboursement.Visible;
                
                // The insurance-contracts entry follows the same once-only pattern, and its click
                // runs the same handler as the tools-menu command.
                if (_cmdPopupDadsuInscription == null)
                {
                    _cmdPopupDadsuInscription = new UICommand("DadsuInscription", "Contrats Assurances");

                    if (!PopupMenuTable.CommandManager.Commands.Contains(_cmdPopupDadsuInscription))
                    {
                        PopupMenuTable.CommandManager.Commands.Add(_cmdPopupDadsuInscription);
                        PopupMenuTable.Commands.AddRange(new UICommand[] { new UICommand("sep1", "sep1", CommandType.Separator), _cmdPopupDadsuInscription });
                    }
                    _cmdPopupDadsuInscription.Click += new CommandEventHandler(_showDadsuInscription_Click);

                }
                  // Reads _showDadsuInscription, which GetMenuOutilsCommands creates, so that
                  // method must have run before this line; otherwise the field is null here.
                  _cmdPopupDadsuInscription.Visible = _showDadsuInscription.Visible;
 
            }
            else if (grid == _gridEXStatus) // detail tab
            {
                // The column-header menu is shared by both grids. The detail grid hides the
                // grouping commands, and any other grid shows them again.
                PopupMenuColumnHeader.Commands["GroupBy"].Visible = Janus.Windows.UI.InheritableBoolean.False;
                PopupMenuColumnHeader.Commands["ShowGroupBox"].Visible = Janus.Windows.UI.InheritableBoolean.False;
            }
            else
            {
                PopupMenuColumnHeader.Commands["GroupBy"].Visible = Janus.Windows.UI.InheritableBoolean.True;
                PopupMenuColumnHeader.Commands["ShowGroupBox"].Visible = Janus.Windows.UI.InheritableBoolean.True;
            }
        }

        /// <summary>
        /// Removes the first command in coll whose Key equals the key of cmdToRemove, so a
        /// different instance with the same key also matches. The break ends enumeration right
        /// after Remove. If no key matches, the collection is left unchanged.
        /// </summary>
        private void _removeCommand(UICommandCollection coll, UICommand cmdToRemove)
        {
            foreach (UICommand cmd in coll)
            {
                if (cmd.Key == cmdToRemove.Key)
                {
                    coll.Remove(cmd);
                    break;
                }
            }
        }

        /// <summary>
        /// Undoes the CSV additions made by OnBeforeGridPopup, in both the popup and its command
        /// manager. The export field is set only when the CSV capability is on, so it serves as the
        /// guard for both commands.
        /// </summary>
        private void PopupMenuTable_Closed(object sender, EventArgs e)
        {
            if (_cmdPopupExportCsv != null)
            {
                _removeCommand(PopupMenuTable.Commands, _cmdPopupExportCsv);
                _removeCommand(PopupMenuTable.Commands, _cmdPopupImportCsv);

                _removeCommand(PopupMenuTable.CommandManager.Commands, _cmdPopupExportCsv);
                _removeCommand(PopupMenuTable.CommandManager.Commands, _cmdPopupImportCsv);
            }
        }

        private void _gridEXStatus_Enter(object sender, EventArgs e)
        {
            // Focusing a grid makes it the base class's current grid, which the popup, click,
            // mouse-move and double-click handlers then read.
            base.CurrentGrid = _gridEXStatus;
        }

        private void _gridEXFollowUp_Enter(object sender, EventArgs e)
        {
            // Same switch for the follow-up grid, which is also the current grid by default after
            // construction.
            base.CurrentGrid = _gridEXFollowUp;
        }

        public EdiDeclarationPage()
        {
            // Runs only the designer initialization and leaves the managers, layouts and event
            // handlers that the other constructor sets up unassigned.
            InitializeComponent();
        }

        public EdiDeclarationPage(EdiVatDesktopService desktopService, IEdiMainManager mainManager)
            : base(desktopService)
        {
            InitializeComponent();

            // intiialize EDI services.
            _desktopService = desktopService;
            // Both managers come from the main manager. _sharedManager later receives the
            // notification thread through AddThreadToKill.
            _declarationManager = mainManager.DeclarationManager;

            _sharedManager = mainManager.EaiMainManager.SharedManager;

            // Starts with empty collections and file names, TypeDEB as the page type and a null
            // nature.
            _htExpands = new Hashtable();
            _htInitExpands = new Hashtable();
            _htGridConfigs = new Hashtable();
            _expandingRow = new ArrayList();
            _filterSaveFile = string.Empty;
            _purgeFile = string.Empty;
            _type = EdiDeclarationDeclarationTypeEnum.TypeDEB;
            _nature = null;

            _resources = new DeclarationResources();

            // Read once here; the draw, click and mouse-move handlers use this cached value.
            _hasInformationUrl = DeclarationCapabilities.Instance.HasInformationUrl();

            // The follow-up grid is current until the detail grid receives focus.
            base.CurrentGrid = _gridEXFollowUp;
            this.VisibleChanged += new EventHandler(EdiDeclarationPage_VisibleChanged);

            //set the VisualStyle for Panel
            uiPanelManager1.VisualStyleManager = MainForm.VisualStyleManager;

            // initialize grid objects
            _gridEXStatus.VisualStyleManager = MainForm.VisualStyleManager;
            _gridEXFollowUp.VisualStyleManager = MainForm.VisualStyleManager;

            // initialize buttons
            _buttonEdit.VisualStyleManager = MainForm.VisualStyleManager;
            _btnRemboursement.VisualStyleManager = MainForm.VisualStyleManager;
            _buttonImport.VisualStyleManager = MainForm.VisualStyleManager;
            _buttonSave.VisualStyleManager = MainForm.VisualStyleManager;
            _buttonSentDeclaration.VisualStyleManager = MainForm.VisualStyleManager;
            _btnBilan.VisualStyleManager = MainForm.VisualStyleManager;

            _btnApercu.VisualStyleManager = MainForm.VisualStyleManager;

            _buttonUpdateDeclarationStatus.VisualStyleManager = MainForm.VisualStyleManager;

            // The follow-up layout comes from an embedded layout string. A clone is kept in
            // _gridEXDefaultLayout, separate from the layout object assigned to the grid.
            GridEXLayout nl = new GridEXLayout();
            nl.LayoutString = Properties.Resources.gridlayout;
            _gridEXFollowUp.DesignTimeLayout = nl;
            _gridEXDefaultLayout = nl.CloneLayout(true);
            _gridEXDetailDefaultLayout = new GridEXLayout();
            _gridEXDetailDefaultLayout.LayoutString = Properties.Resources.gridLayout_status;

            _gridEXFollowUp.Hierarchical = false;
            _gridEXStatus.Hierarchical = false;

            _gridEXStatus.AllowRemoveColumns = InheritableBoolean.True;
            // The detail grid gets a clone of its own default layout and is bound to
            // _statusDataSource. It shares the follow-up grid's image list, so an icon index means
            // the same image in both grids.
            _gridEXStatus.DesignTimeLayout = _gridEXDetailDefaultLayout.CloneLayout(true);
            _gridEXStatus.SetDataBinding(_statusDataSource, null);
            _gridEXStatus.ImageList = _gridEXFollowUp.ImageList;

            // Configuration is loaded after both layouts are in place and before the event
            // handlers are attached.
            _loadConfiguration();

            // Only the follow-up grid gets the clear-filter handler; both grids share the filter,
            // row-formatting and custom-draw handlers.
            _gridEXFollowUp.Enter += new EventHandler(_gridEXFollowUp_Enter);
            _gridEXFollowUp.ClearFilterButtonClick += new ColumnActionEventHandler(OnGridClearButtonClick);
            _gridEXFollowUp.ApplyingFilter += new CancelEventHandler(OnGridApplyingFilter);
            _gridEXFollowUp.FormattingRow += new RowLoadEventHandler(OnGridFormattingRow);
            _gridEXFollowUp.DrawGridArea += new DrawGridAreaEventHandler(OnGridDrawGridArea);

            _gridEXStatus.Enter += new EventHandler(_gridEXStatus_Enter);
            _gridEXStatus.ApplyingFilter += new CancelEventHandler(OnGridApplyingFilter);
            _gridEXStatus.FormattingRow += new RowLoadEventHandler(OnGridFormattingRow);
            _gridEXStatus.DrawGridArea += new DrawGridAreaEventHandler(OnGridDrawGridArea);

            // Closing the table popup removes the CSV commands added when it opened.
            PopupMenuTable.Closed += new EventHandler(PopupMenuTable_Closed);
          
            // check Acrobat Reader version
            _isAcroOk = true;
            // The check fails when no version is found, when the major version is below 8, or when
            // it is exactly 8.0 with a build below 4. For example, 8.0.3 and 7.5 fail, while 8.0.4
            // and 8.1.0 pass. A failure logs a warning that shows the version or "none".
            FileVersionInfo acroFileVersionInfo = getAcroVersion();
            if (acroFileVersionInfo == null || acroFileVersionInfo.FileMajorPart < 8 || (acroFileVersionInfo.FileMajorPart == 8 && acroFileVersionInfo.FileMinorPart == 0 && acroFileVersionInfo.FileBuildPart < 4))
            {
                VallaraLog.Warning(Properties.Resources.WARNING_ACROBAT_TITLE, 
                    string.Format(Properties.Resources.WARNING_ACROBAT_MESG, (acroFileVersionInfo != null) ? acroFileVersionInfo.FileVersion : "none"));
                _isAcroOk = false;
            }
           
            // force page to remove temp files
            EaiGridPage.RemoveTempFiles();

            // The print document is bound to the follow-up grid.
            this._initPrintDocument(_gridEXFollowUp);
            this._verifyStateFromEdiStatusDetail();

            // The notification object is always created, but DoWork runs on its own thread only
            // when notifications are active. The thread is registered with the shared manager
            // before Start. Any exception is logged and construction continues without the thread.
            _notificationServer = new EdiNotificationServerObject();
            if (ServiceCapabilities.Instance.NotificationActive)
            {
                try
                {
                    _notificationThread = new Thread(this.DoWork);
                    _sharedManager.AddThreadToKill(_notificationThread);
                    _notificationThread.Start();
                }
                catch (Exception ex)
                {
                    VallaraLog.Exception(ex);
                }

            }
            // The edit button is shown only when the CERFA capability is usable.
            _buttonEdit.Visible = Shell.Model.Services.ServiceCapabilities.Instance.IsUsableCerfaTva;
        }

        /// <summary>
        /// Reads the reader's folder from the App Paths registry entry under the local machine hive
        /// and returns the version info of the executable in that folder. It returns null when the
        /// key is absent. Any exception, such as a missing Path value passed to Path.Combine or a
        /// missing file, is caught and also gives null.
        /// </summary>
        private FileVersionInfo getAcroVersion()
        {
            try
            {
                FileVersionInfo versionInfo = null;
                RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\AcroRd32.exe");
                if (rk != null)
                {
                    string value = (string)rk.GetValue("Path");
                    value = Path.Combine(value, "AcroRd32.exe");
                    versionInfo = FileVersionInfo.GetVersionInfo(value);
                }
                return versionInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Result of the constructor's reader check; it is also false when no reader was found.
        /// </summary>
        public bool IsAccrobatVersionOk
        {
            get { return _isAcroOk; }
        }

        /// <summary>
        /// Gets type declaration.
        /// </summary>
        public EdiDeclarationDeclarationTypeEnum TypePage
        {
            get { return _type; }
        }

        /// <summary>
        /// The setter calls the base setter once with each grid set as _currentGrid, the detail
        /// grid first and then the follow-up grid. It then restores the previous current grid and
        /// reformats columns, detail columns and rows.
        /// </summary>
        public override EaiGridTypeView TypeView
        {
            get
            {
                return base.TypeView;
            }
            set
            {
                GridEX oldGrid = _currentGrid;
                _currentGrid = this._gridEXStatus;
                base.TypeView = value;
                _currentGrid = this._gridEXFollowUp;
                base.TypeView = value;
                // Restoring the grid keeps the temporary swaps hidden from the handlers that read
                // _currentGrid.
                _currentGrid = oldGrid;
                this._formatColumns();
                this._formatColumnsDetails();
                this._formatRows();

            }
        }

        /// <summary>
        /// Gets image ressource for page.
        /// </summary>
        public override Image ImageRessource
        {
          // Second image of the page's small image list.
          get { return _resources.SmallImageList.Images[1]; }
        }

        /// <summary>
        /// Gets count configuration pages
        /// </summary>
        public override int CountConfigurationPage
        {
            // The page has no configuration pages.
            get { return 0; }
        }

        #region Private properties

        private EaiMainForm MainForm { get { return _desktopService.DesktopManager.MainForm; } }

        #endregion

        /// <summary>
        /// True for the seven portal statuses listed. _computeImageIndex uses this to choose
        /// between index 3 and index 4 depending on the final flag.
        /// </summary>
        public static bool IsEdiPortalStatus(DeclarationBizlogStatusEnum Status)
        {
            if (Status.Equals(DeclarationBizlogStatusEnum.StatusSendToPortal) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedResult) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedErrorPrev) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedErrorTech) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusDeclarationCompleted) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedComplement))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Partial results, with or without error. StatusReceivedPartialError is also in
        /// IsErrorStatus, so it counts as both composite and error.
        /// </summary>
        public static bool IsCompositeStatus(DeclarationBizlogStatusEnum Status)
        {
            return (Status == DeclarationBizlogStatusEnum.StatusReceivedPartialError || Status == DeclarationBizlogStatusEnum.StatusReceivedPartial); 
        }

        /// <summary>
        /// Listed statuses that _computeImageIndex maps to index 5, unless an earlier branch
        /// matches first.
        /// </summary>
        public static bool IsErrorStatus(DeclarationBizlogStatusEnum Status)
        {
            if (Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedANOError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedANOErrorPrev) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedONUErreur) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedONUXMLRejet) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusEmailUnreachable) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusEmailRejected) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusDeclarationError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedANOError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusRemboursementRejete) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedPartialError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedONU) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedANO) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedSignatureError) ||
                Status.Equals(DeclarationBizlogStatusEnum.StatusReceivedReject)
               )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sending failures and a missing receipt; both also map to index 5.
        /// </summary>
        public static bool IsSendErrorStatus(DeclarationBizlogStatusEnum Status)
        {
            return (Status.Equals(DeclarationBizlogStatusEnum.StatusDeclarationSendError) || Status.Equals(DeclarationBizlogStatusEnum.StatusDeclarationReceiptMissing));
        }

        /// <summary>
        /// Final statuses outside the portal list: cancelled, forwarded and refund validated, all
        /// mapped to index 4.
        /// </summary>
        public static bool IsFinalStatusOther(DeclarationBizlogStatusEnum Status)
        {
            return (Status == DeclarationBizlogStatusEnum.StatusCancelled || Status == DeclarationBizlogStatusEnum.StatusForwarded || Status == DeclarationBizlogStatusEnum.StatusRemboursementValide);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins; a status that matches nothing
        /// keeps index 0. The switch cases give 1. StatusINSEEUrlNonValide is also an error status,
        /// but its own branch comes first and gives the same 5.
        /// </summary>
        public static int _computeImageIndex(DeclarationBizlogStatusEnum status, bool final)
        {
            int imageIndex = 0;
            switch (status)
            {
                case DeclarationBizlogStatusEnum.StatusToEdit:
                case DeclarationBizlogStatusEnum.StatusSending:
                case DeclarationBizlogStatusEnum.StatusRemboursementDocumentValide:
                    imageIndex = 1;
                    break;
                default:
                    if (status == DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide)
                    {
                        imageIndex = 5;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusEmailSent)
                    {
                        imageIndex = 10;
                    }
                    else if (IsEdiPortalStatus(status))
                    {
                        imageIndex = final ? 4 : 3;
                    }
                    else if (IsCompositeStatus(status))
                    {
                        if (IsErrorStatus(status))
                        {
                            imageIndex = 5;
                        }
                        else
                        {
                            imageIndex = 3;
                        }
                    }
                    else if (IsErrorStatus(status) || IsSendErrorStatus(status))
                    {
                        imageIndex = 5;
                    }
                    else if (IsFinalStatusOther(status))
                    {
                        imageIndex = 4;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusWaydocSendExceptCleErreur)
                    {
                        imageIndex = 13;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusWaydocSendExceptCleInconnue)
                    {
                        imageIndex = 5;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusWaydocSendExceptDocManquant)
                    {
                        imageIndex = 12;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusWaydocSendExceptDocModif)
                    {
                        imageIndex = 14;
                    }
                    else if (status == DeclarationBizlogStatusEnum.StatusWaydocSendFatal)
                    {
                        imageIndex = 11;
                    }
                    break;
            }
            return imageIndex;
        }

        private void OnGridDrawGridArea(object sender, DrawGridAreaEventArgs e)
        {
            // A positive _canRaiseGridEvent means the grid is being updated, so no custom drawing
            // is done.
            if (_canRaiseGridEvent > 0) return; // updating grid, avoid manual updating

            try
            {
                // Only data rows in the icon column are handled here; every other cell keeps the
                // grid's default drawing.
                if ((e.Column.Key == _columnIcon) && ((e.Row != null) && (e.Row.DataRow != null)))
                {
                    e.Handled = true;
                    e.PaintBackground();

                    DeclarationBizlogStatusEnum status = (DeclarationBizlogStatusEnum)e.Row.Cells[COLUMNNAME_GRIDSTATUS].Value;

                    EaiGridRow gridRow = (EaiGridRow)e.Row.DataRow;

                    // The index is read from the row's precomputed field, not recomputed from the
                    // status. An index outside the image list throws inside the try; the catch
                    // ignores it, and the cell keeps only its painted background.
                    int iconIndex = (int)gridRow.GetField(COLUMNNAME_ICONINDEX);

                    e.Row.Cells[_columnIcon].Column.CellStyle.ImageHorizontalAlignment = ImageHorizontalAlignment.Center;
                    e.Row.Cells[_columnIcon].ImageIndex = iconIndex;

                    Image img = e.Row.GridEX.ImageList.Images[iconIndex];
                    // Centres the image in the cell. For example, X=100, Width=40 and a 16-pixel
                    // image give 100 + 12 - 1 = 111; Y=20, Height=20 and a 16-pixel image give 22.
                    int iLeft = e.Bounds.X + (e.Bounds.Width - img.Width) / 2 - 1;
                    int iTop = e.Bounds.Y + (e.Bounds.Height - img.Height) / 2;

                    e.Graphics.DrawImageUnscaled(img, iLeft, iTop);

                    // Adds an open-navigator tooltip only for declarations whose status is
                    // StatusINSEEUrlNonValide and that have a non-empty information URL.
                    if (_hasInformationUrl && gridRow.UnderlyingObject is EdiDeclaration)
                    {
                        EdiDeclaration edi = (EdiDeclaration)gridRow.UnderlyingObject;
                        if (edi.Status == DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide && (!string.IsNullOrEmpty(edi.InformationUrl )))
                        {
                            e.Row.Cells[COLUMNNAME_GRIDSTATUS].ToolTipText = EdiDesktopStringsBase.OpenNavigatorMessage;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void OnGridFormattingRow(object sender, RowLoadEventArgs e)
        {
            // Every row the grid formats goes through _updateRow.
            _updateRow(e.Row);
        }

        private void OnGridClick(object sender, EventArgs e)
        {
            // A click makes the clicked grid current first. Further action happens only for a cell
            // in the status-name column of a row backed by a declaration object.
            GridEX grid = ((GridEX)sender);

            if (grid != _currentGrid)
            {
                base.CurrentGrid = grid;
            }

            if (_currentGrid.HitTest() == GridArea.Cell)
            {
                GridEXRow currentRow = _currentGrid.GetRow();
                if (currentRow == null) return;

                GridEXColumn column = _currentGrid.ColumnFromPoint();

                if (column != null && column.Key.Equals(COLUMNNAME_STATUSNAME))
                {
                    EaiGridRow rowSelected = (EaiGridRow)currentRow.DataRow;

                    if (rowSelected == null)
                    {
                        return;
                    }

                    Object underlyingObject = rowSelected.UnderlyingObject;

                    if (underlyingObject is EdiDeclarationObject)
                    {
                        EdiDeclarationObject ediDeclarationObject = (EdiDeclarationObject)underlyingObject;

                        // For the INSEE URL status, the navigator opens only when the URL is
                        // present and valid. The method returns in either case, so the detail
                        // dialog never opens for this status.
                        if (ediDeclarationObject.Status == DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide)
                        {
                            if (_hasInformationUrl && ediDeclarationObject.InformationUrl != null && VallaraString.IsValidUrl(ediDeclarationObject.InformationUrl))
                            {
                                this._desktopService.InitNavigationUrl(ediDeclarationObject.InformationUrl, null);
                                this._desktopService.ActivateNavigatorPage();
                            }
                            return;
                        }

                        // The addressee status dialog opens only for DEB pages, when status
                        // details exist and the follow-up grid is not in card view.
                        if ((ediDeclarationObject.HasStatusDetails) && (_type == EdiDeclarationDeclarationTypeEnum.TypeDEB) && (_gridEXFollowUp.View != Janus.Windows.GridEX.View.CardView))
                        {
                            EdiAddresseeStatusDialog diag = new EdiAddresseeStatusDialog(_desktopService, _declarationManager, ediDeclarationObject);
                            diag.ShowDialog(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On mouse move on grid.
        /// </summary>
        private void OnGridMouseMove(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor over the status cell when that cell either has status details
            // on a DEB page outside card view or holds a valid information URL for the INSEE
            // status. Outside the status column this handler leaves the cursor unchanged.
            if (_currentGrid.View != Janus.Windows.GridEX.View.CardView)
            {
                if (_currentGrid.HitTest() == GridArea.Cell)
                {
                    GridEXRow currentRow = _currentGrid.GetRow();
                    if (currentRow == null) return;

                    GridEXColumn column = _currentGrid.ColumnFromPoint(e.X, e.Y);

                    if (column != null && column.Key.Equals(COLUMNNAME_STATUSNAME))
                    {
                        EaiGridRow rowSelected = (EaiGridRow)currentRow.DataRow;

                        if (rowSelected == null)
                        {
                            return;
                        }

                        Object underlyingObject = rowSelected.UnderlyingObject;

                        if (underlyingObject is EdiDeclarationObject)
                        {
                            EdiDeclarationObject ediDeclarationObject = (EdiDeclarationObject)underlyingObject;

                            DeclarationBizlogStatusEnum status = ediDeclarationObject.Status;
                            bool hasStatusDetail = ediDeclarationObject.HasStatusDetails;


                            bool insee = (ediDeclarationObject.Status == DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide);
                            bool hand = (ediDeclarationObject.HasStatusDetails) && (_type == EdiDeclarationDeclarationTypeEnum.TypeDEB) && (_currentGrid.View != Janus.Windows.GridEX.View.CardView);

                            bool toDefault = true;

                            if (hand || (insee && _hasInformationUrl && ediDeclarationObject.InformationUrl != null && VallaraString.IsValidUrl(ediDeclarationObject.InformationUrl)))
                            {
                                toDefault = false;
                            }

                            this.Cursor = toDefault ? Cursors.Default : Cursors.Hand;
                        }
                    }
                }
            }
        }

        private void OnGridCollapsingRow(object sender, RowActionCancelEventArgs e)
        {
            if (e.Row != null)
            {
                // Collapsing and expanding share _manageCollapsingRow; the flag is false for
                // collapse and true for expand.
                _manageCollapsingRow(e.Row, false);
            }
        }

        private void OnGridExpandingRow(object sender, RowActionCancelEventArgs e)
        {
            if (e.Row != null)
            {
                _manageCollapsingRow(e.Row, true);
            }
        }

        /// <summary>
        /// On double click on grid.
        /// </summary>
        protected override void OnGridDoubleClick(object sender, EventArgs e)
        {
            // Double clicks are ignored while the grid is updating or while a cell is being
            // edited.
            if (_canRaiseGridEvent > 0 || _currentGrid.EditMode == EditMode.EditOn)
            {
                return;
            }

            if (_currentGrid.HitTest() == GridArea.Cell)
            {
                GridEXRow currentRow = _currentGrid.GetRow();
                try
                {
                    EaiGridRow rowSelected = (EaiGridRow)currentRow.DataRow;

                    if (rowSelected != null)
                    {

                        Object underlyingObject = (rowSelected).UnderlyingObject;


                        // Declaration rows and XML rows both lead to the result page selected by
                        // SBMId. For declaration rows the id comes from _getDeclaration; for XML
                        // rows it is read as an element attribute.
                        if (underlyingObject is EdiDeclaration)
                        {
                            EdiDeclaration edi = this._getDeclaration(currentRow);
                            if (edi != null)
                            {
                                string id = edi.SBMId;
                                // click -> display page result (only for EDI Page)
                                int _groupTag = EdiDesktop.GetDeclarationsTag(this._desktopService.DesktopManager);
                                this._desktopService.DesktopManager.SelectGroupPageWithCondition(_groupTag, this._type, _groupTag, StandardPageEnum.StandardPageResult, id);
                            }
                        }
                        else if (underlyingObject is XmlNode)
                        {
                            // A node that is not an XmlElement makes this cast throw; the catch
                            // below logs the exception at debug level and nothing is selected.
                            string id = ((XmlElement)underlyingObject).GetAttribute("SBMId");

                            // click -> display page result (only for EDI Page)
                            int _groupTag = EdiDesktop.GetDeclarationsTag(this._desktopService.DesktopManager);
                            this._desktopService.DesktopManager.SelectGroupPageWithCondition(_groupTag, this._type, _groupTag, StandardPageEnum.StandardPageResult, id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    VallaraLog.Debug(ex);
                }
            }
        }

        private void OnGridDragEnter(object sender, DragEventArgs e)
        {
            // Any drag over the grid is accepted with every drop effect.
            e.Effect = DragDropEffects.All;
        }
    }
}
