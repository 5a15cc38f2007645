/*
 * Shows a grid page of EDI declarations and handles its toolbar buttons: importing backup files,
 * sending, viewing, editing, and building a 3519 refund declaration from a selected one by copying
 * identity data between two pivot objects. The rows shown come from _updatePermanentFilter, which
 * merges type, save-folder, archive and nature conditions with the per-column filters typed in the
 * grid's filter row. Group expansion is remembered in _htExpands, keyed by "#" plus the group
 * caption; _manageCollapsingRow writes it and _updateRow reads it back. When _purgeFile is set the
 * page runs in purge mode: the selection list stays empty, every group is expanded, and the
 * folder, archive and nature conditions are left out.
 */
namespace Eai.Services.Declarations.Desktop
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using Valdera.Kernel.Meta;
	using System.Windows.Forms;
	using System.Xml;

	using SageEdiTvaLib;

	using Janus.Windows.GridEX;
	using Janus.Windows.GridEX.EditControls;
	using Janus.Windows.UI.CommandBars;
	using Janus.Windows.UI.Tab;
	using Janus.Windows.EditControls;

    using Eai.Services.Declarations.Model.Declaration;
	using Valdera.Desktop.Forms;

	using Eai.Shell.Model.Services;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Security;

	using Eai.Services.Declarations.Protocol;
	using Valdera.Kernel.Collections;
	using Eai.Shell.Desktop;
	using Eai.Shell.Model.Shared;
    using Eai.Shell.Desktop.Main;
    using Eai.Shell.Desktop.Main.Serialization;
    using Eai.Shell.Bizlog.Main;
	using System.Text;

	/// <summary>
	/// Class EdiDeclarationPage.
	/// </summary>
	internal partial class EdiDeclarationPage : EaiGridPage
	{
		/// <summary>
		/// Gets the list selected items.
		/// </summary>
		/// <returns>The list</returns>
		private IList _getListSelectedItems()
		{
			// load items 
			IList lstItems = new List<EdiDeclaration>();

			// In purge mode the list stays empty, so callers such as the send and status buttons
			// get no selected declarations.
			if (string.IsNullOrEmpty(_purgeFile))
			{
				try
				{
					// Each selected grid item hands its row to the recursive helper, which fills
					// the same list through the ref argument.
					foreach (GridEXSelectedItem selectedItem in _gridEXFollowUp.SelectedItems)
						if (selectedItem != null)
							_getListSelectedItemsRec(selectedItem.GetRow(), ref lstItems);
				}
				catch (Exception exc)
				{
					// A failure while walking the selection is logged at debug level, and the
					// declarations gathered so far are returned rather than an error.
					VallaraLog.Debug(exc);
					return lstItems;
				}
			}

			return lstItems;
		}

		#region member functions
		/// <summary>
		/// Verifies the state from EDI status detail.
		/// </summary>
		private void _verifyStateFromEdiStatusDetail()
		{
			_desktopService.InitBase();
		}

		/// <summary>
		/// Updates the row.
		/// </summary>
		/// <param name="r">The r.</param>
		private void _updateRow(GridEXRow r)
		{
			// The begin/end pair brackets the expansion change. Only group rows, which have no
			// DataRow, are touched; a data row passes through unchanged.
			BeginUpdateGrid();

			string groupCaption = null;
			bool bDataRow = r.DataRow != null;

			if (!bDataRow)
			{ 
				// Group keys carry a "#" prefix, the same form _manageCollapsingRow stores, so a
				// caption "Mars" is looked up as "#Mars".
				groupCaption = "#" + r.GroupCaption;

				// A purge view opens every group. Otherwise a group listed in _htInitExpands is
				// left as it is, and any other group takes its remembered state from _htExpands or
				// starts collapsed.
				if (!string.IsNullOrEmpty(_purgeFile))
					r.Expanded = true;
				else
					if (!_htInitExpands.ContainsKey(groupCaption))
					{
						if (_htExpands.ContainsKey(groupCaption))
							r.Expanded = (bool)_htExpands[groupCaption];
						else
							r.Expanded = false;
					}
			}

			EndUpdateGrid();
		}

		/// <summary>
		/// Returns true as soon as one declaration not yet in a final status has a portal or
		/// composite status, so a single match is enough. With no such declaration, or none at all,
		/// it returns false.
		/// </summary>
		private bool _isUpdateAllEnable()
		{
			bool ret = false;
			VallaraList<EdiDeclaration> list = _declarationManager.GetDeclarations("IsFinalStatus = false", null, null);
			foreach(EdiDeclaration decl in list)
			{
				if (decl.IsEdiPortalStatus || decl.IsCompositeStatus)
				{
					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Imports the data from other pilote.
		/// </summary>
		private void _importDataFromOtherPilote()
		{
			// Imports one or more backup XML files. All files must carry the same login, and the
			// user confirms the portal credentials once. Each file is then imported; when "send
			// now" is chosen, direct declarations are sent or opened, while the others are removed
			// again.
			OpenFileDialog _openFile = new OpenFileDialog();

			_openFile.Filter = "Fichiers XML (*.xml)|*.xml";
			_openFile.Title = EdiDesktopStringsBase.OpenFileBackupDialogTitle;
			_openFile.Multiselect = true;

			if (_openFile.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					// The first pass collects the distinct logins found in the files. tabLogin
					// keeps the pair from the last file: its first entry is the login, and its
					// second is passed to the dialog after the password slot.
					ArrayList loginList = new ArrayList();
					string[] tabLogin = null;

					foreach (string filePath in _openFile.FileNames)
					{
						// An empty path ends the whole import without a message.
						if (filePath.Length == 0)
							return;

						tabLogin = _declarationManager.GetLoginFromBackupDeclaration(filePath);

						if (!loginList.Contains(tabLogin[0]))
							loginList.Add(tabLogin[0]);
					}

					// Files from two different logins cannot be imported together; the user is
					// warned and nothing is imported.
					if (loginList.Count > 1)
					{
						VallaraAlert.Warning(EaiShellDesktopBaseStrings.WarningText, EdiDesktopStringsBase.ImportMultiDeclaMultiLoginError);
						return;
					}

					if (tabLogin[0] != null)
					{
						EaiLogin loginPortalTeledec = _sharedManager.GetAuthorizationPortalLogin();
						EaiConnexionDialog loginDialog;
						if (loginPortalTeledec != null)
						{
							//Si le login de teledec existe et si les logins pointent sur le même dossier, on pré-remplit la pop up avec les infos teledec
							if (loginPortalTeledec.Login == tabLogin[0])
								loginDialog = new EaiConnexionDialog(tabLogin[0], loginPortalTeledec.DecryptPassword, tabLogin[1], false, false, true);
							else
								loginDialog = new EaiConnexionDialog(tabLogin[0], null, tabLogin[1], false, false, true);
						}
						else
							loginDialog = new EaiConnexionDialog(tabLogin[0], null, tabLogin[1], false, false, true);

						// Cancelling the login dialog imports nothing. Otherwise the portal login
						// name and password entered there are passed to every file's import.
						if (loginDialog.ShowDialog() == DialogResult.OK)
						{
							//Permet de charger le repertoire 'Declaration' dans le FilterSaveFile afin que les déclarations ajoutés par import y soient présents
							MainForm.SelectItemTreeByType("Déclarations", EdiDeclarationDeclarationTypeEnum.EdiDeclarationTypeIndirect.ToString());

							// Set when at least one non-direct declaration was imported with "send
							// now", so one error is shown after the loop instead of one per file.
							bool indirectDecralationWithSendNow = false;
							bool alreadyExist;
							foreach (string filePath in _openFile.FileNames)
							{
								// Reset for each file so that the "already exists" flag from one
								// import is not read for the next.
								alreadyExist = false;

                                EdiDeclaration declaration = _declarationManager.ImportBackupDeclaration(filePath, loginDialog.SagePortalLoginName, loginDialog.SagePortalPassword, ref alreadyExist);

								if (declaration != null)
								{
									// The imported declaration enters the grid first. A non-direct
									// one imported with "send now" is then removed from both the
									// grid and storage.
									BindingAddUpdateDeclaration(declaration);

									// With "send later" chosen, the imported declaration simply
									// stays in the grid.
									if (loginDialog.SendLater == false)
									{
										if (!_declarationManager.IsDeclarationTypeDirect(declaration.Type))
										{
											indirectDecralationWithSendNow = true;
											BindingDeleteDeclaration(declaration);
											_declarationManager.DeleteDeclarationWithVisuel(declaration);
										}
										else
											if (declaration.Type == EdiDeclarationDeclarationTypeEnum.EdiDeclarationTypeDirect)
											{
												// A declaration of the plain direct type opens in
												// the editor when the PDF form preference is on, and
												// is otherwise sent after being reloaded by SBMId.
												// Other direct types are always sent.
												if (EaiPreferences.ShowFormulaireTVAPDF)
													_desktopService.EditDeclaration(declaration, this);
												else
													_desktopService.SendDeclaration(_declarationManager.GetDeclaration(declaration.SBMId), _sharedManager.VerifyLogin());
											}
											else
												_desktopService.SendDeclaration(_declarationManager.GetDeclaration(declaration.SBMId), _sharedManager.VerifyLogin());
									}
								}
								else
									if (_openFile.FileNames.Length == 1)
									{
										// Only a single-file import explains a failure, telling an
										// existing declaration apart from a damaged file. In a
										// multi-file import a failed file is skipped silently.
										if (alreadyExist)
											VallaraAlert.Error(EdiDesktopStringsBase.ErrorImportDeclarationExist);
										else
											VallaraAlert.Error(EdiDesktopStringsBase.FichierImportAltere);
									}		
							}
							if (indirectDecralationWithSendNow)
								VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStrings.ErrorImportToIndirect(ServiceCapabilities.Instance.FullApplicationName));
						}
					}
				}
				catch (Exception exc)
				{
					// Any exception stops the remaining files; it is logged and shown with its
					// message.
					VallaraLog.Exception(exc);
					VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.ImportBackupFailure + "\n" + exc.Message);
				}

				// Reached after the import loop or a caught exception; the early returns above
				// skip this tree refresh.
				ManageTreeViewTypeDeclaration();
			}
		}

        /// <summary>
        /// Managers the collapsing row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="expand">if set to <c>true</c> [expand].</param>
        private void _manageCollapsingRow(GridEXRow row, bool expand)
        {
            // While _canRaiseGridEvent is above zero, expand and collapse events change no stored
            // state.
            if (_canRaiseGridEvent > 0)
                return;

            if (row.RowType == RowType.GroupHeader)
            {
                if (expand)
                {
                    // Expanding stores the state in the manager by label and in _htExpands, where
                    // _updateRow reads it back.
                    _declarationManager.ChangeDeclarationVisuelExpandByLabel(row.GroupCaption, expand);

                    _htExpands["#" + row.GroupCaption] = expand;
                }
                else
                {
                    // Collapsing forgets the group: its key leaves _htExpands and every visuel
                    // record with that label is deleted.
                    if (_htExpands.ContainsKey("#" + row.GroupCaption))
                        _htExpands.Remove("#" + row.GroupCaption);

                    VallaraList<EdiDeclarationVisuel> visuelList = _declarationManager.GetDeclarationVisuels("Label=" + VallaraString.Quote(row.GroupCaption), "", "");
                    // All deletions run in one transaction scope, committed by
                    // validateTransactionScope. Each record is fetched again by InstanceId before
                    // Delete is called on it.
                    using (VallaraTransactionScope scope = new VallaraTransactionScope(_declarationManager.MainManager))
                    {
                        for(int i =0; i < visuelList.Count; i++)
                        {
                            EdiDeclarationVisuel visuel = _declarationManager.GetDeclarationVisuel(visuelList[i].InstanceId);
                            visuel.Delete();
                        }
                        validateTransactionScope(scope);
                    }
                }
            }
        }

		private void _updatePermanentFilter()
		{
			// The current row index is saved so the selection can be restored after the filter is
			// rebuilt.
			int rowSelectionSaved = _gridEXFollowUp.Row;
			// The filter is rebuilt from scratch on every call. Its root condition is on the type
			// column and starts equal to AffacturageText, which is all a purge view keeps apart
			// from the filter row's conditions.
			_filter = new GridEXFilterCondition(_gridEXFollowUp.RootTable.Columns[COLUMNNAME_TYPEDECL], ConditionOperator.Equal, (object)EdiDesktopStringsBase.AffacturageText);

			BeginUpdateGrid();

			try
			{
				if (string.IsNullOrEmpty(_purgeFile))
				{
					_folderFilter = new GridEXFilterCondition(_gridEXFollowUp.RootTable.Columns[COLUMNNAME_SAVEFOLDER], ConditionOperator.Contains, _filterSaveFile);
					_filter.AddCondition(_folderFilter);
					// Archived declarations leave the page; Désarchiver brings them back.
					_filter.AddCondition(new GridEXFilterCondition(_gridEXFollowUp.RootTable.Columns[COLUMNNAME_ISARCHIVE], ConditionOperator.Equal, false));

					// On the indirect page the type value stays AffacturageText.
					if (_type == EdiDeclarationDeclarationTypeEnum.EdiDeclarationTypeIndirect)
					{
						_filter.ConditionOperator = ConditionOperator.Equal;
						_filter.Value1 = EdiDesktopStringsBase.AffacturageText;
					}
					else
					{
						// The type column holds the business layer's label of the row's type; the "all"
						// page (Unknown) and the nature pages (AllNature) keep every type.
						_filter.ConditionOperator = ConditionOperator.Equal;
						_filter.Value1 = _type == EdiDeclarationDeclarationTypeEnum.Unknown || _type == EdiDeclarationDeclarationTypeEnum.AllNature ? null : _declarationManager.ConvertStringDeclarationTypeEnumToLabel(_type);
					}

					// Without a save folder, only rows whose folder column is null are kept; with
					// one, only rows whose folder contains _filterSaveFile are kept.
					if(string.IsNullOrEmpty(_filterSaveFile))
                    {
						_folderFilter.ConditionOperator = ConditionOperator.IsNull;
						_folderFilter.Value1 = null;
					}
                    else
                    {
						_folderFilter.ConditionOperator = ConditionOperator.Contains;
						_folderFilter.Value1 = _filterSaveFile;
					}


                    // Each nature in _nature adds a Contains condition on the nature column. These
                    // conditions are joined with Or inside one group, so a row matching any listed
                    // nature passes.
                    if (_nature != null && _nature.Count > 0)
                    {
                        GridEXFilterCondition natFilter = new GridEXFilterCondition();
                        GridEXFilterCondition natValue;
                        foreach (EdiDeclarationNatureEnum e in _nature)
                        {
                            natValue = new GridEXFilterCondition(_gridEXFollowUp.RootTable.Columns[COLUMNNAME_NATURE], ConditionOperator.Contains, _getStringNature(e));
                            natFilter.AddCondition(LogicalOperator.Or, natValue);
                        }
                        _filter.AddCondition(natFilter);
                    }
				}

				// The grid row is moved to the filter row while its cells are read. Each cell's
				// column filter, when CreateColumnFilter returns one, is added to the permanent
				// filter.
				if (_gridEXFollowUp.FilterRow != null)
				{
					_gridEXFollowUp.Row = _gridEXFollowUp.FilterRow.Position;
					for (int i = 0; i < _gridEXFollowUp.FilterRow.Cells.Count; i++)
					{
						GridEXFilterCondition filterColumn = CreateColumnFilter(_gridEXFollowUp.FilterRow.Cells[i].Column, true);

						if (filterColumn != null)
							_filter.AddCondition(filterColumn);
					}
				}

				// The merged filter replaces whatever the grid showed before, and the record count
				// in the title is then refreshed.
				_gridEXFollowUp.RootTable.ApplyFilter(_filter);
				_showRowCount();
			}
			catch(Exception exc)
			{
				// A failure while building or applying the filter is only logged; the finally
				// block still restores the row and ends the update.
				VallaraLog.Debug(exc);
			}
			finally
			{
				try
				{
					_gridEXFollowUp.Row = rowSelectionSaved;
				}
				catch
				{
					//Bof mais ça permet de faire un row fix si jamais on a déjà exploité
					//la premiere ligne de la grille et qu'il n'y a pas d'autre ligne à afficher
					//a la suite des modifications de filtre permanent par exemple
					_gridEXFollowUp.MoveFirst();
				}
				// EndUpdateGrid runs whether or not the filter was applied, which keeps it paired
				// with the BeginUpdateGrid above.
				EndUpdateGrid();
			}

			// Runs after the update so that selection-dependent code sees the row left current by
			// the new filter.
			ExecSelectionChanged(_gridEXFollowUp);
		}

		/// <summary>
		/// Puts the count of the rows shown into the title's "[0 éléments]" (DeclarationLabel).
		/// </summary>
		private void _showRowCount()
		{
			// Every "[" followed by digits and a space receives the grid's record count. For
			// example, "Déclarations [12 éléments]" with 5 records becomes "Déclarations [5
			// éléments]"; a title without that pattern is left unchanged.
			TextTitle = System.Text.RegularExpressions.Regex.Replace(TextTitle, @"\[\d+ ", "[" + _gridEXFollowUp.RecordCount + " ");
		}

		/// <summary>
		/// Reads the user filter.
		/// </summary>
		/// <returns></returns>
		private string _readUserFilter()
		{
			return CreateStringUserFilter(_gridEXFollowUp);
		}

		/// <summary>
		/// Sets the user filter.
		/// </summary>
		/// <param name="s">The s.</param>
		private void _setUserFilter(string s)
		{
			// Rebuilding the permanent filter afterwards merges the newly set filter row with the
			// type, folder and nature conditions.
			CreateUserFilter(_gridEXFollowUp, s);
			_updatePermanentFilter();
		}
		#endregion

		/// <summary>
		/// Handles the Load event of the EdiDeclarationPage control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void EdiDeclarationPage_Load(object sender, EventArgs e)
        {
            // The page loads only once; later Load events return at once.
            if (_bLoaded)
                return;

            _bLoaded = true;

            _tvArchive.BeginUpdate();
            try
            {
                _tvArchive.Nodes.Clear();

                // The archive tree is rebuilt from its saved form. If that yields nothing, a root
                // node is created, and a "Divers" child is added when the root has none, so
                // Nodes[0] exists for the code below.
                EaiSerializationTools.DeserializeTreeView(_tvArchive, "3", "Informations sauvegardées", 1, 3, 4);
                if (_tvArchive.Nodes.Count == 0)
                    _tvArchive.Nodes.Add("Informations sauvegardées");

                if (_tvArchive.Nodes[0].Nodes.Count == 0)
                    _tvArchive.Nodes[0].Nodes.Add("Divers");
			}
            finally
            {
                _tvArchive.EndUpdate();
            }

			_sharedManager.DownloadAllStyleSheet();

			// Two notification servers, one for the client and one for workstation information,
			// start only when notifications are active.
			if (ServiceCapabilities.Instance.NotificationActive)
			{
				_notificationServer.StartNotificationServer(TypeNotificationServerEdi.Client);
				_notificationServer.StartNotificationServer(TypeNotificationServerEdi.WorkstationInformations);
			}

			// The type tree is built last and its first node is scrolled into view, so _tvHead
			// must hold a node by then.
			ManageTreeViewTypeDeclaration();
			_tvHead.Nodes[0].EnsureVisible();
        }

        /// <summary>
        /// Copies the twelve address fields listed into the target's existing address object,
        /// writing it in place rather than replacing it.
        /// </summary>
        private void _copyTvaAddress(IEdiTVAAdresse from, IEdiTVAAdresse to)
        {
            to.BureauDistributeur = from.BureauDistributeur;
            to.CodeEtendu         = from.CodeEtendu;
            to.CodeInsee          = from.CodeInsee;
            to.CodePays           = from.CodePays        ;
            to.CodePostal         = from.CodePostal      ;
            to.Complement         = from.Complement      ;
            to.Entree             = from.Entree          ;
            to.Lieudit            = from.Lieudit         ;
            to.Numero             = from.Numero          ;       
            to.Pays               = from.Pays            ;
            to.Ville              = from.Ville           ;
            to.Voie               = from.Voie            ;
        }

        /// <summary>
        /// Only the start and end of the declaration period are copied.
        /// </summary>
        private void _copyTvaDeclarationPeriod(IEdiTVADeclaration from, IEdiTVADeclaration to)
        {
            to.Debut = from.Debut;
            to.Fin = from.Fin;
        }

        /// <summary>
        /// The representative's address is filled through _copyTvaAddress before its own contact
        /// and legal fields.
        /// </summary>
        private void _copyTvaRepresentant(IEdiTVARepresentant from, IEdiTVARepresentant to)
        {
            IEdiTVAAdresse addr = to.Adresse;   // always needed
            _copyTvaAddress(      from.Adresse,      to.Adresse);
            to.EMail          = from.EMail;
            to.FormeJuridique = from.FormeJuridique;
            to.Nom            = from.Nom;          
            to.Qualite        = from.Qualite;      
            to.Telephone      = from.Telephone;    
        }

        /// <summary>
        /// Copies the sender block, including the application code, name and version.
        /// </summary>
        private void _copyTvaEmetteur(IEdiEmetteur2 from, IEdiEmetteur2 to)
        {
            to.Code             = from.Code;             
            to.CodeApplication  = from.CodeApplication;  
            to.EMail            = from.EMail;            
            to.Nom              = from.Nom;              
            to.NomApplication   = from.NomApplication;   
            to.SMS              = from.SMS;              
            to.VersionApplication = from.VersionApplication;       
        }

        /// <summary>
        /// As for the representative, the address is copied first, then the contact fields and
        /// SIRET.
        /// </summary>
        private void _copyTvaRedacteur(IEdiTVARedacteur from, IEdiTVARedacteur to)
        {
            _copyTvaAddress(from.Adresse, to.Adresse);
            to.EMail     = from.EMail;
            to.Nom       = from.Nom;
            to.SMS       = from.SMS;
            to.SIRET     = from.SIRET;
            to.Telephone = from.Telephone;
        }

        /// <summary>
        /// Representant is assigned here as a plain value, separate from the representative object
        /// that _copyTvaRepresentant fills.
        /// </summary>
        private void _copyTvaRedevable(IEdiTVARedevable2 from, IEdiTVARedevable2 to)
        {
            _copyTvaAddress(from.Adresse, to.Adresse);
            to.DateRedressement = from.DateRedressement;
            to.EMail = from.EMail;
            to.Fonction = from.Fonction;
            to.FRP = from.FRP;
            to.NomSociete = from.NomSociete;
            to.OCFI = from.OCFI;
            to.Representant = from.Representant;
            to.SIRET = from.SIRET;
            to.Telephone = from.Telephone;
            to.TVAIntracom = from.TVAIntracom;
        }

        /// <summary>
        /// The identification block is copied in three parts: the declaration period, Redevable and
        /// Representant.
        /// </summary>
        private void _copyTvaIdentif(IEdiTVAIdentif8 from, IEdiTVAIdentif8 to)
        {
            _copyTvaDeclarationPeriod(from.Declaration, to.Declaration);
            _copyTvaRedevable(from.Redevable, to.Redevable);
            _copyTvaRepresentant(from.Representant, to.Representant);
        }

        /// <summary>
        /// Entry point of the copy chain used by the refund builder. It carries Emetteur, Identif,
        /// NumDossier and Redacteur from the original pivot to the new one; forms and taxes are not
        /// copied.
        /// </summary>
        private void _copyTvaPivot(IEdiTVAPivot12 from, IEdiTVAPivot12 to)
        {
            _copyTvaEmetteur(from.Emetteur, to.Emetteur);
            _copyTvaIdentif(from.Identif, to.Identif);
            to.NumDossier = from.NumDossier;
            _copyTvaRedacteur(from.Redacteur, to.Redacteur);
        }

        private void _buttonImport_Click(object sender, EventArgs e)
        {
            _importDataFromOtherPilote();
        }
        private void _barItemRefresh_Click(object sender, EventArgs e)
        {
            _refreshAll();
        }

        private void _buttonSave_Click(object sender, EventArgs e)
        {
            ExportDeclaration();
        }

        private void _buttonSentDeclaration_Click(object sender, EventArgs e)
        {
            // Sends each selected declaration in None, ReadyToBeSent or ReadyToSend status that is
            // not already being sent; any other declaration is skipped without a message.
            IList itemsSelected = _getListSelectedItems();

            bool confirm = true;
            // Only a multi-selection asks for confirmation; a single declaration is sent directly.
            if (itemsSelected.Count > 1)
                confirm = VallaraAlert.Confirm(ServiceCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.QuestionSendMultiDeclaration, true);

            if (confirm)
                foreach (EdiDeclaration ec in itemsSelected)
                    if ((ec.Status == DeclarationBizlogStatusEnum.None || ec.Status == DeclarationBizlogStatusEnum.ReadyToBeSent || ec.Status == DeclarationBizlogStatusEnum.ReadyToSend) && (!_isSending(ec.SBMId)))
                    {
                        // The stored login is looked up by the portal name followed by the
                        // declaration's SBMId, so each declaration has its own login entry.
                        EaiLogin login = _sharedManager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName + ec.SBMId);
                        // Without a stored login, the shared login must verify or a portal login
                        // must be created, or else the declaration is skipped.
                        if (login != null)
                        {
                            // A stored login without a password asks for one. Cancelling skips
                            // this declaration; OK saves the entered password into the login.
                            if (String.IsNullOrEmpty(login.DecryptPassword))
                            {
                                object[] tabInfo = AskLoginPassword(login.Login, false);
                                if ((int)tabInfo[0] != (int)DialogResult.OK)
                                    continue;

                                login.ModifyLogin(login.ServiceName, login.Login, (string)tabInfo[1], login.KeepPassword);
                            }
                        }
                        else
                            if (!_sharedManager.VerifyLogin() && !MainForm.CreatePortalLogin(((EdiDeclaration)itemsSelected[0]).SerialNumber))
                                continue;

                        // A declaration whose document fails its checksum is marked
                        // UnBreakable_LocalError and refreshed in the grid. With one declaration
                        // selected an error is shown and sending stops; with several, the loop
                        // moves on to the next.
                        if (!ec.VerifyChecksumDocument())
                        {
                            ec.UpdateFinalStatus(DeclarationBizlogStatusEnum.UnBreakable_LocalError, true);
                            BindingAddUpdateDeclaration(ec);
                            if (itemsSelected.Count == 1)
                            {
                                VallaraAlert.Error(EdiDesktopStringsBase.DeclarationErrorChecksumMessage);
                                return;
                            }
                            continue;
                        }

                        try
                        {
                            // The send button is disabled before each send, and this method never
                            // re-enables it.
                            _buttonSentDeclaration.Enabled = false;
                            _desktopService.SendDeclaration(ec, true);
                        }
                        catch (Exception exc)
                        {
                            // A send failure calls AllowedApplicationToClose(true, true) and is
                            // logged, and the loop continues with the next declaration.
                            MainForm.AllowedApplicationToClose(true, true);
                            VallaraLog.Exception(exc);
                        }
                    }
        }

        private void _btnImprimer_Click(object sender, EventArgs e)
        {
            Print();
        }

        private void _btnBilan_Click(object sender, EventArgs e)
        {
            EdiDeclaration declaration = _getDeclaration(_gridEXFollowUp.GetRow());
            if (declaration != null)
            {
                // The "bilan" prefix is passed to _buildHtmlFileName; a null result shows nothing.
                string filePath = _buildHtmlFileName("bilan", declaration);
                if (filePath != null)
                {
                    try
                    {
                        // Viewer failures get the same handling as the preview and edit buttons:
                        // AllowedApplicationToClose(true, true), then a log entry.
                        _desktopService.ShowViewer(filePath, EdiDesktopStringsBase.BilanTitleBar, _type);
                    }
                    catch (Exception exc)
                    {
                        MainForm.AllowedApplicationToClose(true, true);
                        VallaraLog.Exception(exc);
                    }
                }
            }
        }

        private void _btnShowAed_Click(object sender, EventArgs e)
        {
            EdiDeclaration declaration = _getDeclaration(_gridEXFollowUp.GetRow());
            if (declaration == null)
                return;
            // Attestations are looked for in a subfolder of CommonFolder named from the
            // declaration's CreationStamp in yyyy-MM form. When that folder does not exist, the
            // dialog opens on the parent AttestationEmployeur folder.
            string folder = EaiPreferences.CommonFolder + "\\Pdf\\AttestationEmployeur\\" + declaration.CreationStamp.ToString("yyyy-MM", null);

            OpenFileDialog _openFile = new OpenFileDialog();

            if (System.IO.Directory.Exists(folder))
                _openFile.InitialDirectory = folder;
            else
                _openFile.InitialDirectory = EaiPreferences.CommonFolder + "\\Pdf\\AttestationEmployeur";

            _openFile.Multiselect = true;

            // Each chosen file is opened by the shell with its associated program, one process per
            // file.
            if (_openFile.ShowDialog(this) == DialogResult.OK)
            {
                foreach (string filePath in _openFile.FileNames)
                {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(filePath);
                    System.Diagnostics.Process.Start(startInfo);
                }
            }
        }

        private void _btnApercu_Click(object sender, EventArgs e)
        {
            EdiDeclaration declaration = _getDeclaration(_gridEXFollowUp.GetRow());
            if (declaration != null)
            {
                // An empty prefix asks _buildHtmlFileName for the plain preview file rather than
                // the "bilan" one.
                string filePath = _buildHtmlFileName("", declaration);
                if (filePath != null)
                {
                    try
                    {
                        _desktopService.ShowViewer(filePath, EdiDesktopStringsBase.ShowViewerTitleBar, _type);
                    }
                    catch (Exception exc)
                    {
                        MainForm.AllowedApplicationToClose(true, true);
                        VallaraLog.Exception(exc);
                    }
                }
            }
        }

        private void _buttonUpdate_Click(object sender, EventArgs e)
        {
            // Only the first selected declaration is passed; with no selection the status request
            // receives null.
            IList itemsSelected = _getListSelectedItems();
            if(itemsSelected.Count > 0)
                _desktopService.GetStatus((EdiDeclaration)itemsSelected[0]);
            else
                _desktopService.GetStatus(null);

			// The refresh-all button is disabled after a status request. UpdatedBtnRefreshAll can
			// set it again from any thread.
			UpdatedBtnRefreshAll(false);
		}

        private void _buttonEdit_Click(object sender, EventArgs e)
        {
            GridEXRow r = _gridEXFollowUp.GetRow();

            // Only a record row opens the editor; group headers and other row types do nothing.
            if (r != null && r.RowType == RowType.Record)
            {
                EdiDeclaration ecip = _getDeclaration(r);
                if (ecip != null)
                {
                    try
                    {
                        _desktopService.EditDeclaration(ecip, this);
                    }
                    catch (Exception exc)
                    {
                        MainForm.AllowedApplicationToClose(true, true);
                        VallaraLog.Exception(exc);
                    }
                }
            }
        }

        private void _btnRemboursement_Click(object sender, EventArgs e)
        {
            _creerRemboursement3519();
        }

        private void _creerRemboursement3519()
        {
            // Builds a 3519 refund declaration from the selected record. The original document is
            // read into a pivot and checked, its identity data is copied into a new pivot holding
            // only a 3519 form, and the result is stored as a new declaration's document and
            // opened in the editor.
            GridEXRow r = _gridEXFollowUp.GetRow();

            if (r != null && r.RowType == RowType.Record)
            {
                EdiDeclaration initialDeclaration = _getDeclaration(r);
                if (initialDeclaration != null)
                {
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, the document resolves no external entities or
                    // DTDs while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(initialDeclaration.GetDeclarationDocument(false));
                    if (doc != null)
                    {
                        EdiTVAPivot12 pivotOrig = new EdiTVAPivot12Class();
                        try
                        {
                            pivotOrig.Read(doc.InnerXml);
                        }
                        catch (Exception exc)
                        {
                            VallaraAlert.Error(exc.Message);
                            return;
                        }

                        // A document whose only form is 3519 is refused, as is one with neither a
                        // tvar1015 nor a tvar3514preela form; both cases show the same error.
                        if (pivotOrig.Formulaires.get_Formulaire(EdiTVAFormulaireType.tvar3519) != null 
                            && pivotOrig.Formulaires.Count == 1)
                        {
                            VallaraAlert.Error(EdiDesktopStringsBase.Err3519Without3310or3514);
                            return;
                        }

                        if(pivotOrig.Formulaires.get_Formulaire(EdiTVAFormulaireType.tvar1015) == null && pivotOrig.Formulaires.get_Formulaire(EdiTVAFormulaireType.tvar3514preela) == null)
                        {
                            VallaraAlert.Error(EdiDesktopStringsBase.Err3519Without3310or3514);
                            return;
                        }

                        // The new pivot gets a single 3519 form with a "DH" tax set to 1 before
                        // the identity data is copied in.
                        EdiTVAPivot12 pivotRemb = new EdiTVAPivot12Class();
                        pivotRemb.Formulaires.AddNew(EdiTVAFormulaireType.tvar3519);
                        IEdiTVAFormulaire2 frml3519 = pivotRemb.Formulaires.get_Formulaire(EdiTVAFormulaireType.tvar3519);
                        IEdiTVATaxe tax = frml3519.Taxes.AddNew("DH");
                        tax.Valeur = 1;

                        _copyTvaPivot(pivotOrig, pivotRemb);
                        // SocieteFrancaise is set to 1 on the copy whatever the original holds.
                        pivotRemb.Identif.SocieteFrancaise = 1 ;
                        // The duplicate is bound into the grid before its document exists; its
                        // CreationStamp and SBMId name the document file.
                        EdiDeclaration newDeclaration = initialDeclaration.DuplicateDeclaration();
                        BindingAddUpdateDeclaration(newDeclaration);

                        // Write the XML temporary file 
                        String tmpFilename = System.IO.Path.GetTempFileName();

                        // Builds a path relative to the document store. For SBMId 42 and a stamp
                        // in month MM of year YYYY, it gives "\Declaration
                        // documents\YYYY-MM\YYYY-MM-DD-42.xml".
                        String pfname = "\\Declaration documents\\"
                            + newDeclaration.CreationStamp.Format("yyyy-MM", CultureInfo.InvariantCulture)
                            +"\\";
                        pfname += newDeclaration.CreationStamp.Format("yyyy-MM-dd-", CultureInfo.InvariantCulture) + newDeclaration.SBMId + ".xml";

                        // The pivot is serialized with Write2 and written to a temporary file as
                        // UTF-8 bytes.
                        using (System.IO.FileStream xmlfile = new System.IO.FileStream(tmpFilename, System.IO.FileMode.Create))
                        {
                            String str = pivotRemb.Write2();
                            byte[] data = System.Text.Encoding.UTF8.GetBytes(str); 
                            xmlfile.Write(data,0, data.Length);
                            xmlfile.Close();
                        }
                        // Outside Bizlog mode the temporary file is uploaded under the relative
                        // path. In Bizlog mode it is copied below CommonFolder, and File.Copy
                        // throws if the target file already exists.
                        if (EaiPreferences.IsBizlog == false)
                        {
                            using (System.IO.FileStream xmlfile = new System.IO.FileStream(tmpFilename, System.IO.FileMode.Open))
                            {
                                _declarationManager.MainManager.EaiMainManager.SharedManager.DataUpload(pfname, xmlfile);
                                xmlfile.Close();
                            }
                        }
                        else
                        {
                            string destFileName = EaiPreferences.CommonFolder + pfname;
                            System.IO.File.Copy(tmpFilename, destFileName);
                        }

						// The checksum is written only once the document is stored; the editor
						// then opens the new declaration.
						newDeclaration.WriteChecksumDeclaration();
						try
                        {
                            _desktopService.EditDeclaration(newDeclaration, this, false, true);
                        }
                        catch (Exception exc)
                        {
                            MainForm.AllowedApplicationToClose(true, true);
                            VallaraLog.Exception(exc);
                        }
                    }
                    else
                        VallaraAlert.Error("Fichier de déclaration inexistant");
                }
            }
        }

		public void UpdatedBtnRefreshAll(Boolean enable)
		{
			// When called from a worker thread, the call is marshalled to the UI thread with
			// Invoke and the button is set there; on the UI thread it is set directly.
			if (InvokeRequired)
			{
				object[] param = new object[1];
				param[0] = enable;
				Invoke(new DelegateUpdatedBtnRefreshAll(UpdatedBtnRefreshAll), param);
			}
			else
            {
                _buttonUpdateDeclarationStatus.Enabled = enable;
            }
		}

		#region Overriden members
			/// <summary>
			/// The page does not count as an archive action, yet archiving stays enabled for it.
			/// </summary>
			public override bool IsArchiveAction() { return false; }
			public override bool ArchiveEnabled() { return true; }
			
		#endregion
	}
}
