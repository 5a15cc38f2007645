/*
 * Handles grid events and page overrides for a page that lists EDI declarations in a follow-up
 * grid (_gridEXFollowUp), with a status grid alongside it. A status refresh runs in one direction:
 * RefreshList collects up to 100 SBMIds, and the declaration manager fills an EdiModifyObject with
 * the GUIDs of changed declarations and status details. UpdateShowDeclaration then rebinds those
 * items, and UpdateUI recomputes every button and command from the current selection. File-menu
 * commands are created lazily in GetMenuFichierCommands and all of them go through OnCommandClick.
 * RefreshDisplay and UpdateUI move themselves onto the UI thread with Invoke before they touch any
 * control.
 */
using System;

#region Using

using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Bizlog.Declaration;
using Eai.Services.Declarations.Bizlog.Declaration.Files;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop.Main.Serialization;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Services;
using Eai.Shell.Winform;
using Janus.Windows.GridEX;
using Janus.Windows.UI.CommandBars;
using Microsoft.Win32;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Core;
#endregion Using


namespace Eai.Services.Declarations.Desktop
{
	internal partial class EdiDeclarationPage : EaiGridPage
	{
		#region Event handling
		/// <summary>
		/// Starts a drag only when the current row wraps an EdiDeclaration. The drag data is only
		/// the marker string "Declarations", not the selected declaration objects.
		/// </summary>
		private void OnGridRowDrag(object sender, RowDragEventArgs e)
		{
            // GetRow gives null when the grid has no current row, so nothing is dragged.
            GridEXRow gridExRow = _currentGrid.GetRow();
            if (gridExRow == null)
            {
                return;
            }
            // Casting a null DataRow gives null, which the check below handles. A DataRow of any
            // other type than EaiGridRow throws an InvalidCastException instead.
            EaiGridRow row = (EaiGridRow)(gridExRow.DataRow);
            if (row == null)
            {
                return;
            }
            object obj = row.UnderlyingObject;
            if (obj is EdiDeclaration)
            {
                this.DoDragDrop("Declarations", DragDropEffects.All);
            }
        }
        /// <summary>
        /// Recomputes the permanent filter each time the follow-up grid applies a filter, so the
        /// stored filter keeps up with the filter row.
        /// </summary>
        private void _gridEXFollowUp_FilterApplied(object sender, EventArgs e)
        {
            _updatePermanentFilter();
        }
        private void OnGridClearButtonClick(object sender, ColumnActionEventArgs e)
        {
            // Both the text and the value of the filter cell are cleared, so no criterion is left
            // on that column before the permanent filter is rebuilt.
            _gridEXFollowUp.FilterRow.Cells[e.Column].Text = "";
            _gridEXFollowUp.FilterRow.Cells[e.Column].Value = null;
            _updatePermanentFilter();
        }
        private void OnGridApplyingFilter(object sender, CancelEventArgs e)
        {
            // While _canRaiseGridEvent is above zero, applying a filter does not touch the
            // permanent filter.
            if (_canRaiseGridEvent > 0)
            {
                return;
            }
            _updatePermanentFilter();
        }
        /// <summary>
        /// Keeps the icon column first. If the icon column is moved, it snaps back to position 0.
        /// If any other column is dropped at position 0, it is pushed to position 1, behind the
        /// icon column.
        /// </summary>
        private void OnGridColumnMoved(object sender, ColumnActionEventArgs e)
        {
            if (e.Column.Key.Equals(COLUMNNAME_ICON))
            {
                e.Column.Position = 0;
                return;
            }
            if (e.Column.Position == 0)
            {
                e.Column.Position = 1;
            }
        }
        #endregion

        #region Declaration
     


        /// <summary>
        /// Stops both notification server types, but only when the service capabilities say
        /// notifications are active. Otherwise closing does nothing here.
        /// </summary>
        public override void CloseApplication()
        {
            EaiServiceCapabilities instance = ServiceCapabilities.Instance;
            if (instance.NotificationActive)
            {
                Console.WriteLine("NotificationServer : STOP");
                _notificationServer.StopNotificationServer(TypeNotificationServerEdi.ange);
                _notificationServer.StopNotificationServer(TypeNotificationServerEdi.server);
            }
        }


        protected override void ExecSelectionChanged(GridEX grid)
        {
            base.ExecSelectionChanged(grid);
            // The detail grid is refreshed only when the follow-up grid is the current grid and
            // the page's declaration type is known. With the Unknown type, the selection change
            // only runs the base handling.
            if (_currentGrid == _gridEXFollowUp && _type != EdiDeclarationDeclarationTypeEnum.Unknown)
            {
                _updateGridDetail();
            }
        }
 
        /// <summary>
        /// Detaches the handlers from the follow-up grid by name, while ConnectGridEvents attaches
        /// the same handlers to whichever grid is current.
        /// </summary>
        protected override void DisconnectGridEvents()
        {
            base.DisconnectGridEvents();
            _gridEXFollowUp.Click -= OnGridClick;
            _gridEXFollowUp.MouseMove -= OnGridMouseMove;
            _gridEXFollowUp.ColumnMoved -= OnGridColumnMoved;
            _gridEXFollowUp.DragEnter -= OnGridDragEnter;
            _gridEXFollowUp.RowDrag -= OnGridRowDrag;
            _gridEXFollowUp.CollapsingRow -= OnGridCollapsingRow;
            _gridEXFollowUp.ExpandingRow -= OnGridExpandingRow;
        }
        protected override void ConnectGridEvents()
        {
            base.ConnectGridEvents();
            // When the status grid is current, the selection-changed handler is moved onto the
            // follow-up grid, so selection changes are still handled from the follow-up grid.
            if (_currentGrid == _gridEXStatus)
            {
                _gridEXFollowUp.SelectionChanged += OnGridSelectionChanged;
                _gridEXStatus.SelectionChanged -= OnGridSelectionChanged;
            }
            _currentGrid.Click += OnGridClick;
            _currentGrid.MouseMove += OnGridMouseMove;
            _currentGrid.ColumnMoved += OnGridColumnMoved;
            _currentGrid.DragEnter += OnGridDragEnter;
            _currentGrid.RowDrag += OnGridRowDrag;
            _currentGrid.CollapsingRow += OnGridCollapsingRow;
            _currentGrid.ExpandingRow += OnGridExpandingRow;
        }
        public override void SaveConfiguration()
        {
            // The context of the current grid is saved before the overall grid context.
            _saveCurrentGridContext();
            _saveGridContext();
        }
        /// <summary>
        /// Refreshes the status of the selected declarations that are neither in client status nor
        /// in SagePortal status. For example, 40 selected with 10 in client status gives an array
        /// of 40, 30 ids are filled, and the array is trimmed to 30. With 150 selected, the array
        /// holds 100 and the loop stops at the 100th eligible id.
        /// </summary>
        public override void RefreshList()
        {
            IList gridSelectionList = this.GetListSelectedItems(_gridEXFollowUp, true);

            if (gridSelectionList.Count > 0)
            {

                // The batch is capped at 100 ids per call, whatever the size of the selection.
                int maxItem = gridSelectionList.Count > 100 ? 100 : gridSelectionList.Count;

                string[] updateSBMIds = new string[maxItem];
                int number = 0;

                foreach (EdiDeclaration decl in gridSelectionList)
                {
                    if (!(decl.IsClientStatus || decl.IsSagePortalStatus))
                    {
                        updateSBMIds[number] = decl.SBMId;
                        number++;
                        if (number >= 100)
                        {
                            break;
                        }

                    }
                }
                // Skipped declarations leave unused slots, so the array is shrunk to the ids
                // actually collected; no null entries reach the manager.
                if (number != updateSBMIds.Length)
                {
                    string[] tempArray = new string[number];
                    for (int j = 0; j < number; j++)
                    {
                        tempArray[j] = updateSBMIds[j];
                    }
                    updateSBMIds = tempArray;

                }
                // If every selected declaration was skipped, the manager is not called and the UI
                // is not updated.
                if (updateSBMIds.Length > 0)
                {
                    EdiModifyObject objectModified = new EdiModifyObject();
                    // The manager fills objectModified through the ref argument with the GUIDs of
                    // changed items. UpdateShowDeclaration then applies them to the grids.
                    this._declarationManager.UpdateDeclarationStatus(updateSBMIds, true, ref objectModified);

                    this.UpdateShowDeclaration(objectModified);
                    UpdateUI();
                }

            }
        }
        /// <summary>
        /// Applies a change set to the page. Each modified declaration is read again from the
        /// manager, may raise a notification, and is rebound in the grid. Added and modified status
        /// details are rebound the same way. Deleted status details are removed from the binding by
        /// their GUID key.
        /// </summary>
        public void UpdateShowDeclaration(EdiModifyObject objectModified)
        {
            Console.WriteLine("objectModified.ListDeclarationModify:" + objectModified.ListDeclarationModify.Count);
            foreach (Guid decl in objectModified.ListDeclarationModify)
            {
                EdiDeclaration edi = this._declarationManager.GetDeclaration(decl);
                this.ShowNotification(edi);
                this.BindingAddUpdateDeclaration(edi);
            }
            foreach (Guid decl in objectModified.ListStatusDetailAdd)
            {
                EdiStatusDetail edi = this._declarationManager.GetStatusDetail(decl);
                this.BindingAddUpdateStatus(edi);
            }
            foreach (Guid decl in objectModified.ListStatusDetailModify)
            {
                EdiStatusDetail edi = this._declarationManager.GetStatusDetail(decl);
                this.BindingAddUpdateStatus(edi);
            }
            foreach (Guid decl in objectModified.ListStatusDetailDelete)
            {
                EdiStatusDetail edi = this._declarationManager.GetStatusDetail(decl);
                this.BindingDeleteStatusByKey(decl);
            }
 
        }
        /// <summary>
        /// No popup is shown when the StopVignette preference is set, or when the status has not
        /// changed since the previous one. Only a real status change is announced, with the status
        /// name as its message.
        /// </summary>
        public void ShowNotification(EdiDeclaration decl)
        {

            if (EaiPreferences.StopVignette)
            {
                return;
            }
            if (decl.PreviousStatus == decl.Status)
            {
                return;
            }
            ShowNotification(decl, decl.StatusName);
        }
        public void ShowNotification(EdiDeclaration decl, string message)
        {
            // The labels go to ShowSplash in this fixed order: type label, two fixed captions,
            // creation stamp as day/month/year and 24-hour time, debtor name, debtor id, the
            // message, then the SBMId.
            string[] labels = new string[] {

						this._declarationManager.ConvertStringDeclarationTypeEnumToLabel( decl.Type),
						"Déclarant",
						 "Siret",
						decl.CreationStamp.ToString("dd/MM/yyyy HH:mm:ss", null),
						decl.TaxDebtorName,
						decl.TaxDebtorId,
						message,
                        decl.SBMId
                        };
            this._desktopService.DesktopManager.MainForm.ShowSplash(null, labels);
        }

        /// <summary>
        /// Copies the SBMIds of the selected rows to the clipboard, joined by ';'. For example, ids
        /// A and B give "A;B". When nothing is collected, the clipboard is left unchanged.
        /// </summary>
        protected override void CopyIdToClipboard()
        {
            // A purge data source holds raw rows rather than EdiDeclaration objects, so the id is
            // read from each row's "SBMId" field. Rows without a data row, and rows with a null
            // field, are skipped.
            if (_gridEXFollowUp.DataSource is EaiPurgeGridDataSource)
            {
                ArrayList listId = new ArrayList();
                foreach (GridEXSelectedItem selectItem in _gridEXFollowUp.SelectedItems)
                {
                    EaiPurgeGridRow row = (EaiPurgeGridRow)selectItem.GetRow().DataRow;
                    if (row != null)
                    {
                        XmlElement xmle = (XmlElement)row.UnderlyingObject;
                        object id = row.GetField("SBMId");
                        if (id != null)
                        {
                            listId.Add(id);
                        }
                    }
                }
                if (listId.Count > 0)
                {
                    string[] values = new string[listId.Count];
                    // Copying into a string array needs every collected field value to be a
                    // string.
                    listId.CopyTo(values);
                    string valueToBeCopied = string.Join(";", values);
                    Clipboard.SetText(valueToBeCopied);
                }
            }
            else
            {
                // Otherwise the selection holds EdiDeclaration objects, and their SBMId values are
                // taken in selection order.
                IList gridSelectionList = this.GetListSelectedItems(_gridEXFollowUp, true);

                if (gridSelectionList.Count > 0)
                {
                    string[] values = new string[gridSelectionList.Count];
                    int number = 0;
                    foreach (EdiDeclaration decl in gridSelectionList)
                    {
                        values[number] = decl.SBMId;
                        number++;
                    }
                    string valueToBeCopied = string.Join(";", values);
                    Clipboard.SetText(valueToBeCopied);
                }
            }
        }
        #endregion

        #region EaiProcessPage overrides

        public override bool ClosePage()
        {
            // The grid context is saved first. Then any open column chooser on either grid is
            // hidden before the base class closes the page.
            _saveCurrentGridContext();
            if (_gridEXFollowUp.IsFieldChooserVisible())
            {
                _gridEXFollowUp.HideFieldChooser();
            }
            if (_gridEXStatus.IsFieldChooserVisible())
            {
                // Fermeture de la fenêtre des colonnes (pour EaiPurgeGridEX).
                _gridEXStatus.HideFieldChooser();
            }
            return base.ClosePage();
        }

        public override void RegisterTreeViewEvent(TreeView tvHead, TreeView tv)
        {
            // The head tree view gets no label editing and accepts drops. Drag handlers are
            // attached to both tree views, and the head tree also gets a DragOver handler.
            base.RegisterTreeViewEvent(tvHead, tv);
            tvHead.LabelEdit = false;
            tvHead.AllowDrop = true;

            tv.DragDrop += new DragEventHandler(tv_DragDrop);
            tv.DragOver += new DragEventHandler(tv_DragOver);
            tvHead.DragOver += new DragEventHandler(tvHead_DragOver);
            tvHead.DragDrop += new DragEventHandler(tvHead_DragDrop);
        }

        /// <summary>
        /// Imports one XML backup file chosen by the user and adds the resulting declaration to the
        /// grid binding. An empty file name returns without importing.
        /// </summary>
        public override void ImportBackup()
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Fichiers XML (*.xml)|*.xml";
            openFileDialog.Title = EdiDesktopStrings.OpenFileBackupDialogTitle;

            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    string fileToOpen = openFileDialog.FileName;
                    if (fileToOpen.Length == 0)
                    {
                        return;
                    }

                    bool readOnlyMode = false; ;
                    // The manager is given null for both optional arguments. The readOnlyMode
                    // value it returns by ref is not used by this page.
                    EdiDeclaration decl = _declarationManager.ImportBackupDeclaration(fileToOpen, null, null, ref readOnlyMode);
                    BindingAddUpdateDeclaration(decl);
                }
                catch (Exception ex)
                {
                    VallaraLog.Exception(ex);
                    VallaraAlert.Error(EdiDesktopStrings.ImportBackupFailure + "\n" + ex.Message + ".");
                }
            }
        }

        /// <summary>
        /// Takes snapshots of the configurations of both grids into _memoConf and _memoConf2 before
        /// the modal appearance dialog opens. The dialog's style handlers can use them while it is
        /// open, and both are cleared once ShowDialog returns.
        /// </summary>
        public override void CustomizePage()
        {
            _memoConf = new EaiGridConfig();
            EaiSerializationTools.UpdateGridConfig(_gridEXStatus, _memoConf, true);
            _memoConf2 = new EaiGridConfig();
            EaiSerializationTools.UpdateGridConfig(_gridEXFollowUp, _memoConf2, true);
            EaiApparenceDialog dialog = new EaiApparenceDialog(this, _gridEXFollowUp, _gridEXDefaultLayout, null);
            dialog.GridStyleChanged += dialog_GridStyleChanged;
            dialog.GridStyleCanceled += dialog_GridStyleCanceled;
            dialog.GridStyleDefaultApplied += dialog_GridStyleDefaultApplied;

            dialog.ShowDialog(this);

            _memoConf = null;
            _memoConf2 = null;
        }
        public override void RefreshDisplay()
        {
            // Called from another thread, the method re-invokes itself on the UI thread and
            // returns, so the controls are only touched on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new DelegateRefreshDisplay(RefreshDisplay));
                return;
            }

            MainForm.BarIE.Enabled = Janus.Windows.UI.InheritableBoolean.True;
            // The print items and both refresh menu items follow PrintEnabled. The IE bar and the
            // Contrat DSIJ bar are always enabled.
            MainForm.PrintBarItem.Enabled = PrintEnabled() ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
            MainForm.PrintBisBarItem.Enabled = PrintEnabled() ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
            MainForm.ItemToutActualiser = PrintEnabled();
            MainForm.ItemActualiserList = PrintEnabled();
            MainForm.BarContratDsij.Enabled = Janus.Windows.UI.InheritableBoolean.True;

            // The data source is created only the first time. Later calls only fill the grid again
            // and recompute the UI state.
            if (_gridEXFollowUp.DataSource == null)
            {
                _initDatasource();
            }
            _fillGrid();
            UpdateUI();
        }
        #endregion

        #region Properties

        public override string ApplicationTitle
        {


            // Returns null for the LGI OpCo code. For any other code it returns the full
            // application name followed directly by "Déclaration", with no separator.
            get
            {
                EaiServiceCapabilities instance = ServiceCapabilities.Instance;
                if (instance.OpCoCode != ServiceOpCoCodeEnum.LGI)
                {
                    return instance.FullApplicationName + "Déclaration";
                }
                return null;
            }
        }

        public override bool FieldChooserEnabled()
        {
            // The column chooser is offered only when the follow-up grid is in table view.
            return _gridEXFollowUp.View == Janus.Windows.GridEX.View.TableView;
        }
        #endregion Properties

        #region Private functions

        /// <summary>
        /// Deletes the selected declarations that are deletable, after an optional confirmation.
        /// The grid stays in update mode until the finally block ends it, so EndUpdateGrid also
        /// runs when a deletion throws. The result is false in every path.
        /// </summary>
        protected override bool DeleteItem()
        {
            int nbDeclarationDeleted = 0;
            bool isDeletable = false;
            this.BeginUpdateGrid();
            try
            {
                IList lis = _getListSelectedItems();

                // isDeletable is true as soon as any one selected declaration is deletable. The
                // dialog is shown only in that case.
                foreach (EdiDeclaration deci in lis)
                {
                    if (deci.IsDeletable)
                    {
                        isDeletable = true;
                        break;
                    }
                }
                // Message de suppression (le message n'appparait pas si la suppression est 'simple')
                bool continueTreatmentAsDeleteRequested = EaiPreferences.ConfirmDeleteRecord;

                if (continueTreatmentAsDeleteRequested)
                {
                    if (isDeletable)
                    {
                        // Demande la confirmation de suppression.
                        EaiSuppressionDialog dialog = new EaiSuppressionDialog();
                        dialog.Text = EdiDesktopStrings.DeclarationDeleteTitle;
                        dialog.Label = EdiDesktopStrings.DeclarationDeleteRequest;

                        // OK clears the flag so the deletion runs; any other result keeps it set,
                        // which cancels.
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            continueTreatmentAsDeleteRequested = false;
                        }
                        else
                        {
                            continueTreatmentAsDeleteRequested = true;
                        }
                        // When the dialog's checkbox is ticked, the confirmation preference is
                        // switched off, so later deletions skip the dialog.
                        if (dialog.KeepConnectionTest)
                        {
                            EaiPreferences.ConfirmDeleteRecord = false;
                        }
                    }
                }

                if (!continueTreatmentAsDeleteRequested)
                {
                    foreach (EdiDeclaration deci in lis)
                    {
                        if (deci.IsDeletable)
                        {
                            // Each declaration is removed from the grid binding before the manager
                            // deletes it.
                            BindingDeleteDeclaration(deci);

                            _declarationManager.DeleteDeclarationWithVisuel(deci);




                            nbDeclarationDeleted++;
                            // The SBMId of a deleted declaration is dropped from _expandingRow, so
                            // a deleted row is no longer remembered as expanded.
                            if (_expandingRow.Count > 0)
                            {
                                if (_expandingRow.Contains(deci.SBMId))
                                {
                                    _expandingRow.Remove(deci.SBMId);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VallaraLog.Exception(ex);
                VallaraAlert.Error(ex.Message);
            }
            finally
            {
                this.EndUpdateGrid();
            }
            UpdateUI();

            _refreshGrid();

            // The detail grid and the tree head are updated only after at least one deletion.
            // EdiDucs pages use their own count message.
            if (nbDeclarationDeleted > 0)
            {
                this._updateGridDetail();

                this._purgeTreeHead();

                if (this._type == EdiDeclarationDeclarationTypeEnum.EdiDucs)
                {
                    VallaraAlert.Information(ServiceCapabilities.Instance.FullApplicationName,
                      EdiDesktopStrings.DeleteDeclarationDucsMessage(nbDeclarationDeleted));
                }
                else { 
                VallaraAlert.Information(ServiceCapabilities.Instance.FullApplicationName,
                    EdiDesktopStrings.DeleteDeclarationMessage(nbDeclarationDeleted));
                }
            }

            return false;
        }

        /// <summary>
        /// Both refresh menu items follow the same printEnable flag as the print items.
        /// </summary>
        public override void ManageBarItem(bool isEmpty, bool deleteEnable, bool printEnable)
        {
            base.ManageBarItem(isEmpty, deleteEnable, printEnable);
            MainForm.ItemToutActualiser = printEnable;
            MainForm.ItemActualiserList = printEnable;
        }

        // DON'T MODIFY ...
        public override UICommand[] GetMenuFichierCommands()
        {
            // With the CSV import capability, five commands are returned in the order Import,
            // Export, Remboursement, ImportCSV, ExportCSV; otherwise three commands: Import,
            // Export, Remboursement. Commands are created once and reused, but the Click
            // subscription to OnCommandClick runs on every call.
            if (DeclarationCapabilities.Instance.ImportCsv)
            {
                // Only _cmdImport is tested; the other three commands are created together with
                // it.
                if (this._cmdImport == null)
                {
                    this._cmdImport = new UICommand("Import", "Importer une déclaration ...", -1);
                    this._cmdExport = new UICommand("Export", "Exporter une déclaration ...", -1);
                    this._cmdImportCsv = new UICommand("ImportCSV", "Importer une liste de RIB au format CSV ...", -1);
                    this._cmdExportCsv = new UICommand("ExportCSV", "Exporter une liste IBAN + BIC au format CSV ...", -1);
                }
                this._cmdImport.Click += OnCommandClick;
                this._cmdExport.Click += OnCommandClick;
                this._cmdImportCsv.Click += OnCommandClick;
                this._cmdExportCsv.Click += OnCommandClick;

                if (this._cmdRemboursement == null)
                {
                    this._cmdRemboursement = new UICommand("Remboursement", "Créer une demande de remboursement 3519", -1);
                }
                this._cmdRemboursement.Click += this.OnCommandClick;

                UICommand[] commands = new UICommand[5];
                commands[0] = this._cmdImport;
                commands[1] = this._cmdExport;
                commands[2] = this._cmdRemboursement;
                commands[3] = this._cmdImportCsv;
                commands[4] = this._cmdExportCsv;
                return commands;
            }
            else
            {
                if (this._cmdRemboursement == null)
                {
                    this._cmdRemboursement = new UICommand("Remboursement", "Créer une demande de remboursement 3519", -1);
                }
                this._cmdRemboursement.Click += OnCommandClick;

                // Menu '1 - Importer ...'
                // Menu '2 - Exporter ...'
                if (this._cmdImport == null)
                {
                    this._cmdImport = new UICommand("Import", "Importer une déclaration ...", -1);
                    this._cmdExport = new UICommand("Export", "Exporter une déclaration ...", -1);
                }

                this._cmdImport.Click += OnCommandClick;
                this._cmdExport.Click += OnCommandClick;
                UICommand[] commands = new UICommand[3];
                commands[0] = this._cmdImport;
                commands[1] = this._cmdExport;
                commands[2] = this._cmdRemboursement;
                return commands;
            }
        }

        /// <summary>
        /// Sends each command to its action. The popup commands for CSV export, CSV import and
        /// Remboursement share the actions of their menu counterparts. Commands that match none of
        /// the branches are ignored.
        /// </summary>
        private void OnCommandClick(object sender, CommandEventArgs e)
        {
            if (e.Command == this._cmdImport)
            {
                this._importDataFromOtherPilote();
            }
            else if (e.Command == this._cmdExport)
            {
                ExportDeclaration();
            }
            else if (e.Command == this._cmdExportCsv || e.Command == this._cmdPopupExportCsv)
            {
                ExportCSV();
            }
            else if (e.Command == this._cmdImportCsv || e.Command == this._cmdPopupImportCsv)
            {
                ImportCSV();
            }
            else if (e.Command == this._cmdRemboursement || e.Command == this._cmdPopupRemboursement)
            {
                this._creerRemboursement3519();
            }
        }
      
        /// <summary>
        /// The status cannot be refreshed while the declaration is being updated or sent. Otherwise
        /// it can be refreshed in three cases: an EdiPortal or composite status that is not final;
        /// a social declaration whose status is neither unknown nor
        /// CommunicationWithOneRecipientFailed; or a dadsu declaration in doc status. For example,
        /// a social declaration in a final status can still be refreshed.
        /// </summary>
        public bool CanRefreshStatus(EdiDeclaration decl)
        {
            bool enable = false;
 
            if (!this._desktopService.IsDeclarationUpdating(decl.SBMId)
                && !this._desktopService.IsDeclarationSending(decl.SBMId))
            {
                enable = ((decl.IsEdiPortalStatus && (!decl.IsFinalStatus))
                    || (decl.IsCompositeStatus && (!decl.IsFinalStatus)));//composite en vignette
                if (!enable)
                {
                    if (decl.Type == EdiDeclarationDeclarationTypeEnum.social
                        && decl.Status != DeclarationBizlogStatusEnum.unknown
                            && decl.Status != DeclarationBizlogStatusEnum.CommunicationWithOneRecipientFailed)
                    {
                        enable = true;
                    }
                    else if ((decl.Type == EdiDeclarationDeclarationTypeEnum.dadsu)
                        && (decl.Status == DeclarationBizlogStatusEnum.doc))
                    {

                        enable = true;

                    }

                }
            }
            return enable;
        }



        public override void UpdateUI()
        {
            // Like RefreshDisplay, a call from another thread is re-invoked on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new displayButtonDelegate(UpdateUI));
                return;
            }
            // Any exception while computing the state is swallowed by the empty catch, so an early
            // failure leaves the remaining controls as they were.
            try
            {
                _showRowCount();
                // A non-empty _purgeFile switches the page to purge-file viewing. Every editing,
                // sending and archiving action is disabled, delete is off and print is on.
                if (!String.IsNullOrEmpty(_purgeFile))
                {
                    this._btnBilan.Enabled = false;
                    this._btnApercu.Enabled = false;
                    this._buttonSentDeclaration.Enabled = false;
                    this._buttonUpdateDeclarationStatus.Enabled = false;
                    this._buttonEdit.Enabled = false;
                    this._btnRemboursement.Enabled = false;
                    this._buttonSave.Enabled = false;
                    this._buttonImport.Enabled = false;
                    this.BarItemArchiveEnabled = false;
                    this.MainForm.BarItemArchiveEnabled = false;
                    this.ManageBarItem(!_hasDataRow(), false, true);
                }
                else
                {
                    bool IsClientStatus = false;
                    bool currentClientStatus = false;
                    bool deletableSelected = false;

                    bool cerfaExist = false;
                    bool editEnabled = false;
                    bool aedEnabled = false;
                    bool downloadEnabled = false;
                    bool AedVisible = false;
                    bool RemboursementPossible = false;
                    bool showgetCSV = false;
                    bool supportTVA = false;// Bouton info + assistant TVA

                    IList lis = _getListSelectedItems();
                    EdiDeclaration currentDecl = null;
                    GridEXRow gridRow = this._gridEXFollowUp.GetRow();
                    if ((gridRow == null) && (lis.Count == 1))
                    {
                        // Quand on sélectionne une ligne par programme, gridRow est null sauf si on a déjà sélectionné l'objet par clic.
                        gridRow = this._gridEXFollowUp.SelectedItems[0].GetRow();
                    }
                    if (gridRow != null)
                    {
                        currentDecl = _getDeclaration(gridRow);
                    }
                    // The detail flags (download, CERFA, edit, refund, CSV, employer attestation)
                    // are computed only for a single selection whose row resolves to a
                    // declaration.
                    if ((currentDecl != null) && ((lis.Count == 1)))
                    {
                        if (lis.Count == 1)
                        {//la visualisation n'est autorisée que pour une selection unique
                            downloadEnabled = true;
                        }

                        // Saving and exporting are allowed for a declaration in client status or
                        // send-error status.
                        currentClientStatus = currentDecl.IsClientStatus || currentDecl.IsSendErrorStatus; // Envoi possible (status client)
                        EaiDeclarationFile ediFile = EaiDeclarationFile.Create(_declarationManager, currentDecl);
                        // In proxy mode, the CERFA file is checked through the shared manager with
                        // a relative path: the creation year and month as yyyy-MM, a backslash,
                        // then the short bilan file name. Outside proxy mode, the full local path
                        // is checked with File.Exists.
                        if (ServiceCapabilities.Instance.IsProxy)
                        {
                            //si on est sur le portail la methode fileExist de edibcp est inutilisable
                            string strDate = currentDecl.CreationStamp.Format("yyyy-MM", CultureInfo.InvariantCulture);
                            cerfaExist = _sharedManager.FileExist(strDate + @"\" + ediFile.ShortBilanFileName, true);
                        }
                        else
                        {
                            cerfaExist = File.Exists(ediFile.BilanFileName);
                        }


                        // Editing is possible only for EdiTva declarations, only when _isAcroOk is
                        // true, and only in client status or send-error status.
                        if (currentDecl.Type == EdiDeclarationDeclarationTypeEnum.EdiTva)
                        {
                            if (this._isAcroOk)
                            {
                                editEnabled = currentDecl.IsClientStatus || currentDecl.IsSendErrorStatus; // Edition en cours.
                            }
                        }

                        if (ServiceCapabilities.Instance.IsUsableCerfaTva)// Bouton TVA
                        {
                            // A refund request needs an EdiTva declaration that is not in
                            // SagePortal, client or redirect-transfer status.
                            if (currentDecl.Type == EdiDeclarationDeclarationTypeEnum.EdiTva
                                && !currentDecl.IsSagePortalStatus
                                && !currentDecl.IsClientStatus
                                && !currentDecl.IsRedirectTransfertStatus
                                )
                            {
                                RemboursementPossible = true;
                            }
                        }

                        // A declaration that is being sent can be neither saved nor edited,
                        // whatever its status.
                        if (this._isSending(currentDecl.SBMId))
                        {
                            currentClientStatus = false;
                            editEnabled = false;
                        }

                        // Chargement declaration csv
                        if (currentDecl.Type == EdiDeclarationDeclarationTypeEnum.EdiRibToIban
                            && currentDecl.IsCSV
                            && currentDecl.IsFinalStatus
                            && !currentDecl.IsErrorStatus)//la 54 est un fichier d'erreur
                        {
                            showgetCSV = true;
                        }

                        if (currentDecl.Type == EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur)
                        {
                            aedEnabled = true;
                        }
                    }

                    bool inscriptionSelected = false;
                    // Parcours de la sélection
                    foreach (EdiDeclaration decl in lis)
                    {
                        if (decl.Type == EdiDeclarationDeclarationTypeEnum.user)
                        {
                            inscriptionSelected = true;
                        }

                        if (!IsClientStatus && !_isSending(decl.SBMId))
                        {
                            IsClientStatus = decl.IsClientStatus || decl.IsSendErrorStatus;
                        }
                        if (!deletableSelected && !_isSending(decl.SBMId))
                        {
                            deletableSelected = decl.IsDeletable;
                        }
                        if (IsClientStatus)
                        {
                            if (deletableSelected)
                            {
                                break;
                            }
                        }
                    }

                    // When an inscription (user type) is selected, sending is blocked if more than
                    // one item is selected or if an IJSS inscription is already queued.
                    if (inscriptionSelected)
                    {
                        if (lis.Count > 1 || this._desktopService.IsIjssInscriptionInQueue())
                        {
                            IsClientStatus = false;
                        }
                    }

                    this._buttonImport.Enabled = true;
                    this._btnBilan.Enabled = cerfaExist;
                    this._btnApercu.Enabled = downloadEnabled;
                    // While _updateOnBegin is set, the send button stays disabled whatever the
                    // selection.
                    if (!this._updateOnBegin)
                    {
                        this._buttonSentDeclaration.Enabled = IsClientStatus;
                    }
                    else
                    {
                        this._buttonSentDeclaration.Enabled = false;// pas d'envoi
                    }
                    // The status update button and the journal bar depend on the number of records
                    // in the grid, not on the selection.
                    this._buttonUpdateDeclarationStatus.Enabled = _gridEXFollowUp.RecordCount > 0;
                    this.MainForm.BarJournal.Enabled = _gridEXFollowUp.RecordCount > 0 ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    this._buttonEdit.Enabled = editEnabled;
                    this._btnRemboursement.Enabled = RemboursementPossible;

                    this._buttonSave.Enabled = currentClientStatus;

                    // Gestion du bouton "CSV"
                    _cmdExport.Visible = currentClientStatus ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    if (null != _cmdExportCsv)
                    {
                        _cmdExportCsv.Visible = showgetCSV ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    }

                    // CSV import is shown only on the RibToIban page or on the page with the
                    // Unknown type, whatever the selection.
                    bool showCsv = _type == EdiDeclarationDeclarationTypeEnum.EdiRibToIban || _type == EdiDeclarationDeclarationTypeEnum.Unknown;

                    if (null != _cmdImportCsv)
                    {
                        this._cmdImportCsv.Visible = showCsv ?
                                               Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    }
                    // Only the export popup is tested for null; the import popup is assumed to
                    // exist with it. Both popups copy the visibility of their menu commands.
                    if (null != _cmdPopupExportCsv)
                    {
                        // Popup sur la même portée que le menu (si invisible pas affiché)
                        this._cmdPopupExportCsv.Visible = this._cmdExportCsv.Visible;
                        this._cmdPopupImportCsv.Visible = this._cmdImportCsv.Visible;
                    }

                    if (null != _cmdRemboursement)
                    {
                        this._cmdRemboursement.Visible = RemboursementPossible ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    }

                    if (null != _showDadsuInscription)
                    {
                        // The DADSU inscription command is shown on the Unknown-type page and on
                        // the social page.
                        this._showDadsuInscription.Visible =
                            (_type == EdiDeclarationDeclarationTypeEnum.Unknown
                            || _type == EdiDeclarationDeclarationTypeEnum.social) ?
                            Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
                    }

                    // The TVA button appears only when the TVA CERFA capability is on, and only on
                    // the EdiTva page or the Unknown-type page.
                    if (ServiceCapabilities.Instance.IsUsableCerfaTva)
                    {
                        if (_type == EdiDeclarationDeclarationTypeEnum.EdiTva || _type == EdiDeclarationDeclarationTypeEnum.Unknown)
                        {
                            supportTVA = true;
                        }
                    }

                    if (_type == EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur)
                    {
                        AedVisible = true;
                    }

                    this._btnShowAed.Visible = AedVisible;
                    this._btnShowAed.Enabled = aedEnabled;
                    this._btnRemboursement.Visible = supportTVA;

                    bool hasData = _hasDataRow();
                    // Gestion de la barre d'outils
                    ManageBarItem(!_hasDataRow(), deletableSelected, this.PrintEnabled());
                    this.RefreshArchiveText();
                    // Viewer
                    if (this.MainForm.TypeUserViewer)
                    {
                        this._buttonSentDeclaration.Enabled = false;
                        this._buttonSave.Enabled = false;
                        this._buttonImport.Enabled = false;
                        this._buttonEdit.Enabled = false;
                        this._btnRemboursement.Enabled = false;
                    }
                }
            }
            catch
            {
                // Contexte non encore créé au premier Affichage
            }
        }

        #endregion Private functions

    }
}
