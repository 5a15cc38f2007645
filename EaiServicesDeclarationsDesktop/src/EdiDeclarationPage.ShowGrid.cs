/*
 * Runs the declaration page's grid behaviour: switching the follow-up grid between declaration
 * types and natures, filling the status detail grid from the current selection, and handling CSV
 * and XML import and export, purge checks and shutdown work. The two-argument _showGrid sets the
 * title and clears _purgeFile, then hands off to the three-argument overload, which rebinds the
 * follow-up grid, reloads its saved context and queues _refreshGrid. _updateGridDetail reads
 * _purgeFile and the follow-up selection to choose between a new purge status source and the
 * shared _statusDataSource built by _initDatasource. It returns early while _declDataSource is
 * null or the status grid is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

using Janus.Windows.GridEX;
using Janus.Windows.UI.CommandBars;
using Janus.Windows.UI.Dock;

using Sage.Common.Tools;

using Eai.Shell.Bizlog;
using Eai.Shell.Bizlog.Main;

using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop.Main.Serialization;

using Eai.Shell.Model;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;

using Eai.Shell.Winform;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using Valdera.Desktop;
using Valdera.Desktop.Forms;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>DeclarationPage</summary>
	internal partial class EdiDeclarationPage : EaiGridPage
	{
        /// <summary>
        /// Get login and password 
        /// </summary>
        public object[] AskLoginPasswordDeclaration(string strLogin, bool test)
        {
            // The first element of the returned array is an integer code: 2, 0 and 3 each raise
            // their own error alert, and any other code passes with no alert. The array is
            // returned unchanged, so callers read the same code.
            object[] tabObj = base.AskLoginPassword(strLogin, test);
            switch ((int)tabObj[0])
            {
                case 2:
                    VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.MandatoryPassWordOnRestore);
                    break;
                case 0:
                    VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.DeclarationRestoreFileError);
                    break;
                case 3:
                    VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, EaiShellDesktopBaseStrings.OldPasswordCheckMessage);
                    break;
            }
            return tabObj;
        }

		/// <summary>
		/// Left empty, so a restore-save request has no effect on this page.
		/// </summary>
		public override void RestoreSave()
		{}

		/// <summary>
		/// Returns false as soon as one declaration has IsDeletable false. With no declarations the
		/// loop is skipped and the page reports it can close without a message.
		/// </summary>
		public override bool CanCloseWithoutMessage()
		{
			VallaraList<EdiDeclaration> l = _declarationManager.GetAllDeclarations();
			foreach (EdiDeclaration decl in l)
			{
                if (decl.IsDeletable == false)
				{
					return false;
				}
			}
			return true;

		}

		public override bool RestoreEnabled()
		{
			return true;
		}

		public override bool SelectAllElementsEnabled()
		{
			return true;
		}

		public override void ShowFieldChooser()
		{
			// The field chooser is shown only in table view; in any other view the call does
			// nothing.
			if (CurrentGrid.View == Janus.Windows.GridEX.View.TableView)
			{
				CurrentGrid.ShowFieldChooser(MainForm, EaiShellDesktopBaseStrings.FieldChooserTitle);
			}
		}

		public override void DebugCommand(EnumDebugCommand key)
		{
			if (key == EnumDebugCommand.DebugUpdateSelectionStatus)
			{
				// The id array is sized from this list but filled from a second call, so both
				// calls are expected to return the same selection. For example, two selected rows
				// give a two-element id array that goes to the manager in one call.
				IList l = _getListSelectedItems();
				string[] ids = new string[l.Count];
				int i = 0;
				foreach (EdiDeclaration decl in _getListSelectedItems())
				{
					ids[i++] = decl.SBMId;
				}
				EdiModifyObject err = new EdiModifyObject();
				_declarationManager.UpdateDeclarationStatus(ids, true, ref err);
			}
			else if (key == EnumDebugCommand.DebugDeleteAll) // Supprime toutes les déclarations
			{
				// Nothing is deleted unless the user confirms with OK.
				if (EaiMessageBox.Show("Confirmez-vous la suppression de toutes les déclarations ?", EaiMessageBoxIcon.Info, EaiMessageButtons.OKCancel) == DialogResult.OK)
				{
					try
					{
						VallaraList<EdiDeclaration> list = _declarationManager.GetAllDeclarations();
						foreach (EdiDeclaration decl in list)
						{
							// Each declaration is first removed from the grid binding, then
							// deleted together with its visual record, and its id is dropped from
							// _expandingRow so no expansion state remains for a deleted row. An
							// exception stops the loop at that declaration.
							BindingDeleteDeclaration(decl);
							_declarationManager.DeleteDeclarationWithVisuel(decl);
							if (_expandingRow.Count > 0 && _expandingRow.Contains(decl.SBMId))
							{
								_expandingRow.Remove(decl.SBMId);
							}
						}
					}
					catch
					{}

				    // Runs whether or not the loop threw: the UI, the follow-up grid, the detail
				    // grid and the tree head are refreshed in that order.
				    UpdateUI();
					_refreshGrid();
					_updateGridDetail();
					_purgeTreeHead();
				}
			}
			else if (key == EnumDebugCommand.DebugAddDeclaration)
			{
				EdiFormAddDeclaration.Show(_desktopService);
			}
		}

		public override bool IsBusy()
		{
			// When a declaration is still queued, a modal wait dialog is shown and the method
			// returns true once it closes. It does not check the queue again after the dialog.
			if (_desktopService.IsDeclarationInQueue())
			{
				EdiFormWaitEnd f = new EdiFormWaitEnd();
				f.ShowDialog(_desktopService);
				return true;
			}
			
			return false;
		}

		public override void SaveBeforeEnd()
		{
			// Called only for its wait dialog; the result is ignored, so shutdown continues either
			// way.
			IsBusy();

			EaiGridPage.RemoveTempFiles();

			// The archive tree is written out before the server state is cleaned by CleanAll.
			EaiSerializationTools.SerializeTreeView(_tvArchive, "3", EaiSerializationProperties.PropertyEnum.BOUND_GRID);
			ValdazaServer.Server.CleanAll();
		}

		/*
		 * Collection des noeuds dans une hashTable
		 */
		private void _collectNodes(TreeNode pn, Hashtable nodes)
		{
			// Walks the subtree depth-first, keyed by node Text. When two nodes share a text, the
			// first one visited is kept and later ones are skipped.
			for (int k = 0; k < pn.Nodes.Count; k++)
			{
				if (!nodes.ContainsKey(pn.Nodes[k].Text))
				{
					nodes.Add(pn.Nodes[k].Text, pn.Nodes[k]);
				}

				if (pn.Nodes[k].Nodes.Count > 0)
				{
					_collectNodes(pn.Nodes[k], nodes);
				}
			}
		}
			
		/// <summary>
		/// Vérifier si il y a des éléments à sauvegarder avant de fermer l'application
		/// </summary>
		public override bool IsElementToSave()
		{
			// Counts the declarations the automatic purge would remove. When the auto-purge
			// preference is off, cpt stays 0 and the method returns false.
			int cpt = 0;
			if (EaiPreferences.DeclarationPagePurgerAuto == true)
			{
				string p = EaiGridPage.ComputePurgeDate("DeclarationPage");
				VallaraLog.Debug(" Declaration purge " + p);
				// Selects the declarations whose CreationStamp is on or before the computed purge
				// date p.
				string filter = "CreationStamp <=  " + VallaraTimestamp.DefaultDomain.FormatConstant(VallaraTimestamp.DefaultDomain.ConvertValue(p));
				
				bool delAllElt = EaiPreferences.DeclarationPageDelAllElt;
				VallaraList<EdiDeclaration> list = _declarationManager.GetDeclarations(filter, "", "");
				int remain = 0;
				// Unless every element is to be deleted, declarations not in a status fit for
				// archive purge are subtracted. For example, 10 matches with 3 unfit give cpt = 7
				// and true. With delAllElt set, remain stays 0 and all 10 count.
				if (!delAllElt)
				{
					foreach (EdiDeclaration decl in list)
					{
						if (!decl.IsGoodStatusForArchiveSavePurge)
						{
							remain += 1;
						}
					}
				}

				cpt = list.Count - remain;
			}
			VallaraLog.Debug( " IsElementToSave : " + cpt );
			return cpt > 0;
		}

		/// <summary>
		/// The setter calls UpdateUI on every assignment. UpdateAllDeclarationFromWeek writes
		/// _updateOnBegin directly and so skips that call.
		/// </summary>
		public bool UpdateDeclOnBegin
        {
			get
			{
				return _updateOnBegin;
			}
            set
			{
				_updateOnBegin = value;
				UpdateUI();
			}
		}

		public override void UpdateAllDeclarationFromWeek(bool fromBegin)
        {
			// At startup a refresh happens only if the preference is on, the login verifies and
			// the data source holds rows. Otherwise startup does nothing, while a non-startup call
			// always refreshes.
			if (fromBegin)
            {
				if (EaiPreferences.UpdateDeclarationOnBegin)
                {
					if (_sharedManager.VerifyLogin() == true && _declDataSource.Count > 0)
					{
						_updateOnBegin = true;
						// The splash takes an eight-element array, and only index 1 carries the
						// message here.
						string[] forSplash = new string[8]{"", EdiDesktopStringsBase.UpdateDeclarationInBeginning , "", "","","","",""};
						ShowSplashMessage(null, forSplash);

                        _refreshAll();
					}
				}
			}
			else
            {
                _refreshAll();
			}
		}

		public override object GetConfigurationPage(int numPage)
		{
			return null;
		}

		public override bool CustomizePageEnabled()
		{
			return true;
		}

		public override void RestoreDefaultView()
		{
			base.RestoreDefaultView();
			// A throwaway grid is loaded with the default layout and given the target grid's
			// RootTable.Key. Its config is captured into conf and applied to the follow-up grid,
			// then the same grid and conf are reused with the detail layout for the status grid.
			GridEX grid = new GridEX();
			grid.DesignTimeLayout = _gridEXDefaultLayout.CloneLayout(true);
			grid.AlternatingColors = false;
			grid.GridLines = GridLines.Horizontal;
			grid.GridLineStyle = GridLineStyle.Solid;
			grid.FilterMode = FilterMode.Automatic;
			grid.RootTable.Key = _gridEXFollowUp.RootTable.Key;

			EaiGridConfig conf = new EaiGridConfig();
			EaiSerializationTools.UpdateGridConfig(grid, conf, true);
			EaiSerializationTools.LoadGridConfig(_gridEXFollowUp, conf, true);

            grid.DesignTimeLayout = _gridEXDetailDefaultLayout.CloneLayout(true);
			grid.RootTable.Key = _gridEXStatus.RootTable.Key;
			EaiSerializationTools.UpdateGridConfig(grid, conf, true);
			// These overrides come after UpdateGridConfig so the capture does not overwrite them;
			// the status grid gets no filter row and no group-by box.
			conf.FilterMode = FilterMode.None;
			conf.GroupByBoxVisible = false;
			EaiSerializationTools.LoadGridConfig(_gridEXStatus, conf, true);
			SetDefaultColumns(_gridEXStatus.RootTable, true, _type);

			// Switches back to the bound view, clears the style-initialised flag and the stored
			// "declaration" config, then saves the current context so the defaults become the
			// saved state.
			this.TypeView = EaiGridTypeView.BOUND;
			_bInitStyle = false;
			_htGridConfigs["declaration"] = null;
			this._saveCurrentGridContext();
		}

		public override void SelectEnregistrementIdentifiant(string strId)
		{
			// Asks the data source for the row with this id, then searches the follow-up grid's
			// SBMId column for a value equal to strId.
			_declDataSource.GetGridRow(new string[] { strId });
			_gridEXFollowUp.Find(new GridEXFilterCondition(_gridEXFollowUp.RootTable.Columns["SBMId"], ConditionOperator.Equal, strId), 0, 1);
		}

        public override bool DeleteDossierInfoSave(TreeNode tn)
        {
            // Yes deletes the saved info and returns true; No returns false. The default button is
            // Yes.
            DialogResult dr = MessageBox.Show(this, EdiDesktopStrings.SaveInfoDelete(tn.Text), ServiceCapabilities.Instance.FullApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            if (dr == DialogResult.Yes)
            {
                _deleteDeclarationInfoSave(tn);
                return true;
            }
            return false;
        }

        public void ExportDeclaration()
        {
			// Export needs a current row that maps to a declaration and a successful portal login
			// check. Cancelling the dialog does nothing.
			EdiDeclaration decl = _getDeclaration(_gridEXFollowUp.GetRow());

			if (decl != null)
			{
				//check login
				if (_checkLoginPortal())
				{
					try
					{
						SaveFileDialog fileDialog = new SaveFileDialog();
						fileDialog.Filter = "Fichiers XML (*.xml)|*.xml|Tous les fichiers (*.*)|*.*";
						fileDialog.Title = EdiDesktopStringsBase.SaveFileDialogTitle;
						if (fileDialog.ShowDialog(this) == DialogResult.OK)
						{
							// After the backup is written, the UI and this declaration's binding
							// are refreshed. Any exception from the backup is logged and shown as
							// an alert.
							_declarationManager.BackupDeclarationOnDisk(decl.SBMId, fileDialog.FileName, false);
							UpdateUI();
							BindingAddUpdateDeclaration(decl);
						}
					}
					catch (Exception ex)
					{
						VallaraLog.Exception(ex);
						VallaraAlert.Error(EdiDesktopStringsBase.BackupOnDiskFailureTitle, ex.Message);
					}
				}
			}
		}

		public void ImportCSV()
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "Fichiers CSV (*.csv)|*.csv";
			fileDialog.Title = EdiDesktopStringsBase.OpenFileBackupDialogTitle;
			if (fileDialog.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					// The declaration type comes from the current page's Tag cast to the type
					// enum. A failed cast or load is caught below and shown as an alert, and a
					// null result changes nothing.
					EdiDeclaration declLoadedFromCSV = _declarationManager.CreateDeclarationFromCSVFile((EdiDeclarationDeclarationTypeEnum)MainForm.CurrentPage.Tag,  fileDialog.FileName);
					if (declLoadedFromCSV != null)
					{
						BindingAddUpdateDeclaration(declLoadedFromCSV);
						// The imported declaration is sent at once unless the manual-send
						// preference is set. Then the tree for its type is updated and selected.
						if (!EaiPreferences.ManualySendDeclaration) 
						{
							_desktopService.SendDeclaration(declLoadedFromCSV, _sharedManager.VerifyLogin());
						}
						ManageTreeViewTypeDeclaration(declLoadedFromCSV.Type);
						MainForm.SelectItemTreeByType("Déclarations", declLoadedFromCSV.Type.ToString());
					}
				}
				catch (Exception ex)
				{
					VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, ex.Message);
				}
			}
		}

		public void ExportCSV()
		{
			List<EdiDeclaration> list = (List<EdiDeclaration>)_getListSelectedItems();

			// Exactly one selected declaration is required; zero or several give a warning and
			// return.
			if (list.Count != 1)
			{
				VallaraAlert.Warning(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.ErrorExportCSVMultiFile);
				return;
				}
			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.Filter = "Fichiers CSV (*.csv)|*.*";
			// The csv extension is added when the user types a file name without one.
			fileDialog.DefaultExt = "csv";
			fileDialog.Title = EdiDesktopStringsBase.SaveFileDialogTitle;
			if (fileDialog.ShowDialog(this) == DialogResult.OK)
			{
				_declarationManager.CreateCSVFileFromDeclaration(list[0],  fileDialog.FileName);
			}
		}

		protected override void RestoreSelectionFromFolder()
		{
			// Clears the folder name. The data sources are rebuilt only when notifications are
			// inactive, then the first head node is selected.
			_changeFolderName("");
			if (!ServiceCapabilities.Instance.NotificationActive)
			{
				_initDatasource();
			}
			DoSelectNode(_tvHead.Nodes[0]);
		}

		private void dialog_GridStyleDefaultApplied(object sender, EventArgs e)
		{
			RestoreDefaultView();
		}

		private void dialog_GridStyleCanceled(object sender, EventArgs e)
		{
            // Cancelling restores the configs held in _memoConf2 for the follow-up grid and
            // _memoConf for the status grid.
            EaiSerializationTools.LoadGridConfig(_gridEXFollowUp, _memoConf2, true);
			EaiSerializationTools.LoadGridConfig(_gridEXStatus, _memoConf, true);
        }

		private void dialog_GridStyleChanged(object sender, EventArgs e)
		{
			// Any filter mode other than None is normalised to Automatic.
			if (_gridEXFollowUp.FilterMode != FilterMode.None)
			{
				_gridEXFollowUp.FilterMode = FilterMode.Automatic;
			}
			EaiGridConfig conf = new EaiGridConfig();
			// The status grid copies the follow-up grid's style, but without a filter row or
			// group-by box.
			EaiSerializationTools.UpdateGridStyle(_gridEXFollowUp, conf);
			conf.GroupByBoxVisible = false;
			conf.FilterMode = FilterMode.None;
			EaiSerializationTools.LoadGridConfig(_gridEXStatus, conf);
		}

		private bool _hasDataRow()
		{
			// True only when FirstRow is non-negative, RowCount is positive and GetRow(0) does not
			// throw; any exception gives false.
			if (_gridEXFollowUp.FirstRow >= 0)
			{
				try
				{
					if (_gridEXFollowUp.RowCount > 0)
					{
						_gridEXFollowUp.GetRow(0);
					}
					else
					{
						return false;
					}
					return true;
				}
				catch
				{ }
			}

			return false;
		}

		private void _updateGridDetail()
		{
			// grid not loaded yet
			if (_declDataSource == null || !_gridEXStatus.Visible)
			{
				return;
			}

			// In purge mode, the SBMId of each selected row is read from its purge row. Any
			// failure clears the collected ids, and a new purge status source is built for each
			// call.
			if (!string.IsNullOrEmpty(_purgeFile))
			{
				ArrayList a = new ArrayList();
				try
				{
					foreach (GridEXSelectedItem item in _gridEXFollowUp.SelectedItems)
					{
						EaiPurgeGridRow row = (EaiPurgeGridRow)item.GetRow().DataRow;
						XmlElement elt = (XmlElement)row.UnderlyingObject;

						object rowValue = row.GetField("SBMId");
						if (rowValue != null)
						{
							a.Add(rowValue);
						}
					}
				}
				catch (Exception e)
				{
					a.Clear();
					VallaraLog.Debug(e);
				}
				EaiPurgeStatusGridDataSource srcDetail = new EaiPurgeStatusGridDataSource(_declarationManager, (EaiPurgeGridDataSource)_gridEXFollowUp.DataSource, a);
				_gridEXStatus.DataSource = srcDetail;
			}
			else
			{
				// The shared status source is reassigned only when another source is bound, so
				// ordinary selection changes do not rebind the grid.
				if (_gridEXStatus.DataSource != _statusDataSource)
				{
					_gridEXStatus.DataSource = _statusDataSource;
				}
				IList list = GetListSelectedItems(_gridEXFollowUp, true);
				_statusDataSource.SetDeclarations(list);
                _statusDataSource.DataSourceName = _type.ToString();
				if (_gridEXFollowUp.CurrentRow != null)
				{
					EdiDeclaration decl = _getDeclaration(_gridEXFollowUp.CurrentRow);
					if (decl != null)
					{
						// The name gets the current row's id as a prefix, so SBMId "42" with type
						// EdiDads gives "42/EdiDads".
						_statusDataSource.DataSourceName = decl.SBMId + "/" + _type.ToString();
					}
				}
			}
		}

		private void _initDatasource()
		{
			// Builds both sources and loads all declarations and all status details into them.
			_declDataSource = new EaiDeclGridDataSource(_declarationManager, _sharedManager);
			_statusDataSource = new EaiStatusGridDataSource(_declarationManager);

			_declDataSource.SetDataSource(_declarationManager.GetAllDeclarations());
			_statusDataSource.SetDataSource(_declarationManager.GetAllStatusDetails());

			VallaraList<EdiDeclarationVisuel> l = _declarationManager.GetAllDeclarationVisuels();
			for (int i = 0; i < l.Count; i++)
			{
				if (!string.IsNullOrEmpty(l[i].Label))
				{
					// Expansion flags are keyed "#" plus the visual's Label, and empty labels are
					// skipped. A later visual with the same label overwrites an earlier one.
					_htExpands["#" + l[i].Label] = l[i].IsExpanded.Value;
				}
			}
		}

		private void _showGrid(EdiDeclarationDeclarationTypeEnum type, EaiGridDataSource ds, List<EdiDeclarationNatureEnum> nature)
		{
			try
			{
                // Layout is suspended here and resumed in the outer finally, even when a step
                // throws.
                _gridEXFollowUp.SuspendLayout();

                _type = type;
				_nature = nature;
				if (nature != null && nature.Count > 0)
				{
					// Tag holds the nature list when any nature is given and the type otherwise,
					// so readers of Tag must handle both.
					this.Tag = nature;
				}
				else
				{
					this.Tag = type;
				}

				// Selects the first head node only in the "all" view, when nothing is selected and
				// no purge or filter-save file is active.
				if(_tvHead.SelectedNode == null && string.IsNullOrEmpty(_purgeFile) && string.IsNullOrEmpty(_filterSaveFile) && _type == EdiDeclarationDeclarationTypeEnum.Unknown)
				{
					_tvHead.SelectedNode = _tvHead.Nodes[0];
				}				

				// Panel uiPanel5 is shown only for a specific declaration type, and is removed for
				// the Unknown "all" view.
				if (_type == EdiDeclarationDeclarationTypeEnum.Unknown )
				{
					if (uiPanel0.Panels.Contains(uiPanel5))
					{
						uiPanel0.Panels.Remove(uiPanel5);
						uiPanel0.Refresh();
						Thread.SpinWait(10);
					}
				}
				else if (!uiPanel0.Panels.Contains(uiPanel5))
				{
					uiPanel0.Panels.Add(uiPanel5);
					uiPanel0.Refresh();
					Thread.SpinWait(10);
				}

				Cursor = Cursors.WaitCursor;
				
				// Clears the initial expansions, the selection and the filter row before the grid
				// may be rebound.
				_htInitExpands.Clear();
                _gridEXFollowUp.SelectedItems.Clear();
                
				this.ClearFilterRow(_gridEXFollowUp);
				this.BeginUpdateGrid();
				try
				{
					// Rebinds only when the source changes. The saved grid context is reloaded
					// inside Begin/EndUpdateGrid, and EndUpdateGrid runs even on failure.
					if (_gridEXFollowUp.DataSource != ds)
					{
						_gridEXFollowUp.SetDataBinding(ds, null);
					}

					_loadCurrentGridContext();
				}
				finally
				{
					this.EndUpdateGrid();
				}
				
				this.ManageViewFromGrid(_gridEXFollowUp);
				
				this._updatePermanentFilter();
				
				// The detail grid is updated here only when the follow-up grid becomes the current
				// grid.
				if (_currentGrid != _gridEXFollowUp)
				{
					CurrentGrid = this._gridEXFollowUp;
					this._updateGridDetail();
				}

                _gridEXFollowUp.HorizontalScrollPosition = 0;
			}
			finally
			{
				_gridEXFollowUp.ResumeLayout(true);

				// BeginInvoke queues _refreshGrid to run on the grid's UI thread after the current
				// message is processed, once layout has resumed.
				_gridEXFollowUp.BeginInvoke(new displayButtonDelegate(_refreshGrid));

                Cursor = Cursors.Default;
			}
		}

		private void _refreshGrid()
		{
			if (_gridEXFollowUp.View == Janus.Windows.GridEX.View.TableView)
			{
				// Clears the first cell's text on every visible row from FirstRow through
				// LastVisibleRow, then repaints. When only row 0 is visible, last is 0 and the
				// loop is skipped.
				int first = _gridEXFollowUp.FirstRow;
				int last = _gridEXFollowUp.LastVisibleRow(true);
				if (last > 0)
				{
					for (int i = first; i <= last; i++)
					{
						GridEXRow row = _gridEXFollowUp.GetRow(i);
						row.Cells[0].Text = "";
					}
				}
				_gridEXFollowUp.Refresh();
			}
		}

        private void _showGrid(EdiDeclarationDeclarationTypeEnum type, List<EdiDeclarationNatureEnum> nature)
		{
			// Ignored while _bFromPurgeTree is set.
			if (_bFromPurgeTree)
				return;

			EaiGridDataSource ds = _declDataSource;

            // The title is rebuilt only when no filter-save file is active. For example, natures
            // Mensuelle and FinContrat give the declaration label, the type label, then both
            // nature texts in parentheses, separated by a comma.
            if (string.IsNullOrEmpty(_filterSaveFile))
            {
                if (nature != null && nature.Count > 0)
                {
                    List<string> lst = new List<string>();
                    foreach (EdiDeclarationNatureEnum n in nature)
                    {
                        lst.Add(_getStringNature(n));
                    }
                    string arg = string.Join(", ", lst.ToArray());
                    TextTitle = string.Format("{0} - {1} ({2})", EdiDesktopStringsBase.DeclarationLabel, _getLabelType(type), arg);
                }
                else
                {
                    TextTitle = string.Format("{0} - {1}", EdiDesktopStringsBase.DeclarationLabel, _getLabelType(type));
                }

                _tvArchive.SelectedNode = null;
            }

			// Clearing _purgeFile takes the detail grid out of purge mode, and this overload
			// always shows _declDataSource.
			_purgeFile = string.Empty;

			_showGrid(type, ds, nature);
		}

		private string _getLabelType(EdiDeclarationDeclarationTypeEnum type)
		{
			// Gives the title label for a type. EdiAttestationEmployeur maps to AedText here but
			// to IconAedLabel in _getStringType.
			string label = null;
			switch (type)
			{
				case EdiDeclarationDeclarationTypeEnum.Dadsu_Assur:
					label = EdiDesktopStringsBase.IconDadsu_AssurLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDads:
					label = EdiDesktopStringsBase.IconDadsLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDna:
					label = EdiDesktopStringsBase.IconDnaLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDucs:
					label = EdiDesktopStringsBase.IconDucsLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDue:
					label = EdiDesktopStringsBase.IconDueLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiIjss:
					label = EdiDesktopStringsBase.IconIjssLabel;
					break;
					
				case EdiDeclarationDeclarationTypeEnum.EdiIjssInscription:
					label = EdiDesktopStringsBase.IconIjssInscriptionLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiTdfc:
					label = EdiDesktopStringsBase.IconTdfcLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiTva:
					label = EdiDesktopStringsBase.IconTvaLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiRibToIban:
					label = EdiDesktopStringsBase.IconRibLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiPaiement:
					label = EdiDesktopStringsBase.IconPaiementLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur:
					label = EdiDesktopStringsBase.AedText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiRequete:
					label = EdiDesktopStringsBase.IconEdiRequeteLabel;
					break;

                case EdiDeclarationDeclarationTypeEnum.EdiDsn:
                    label = EdiDesktopStringsBase.IconDsnLabel;
                    break;

				// Unknown stands for the "all declarations" view. Any type not listed here returns
				// null.
				case EdiDeclarationDeclarationTypeEnum.Unknown:
					label = EdiDesktopStringsBase.IconAllLabel;
					break;
			}
			return label;
		}

		private string _getStringType(EdiDeclarationDeclarationTypeEnum type)
		{
			// Unlike _getLabelType, an unlisted type gives an empty string rather than null.
			string s = string.Empty;
			switch (type)
			{
				case EdiDeclarationDeclarationTypeEnum.Unknown:
					s = EdiDesktopStringsBase.UnknownText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDads:
					s = EdiDesktopStringsBase.DadsText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiIjss:
					s = EdiDesktopStringsBase.IjssText;
					break;
					
				case EdiDeclarationDeclarationTypeEnum.EdiIjssInscription:
					s = EdiDesktopStringsBase.IjssInscriptionText;
					break;

				case EdiDeclarationDeclarationTypeEnum.Dadsu_Assur:
					s = EdiDesktopStringsBase.Dadsu_AssurText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDucs:
					s = EdiDesktopStringsBase.DucsText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiDue:
					s = EdiDesktopStringsBase.DueText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiTdfc:
					s = EdiDesktopStringsBase.TdfcText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiTva:
					s = EdiDesktopStringsBase.TvaText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiRibToIban:
					s = EdiDesktopStringsBase.RibText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiPaiement:
					s = EdiDesktopStringsBase.PaiementText;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur:
					s = EdiDesktopStringsBase.IconAedLabel;
					break;

				case EdiDeclarationDeclarationTypeEnum.EdiRequete:
					s = EdiDesktopStringsBase.EdiRequeteText;
					break;

                case EdiDeclarationDeclarationTypeEnum.EdiDsn:
                    s = EdiDesktopStringsBase.DsnText;
                    break;

			}
			return s;
		}

		private string _getStringNature(EdiDeclarationNatureEnum type)
		{
			// Any nature not listed gives an empty string.
			string s = string.Empty;

			switch (type)
			{
				case EdiDeclarationNatureEnum.ArretTravail:
					s = EdiDesktopStringsBase.ArretTravailText;
					break;

				case EdiDeclarationNatureEnum.FinContrat:
					s = EdiDesktopStringsBase.FinContratText;
					break;

				case EdiDeclarationNatureEnum.Historique:
					s = EdiDesktopStringsBase.HistoriqueText;
					break;

				case EdiDeclarationNatureEnum.Mensuelle:
					s = EdiDesktopStringsBase.MensuelleText;
					break;

				case EdiDeclarationNatureEnum.RepriseTravail:
					s = EdiDesktopStringsBase.RepriseTravailText;
					break;
			}
			return s;
		}

		private string _getStringNature(List<EdiDeclarationNatureEnum> nature)
		{
			// Appends each nature's text with no separator; a null or empty list gives an empty
			// string.
			string s = string.Empty;
			if (nature != null && nature.Count > 0)
			{
				foreach (EdiDeclarationNatureEnum en in nature)
				{
					s += _getStringNature(en);
				}
			}
			return s;
		}
	}
}
