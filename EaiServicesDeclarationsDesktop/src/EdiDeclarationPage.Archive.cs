/*
 * Archives and restores declarations and their status details, keeps the declaration and status
 * grids bound to the data sources, and rebuilds the declaration-type tree and folder drag-and-drop
 * for the page. Archive changes run in a VallaraTransactionScope that validateTransactionScope
 * commits, and only then are the changed objects pushed into the grids through the Binding*
 * methods. The _filterSaveFile and _type fields, set elsewhere on the page, choose which archived
 * records DesarchiveItems restores. DoWork is an endless polling loop for a background thread. Its
 * refreshes, like the other UI entry points here, re-enter themselves on the window's thread
 * through Invoke.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Eai.Shell.Desktop.Main;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Model.Declaration;
using Janus.Windows.GridEX;
using Valdera.Desktop.Forms;
using Eai.Shell.Model.Services;
using System.Globalization;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using System.Drawing;
using Valdera.Kernel.Collections;
using Eai.Shell.Bizlog.Main;

namespace Eai.Services.Declarations.Desktop
{
    internal partial class EdiDeclarationPage : EaiGridPage
    {
        /// <summary>
        /// Restores archived declarations and then their archived status details. When the page is
        /// filtered on a save folder it restores that folder's records, otherwise the unfoldered
        /// records, narrowed by _type unless _type is Unknown. Returns true only when at least one
        /// declaration was found, because iCountItems is set from the declaration count alone.
        /// </summary>
        public override bool DesarchiveItems()
        {
            int iCountItems = 0;

            // Clears the follow-up grid selection before rows are added or updated.
            _gridEXFollowUp.SelectedItems.Clear();

            // A non-empty _filterSaveFile means the page is showing a save folder, so only
            // archived items stored in that folder are restored.
            if (!string.IsNullOrEmpty(_filterSaveFile))
            {
                // Declarations
                string criteria = string.Format("IsArchive = true AND SaveFolder = {0}", VallaraString.Quote(_filterSaveFile));

                // These are query results. Each one is loaded again by InstanceId inside the
                // transaction below, so the change is made on an object the scope can commit.
                IList<EdiDeclaration> decls = _declarationManager.GetDeclarations(criteria, "", "");
                iCountItems = decls.Count;
                if (iCountItems > 0)
                {
                    EdiDeclaration[] tabDecls = new EdiDeclaration[iCountItems];

                    // All un-archive flags are set inside one scope and committed together before
                    // any grid row is touched.
                    using (VallaraTransactionScope scope = new VallaraTransactionScope(_declarationManager.MainManager))
                    {
                        var i = 0;
                        foreach (EdiDeclaration decl in decls)
                        {
                            // Load the declaration to write changes
                            EdiDeclaration declToUnArchive = _declarationManager.GetDeclaration(decl.InstanceId);

                            // Declaration un-archive
                            declToUnArchive.IsArchive = false;

                            // The reloaded objects are kept in the array so the grid is bound to
                            // the committed instances and not to the query results.
                            tabDecls[i] = declToUnArchive;

                            ++i;
                        }

                        // The commit result is not checked here, so the grid binding below runs
                        // whether or not the commit was accepted.
                        validateTransactionScope(scope);
                    }

                    // Each restored declaration is added to the grid, or its existing row is
                    // updated.
                    foreach (EdiDeclaration decl in tabDecls)
                    {
                        BindingAddUpdateDeclaration(decl);
                    }

                    // Status
                    IList<EdiStatusDetail> status = _declarationManager.GetStatusDetails(criteria, "", "");

                    if (iCountItems == 0)
                        iCountItems = status.Count;

                    // Status details use the same criteria string, so only statuses archived in
                    // the same save folder are restored. This block is reached only when at least
                    // one declaration was restored.
                    if (status.Count > 0)
                    {
                        EdiStatusDetail[] tabStatus = new EdiStatusDetail[status.Count];
                        // The status details get their own scope and commit, separate from the
                        // declarations committed above.
                        using (VallaraTransactionScope scope1 = new VallaraTransactionScope(_declarationManager.MainManager))
                        {
                            var i1 = 0;
                            foreach (EdiStatusDetail stat in status)
                            {
                                // Load the declaration to write changes
                                EdiStatusDetail statsToUnArchive = _declarationManager.GetStatusDetail(stat.InstanceId);

                                tabStatus[i1] = statsToUnArchive;

                                // Declaration un-archive
                                statsToUnArchive.IsArchive = false;

                                ++i1;
                            }

                            validateTransactionScope(scope1);
                        }

                        // BindingAddUpdateStatus adds a new status row only when its declaration
                        // is selected in the current grid. Statuses already in the grid are
                        // updated.
                        foreach (EdiStatusDetail stat in tabStatus)
                        {
                            BindingAddUpdateStatus(stat);
                        }
                    }
                }
            }
            else
            {
                // Without a save-folder filter, only archived items that are not in any folder
                // (empty SaveFolder) are restored.
                IList<EdiDeclaration> decls = null;

                // Unknown stands for "all types", so no type filter is applied.
                if (_type == EdiDeclarationDeclarationTypeEnum.Unknown)
                {
                    string strCond = "IsArchive = true AND SaveFolder = ''";
                    decls = _declarationManager.GetDeclarations(strCond, "", "");
                }
                else
                {
                    string strCond = "IsArchive = true AND SaveFolder = ''";
                    // For a specific type, the typed list is filtered with the same condition and
                    // then made writeable before use.
                    decls = _declarationManager.GetDeclarationByType(_type).SuchThat(strCond).MakeWriteable();
                }

                // From here on, the steps match the save-folder branch: reload, un-archive,
                // commit, then bind.
                iCountItems = decls.Count;
                if (iCountItems > 0)
                {

                    EdiDeclaration[] tabDecls = new EdiDeclaration[iCountItems];

                    using (VallaraTransactionScope scope = new VallaraTransactionScope(_declarationManager.MainManager))
                    {
                        var i = 0;
                        foreach (EdiDeclaration decl in decls)
                        {
                            // Load the declaration to write changes
                            EdiDeclaration declToUnArchive = _declarationManager.GetDeclaration(decl.InstanceId);

                            // Declaration un-archive
                            declToUnArchive.IsArchive = false;

                            tabDecls[i] = declToUnArchive;

                            ++i;
                        }

                        validateTransactionScope(scope);
                    }

                    // The grid rows are bound only after the scope above has committed.
                    foreach (EdiDeclaration decl in tabDecls)
                    {
                        BindingAddUpdateDeclaration(decl);
                    }


                    //Meme Chose sur le status
                    IList<EdiStatusDetail> status = _declarationManager.GetStatusDetails(_type == EdiDeclarationDeclarationTypeEnum.Unknown ? "IsArchive = true AND  SaveFolder = ''" : string.Format("IsArchive = true AND  SaveFolder = '' AND Declaration.Type.ToString() = {0}", VallaraString.Quote(_type.ToString())), null, null);

                    // The status criteria add a type condition on the parent declaration, except
                    // when _type is Unknown.
                    if (status.Count > 0)
                    {


                        EdiStatusDetail[] tabStatus = new EdiStatusDetail[status.Count];
                        using (VallaraTransactionScope scope = new VallaraTransactionScope(_declarationManager.MainManager))
                        {
                            var i = 0;
                            foreach (EdiStatusDetail stat in status)
                            {
                                // Load the declaration to write changes
                                EdiStatusDetail statusToUnArchive = _declarationManager.GetStatusDetail(stat.InstanceId);

                                tabStatus[i] = statusToUnArchive;

                                // Declaration un-archive
                                statusToUnArchive.IsArchive = false;

                                ++i;
                            }

                            validateTransactionScope(scope);
                        }

                        foreach (EdiStatusDetail stat in tabStatus)
                        {
                            BindingAddUpdateStatus(stat);
                        }
                    }
                }
            }

            // Grid filter, refresh and tree rebuild run only when declarations were restored.
            if (iCountItems > 0)
            {
                // The permanent filter is reapplied so restored rows show up in the current view.
                _updatePermanentFilter();

                _gridEXFollowUp.Refresh();
                // The type tree is rebuilt because restored declarations can make a type node
                // needed again.
                ManageTreeViewTypeDeclaration();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the archive flag on the selected declarations and commits them in one transaction.
        /// Returns false when nothing is selected or when the first selected item is not an
        /// EdiDeclaration. Status details are not archived here.
        /// </summary>
        public override bool ArchiveItems()
        {
            IList selectedItems = _getListSelectedItems();

            // The list comes from _getListSelectedItems, and a null or empty list ends the method
            // with false.
            if (selectedItems != null && selectedItems.Count > 0)
            {
                int nbDecl = 0;

                // Only the first item's type is tested, and the whole list is then treated as
                // declarations.
                if (selectedItems[0] is EdiDeclaration)
                {
                    IList<EdiDeclaration> selectedItem = (IList<EdiDeclaration>)selectedItems;

                    // Every flag change in the loop belongs to this one scope.
                    using (VallaraTransactionScope scope = new VallaraTransactionScope(_declarationManager.MainManager))
                    {
                        foreach (EdiDeclaration decl in selectedItems)
                        {

                            {
                                // Declarations that are already archived are skipped, so nbDecl
                                // counts only the ones changed now. For example, with 3 selected
                                // of which 1 is already archived, nbDecl is 2.
                                if (!decl.IsArchive)
                                {
                                    decl.IsArchive = true; //archive
                                    ++nbDecl; 
                                }
                            }
                        }

                        validateTransactionScope(scope);
                    }

                    // The message is shown even when nbDecl is 0, so the user learns that nothing
                    // was archived.
                    VallaraAlert.Information(EdiDesktopStrings.ArchiveDeclarationMessage(nbDecl)); 

                    // When anything changed, every selected row is rebound, including the ones
                    // that were already archived.
                    if (nbDecl > 0)
                    {
                        foreach (EdiDeclaration decl in selectedItems)
                        {
                                BindingAddUpdateDeclaration(decl);
                        }
                    }

                    // The filter is reapplied so newly archived rows drop out of the view, and the
                    // detail grid is updated to match.
                    _updatePermanentFilter();
                    _updateGridDetail();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Public entry point that can be called from any thread. Off the UI thread, it calls
        /// itself again on the window's thread through Invoke, which blocks until the update
        /// finishes.
        /// </summary>
        public void UpdateGridDetail()
        {
            if (InvokeRequired)
            {
                Invoke(new displayButtonDelegate(UpdateGridDetail));
                return;

            }
            _updateGridDetail();
        }

        /// <summary>
        /// Reloads the page after a server notification. It first moves onto the UI thread, because
        /// DoWork calls it from its polling thread.
        /// </summary>
        private void _refreshFromNotification(TypeNotificationServerEdi type)
        {
            if (InvokeRequired)
            {
                this.Invoke(new RefreshFromNotificationDelegate(_refreshFromNotification), new object[] { type });
                return;
            }
            // Only a declaration notification reloads the declaration data source from the
            // manager. A statusDetail notification skips this step and only rebuilds the tree and
            // grid below.
            if (type == TypeNotificationServerEdi.declaration)
            {
                VallaraList<EdiDeclaration> allDeclarations = _declarationManager.GetAllDeclarations();
                _declDataSource.SetDataSource(allDeclarations);
                Console.WriteLine("Count :" + allDeclarations.Count);
                
                
            }
            // Both notification types rebuild the tree, refill the grid and update the UI, in that
            // order.
            ManageGridNotificationOnUpdate();
            _fillGrid();
            UpdateUI();
        }

        /// <summary>
        /// Endless polling loop with no exit condition, so it must run on its own thread. If it ran
        /// on the UI thread, that thread would block forever.
        /// </summary>
        public void DoWork()
        {
            while (true)
            {
                // While notifications are switched off, the loop keeps sleeping and does not ask
                // the server.
                if (ServiceCapabilities.Instance.NotificationActive)
                {
                    // Declaration and status notifications are checked separately, so one pass can
                    // trigger two full refreshes.
                    if (_notificationServer.GetNotificationServer(TypeNotificationServerEdi.declaration))
                    {
                        VallaraLog.Debug("Notification Declaration");
                        _refreshFromNotification(TypeNotificationServerEdi.declaration);
                    }

                    if (_notificationServer.GetNotificationServer(TypeNotificationServerEdi.statusDetail))
                    {
                        _refreshFromNotification(TypeNotificationServerEdi.statusDetail);
                    }
                }

                // Waits 2000 ms between passes, so a change reaches the screen up to about two
                // seconds after it is signalled.
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Clears the head tree with _purgeTreeHead and then adds back the type nodes that still
        /// have declarations. It runs on the window's thread, re-entering through Invoke when
        /// needed.
        /// </summary>
        private void ManageGridNotificationOnUpdate()
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateRefreshDisplay(ManageGridNotificationOnUpdate));
                return;
            }

            _purgeTreeHead();
            ManageTreeViewTypeDeclaration();
        }

        /// <summary>
        /// Change les visibilités des colonnes par défaut
        /// </summary>
        public static void SetVisibleColumnsByType(GridEXTable table, EdiDeclarationDeclarationTypeEnum type, List<EdiDeclarationNatureEnum> nature, bool bDetail)
        {
            // Every column's DataMember starts out as a candidate. Removing a name from this list
            // is what hides the column in the final loop.
            List<string> visibleColumns = new List<string>();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                visibleColumns.Add(table.Columns[i].DataMember);
            }

            // Each type drops the columns it does not use. bDetail selects the detail grid's rules
            // over the main grid's.
            switch (type)
            {
                case EdiDeclarationDeclarationTypeEnum.EdiRibToIban:

                    // List.Remove deletes only the first matching entry and does nothing when the
                    // name is absent, so repeated or missing names cause no error.
                    if (bDetail)
                    {
                        visibleColumns.Remove("FacilityName");
                        visibleColumns.Remove(COLUMNNAME_TYPEDOCUMENT);
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                        visibleColumns.Remove("PeriodBegin");
                        visibleColumns.Remove("PeriodEnd");
                        visibleColumns.Remove("FacilityId");
                        visibleColumns.Remove("RecipientId");
                        visibleColumns.Remove("TypeLabel");


                    }
                    else
                    {
                        visibleColumns.Remove("IsTestLabel");
                        visibleColumns.Remove("PeriodCalcule");
                        visibleColumns.Remove("IsTestLabel");
                    }

                    break;

                case EdiDeclarationDeclarationTypeEnum.Dva:
                    if (bDetail)
                    {
                        visibleColumns.Remove("FacilityName");
                        visibleColumns.Remove(COLUMNNAME_TYPEDOCUMENT);
                        visibleColumns.Remove("FacilityId");
                        visibleColumns.Remove("RecipientId");
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                        visibleColumns.Remove("TypeLabel");

                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.Declapro:
                    if (bDetail)
                    {
                        visibleColumns.Remove("PeriodCalcule");
                        visibleColumns.Remove("TypeLabel");
                    }
                    else
                    {
                        visibleColumns.Remove("PeriodCalcule");
                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.EdiDue:
                    if (bDetail)
                    {
                        visibleColumns.Remove("FacilityName");
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                        visibleColumns.Remove("TypeLabel");
                        visibleColumns.Remove("FacilityId");
                        visibleColumns.Remove(COLUMNNAME_TYPEDOCUMENT);
                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.Ijsr:
                    if (bDetail)
                    {
                        visibleColumns.Remove("FacilityName");
                        visibleColumns.Remove("FacilityId");
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                        visibleColumns.Remove("TypeLabel");
                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.EdiIjss:
                    
                    if (bDetail)
                    {
                        visibleColumns.Remove("FacilityName");
                        visibleColumns.Remove(COLUMNNAME_TYPEDOCUMENT);
                        visibleColumns.Remove("FacilityId");
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                        visibleColumns.Remove("TypeLabel");
                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.RecouvPrestation:
                case EdiDeclarationDeclarationTypeEnum.Releve:
                    if (bDetail)
                    {
                        visibleColumns.Remove("TaxDebtorId");
                        visibleColumns.Remove("TaxDebtorName");
                        visibleColumns.Remove("TypeLabel");
                        visibleColumns.Remove(COLUMNNAME_MONTANT);
                    }
                    break;
                case EdiDeclarationDeclarationTypeEnum.RglAutomatique:
                    if (bDetail)
                    {
                        visibleColumns.Remove("TaxDebtorId");
                        visibleColumns.Remove("TaxDebtorName");
                        visibleColumns.Remove("TypeLabel");
                    }
                    break;
                default:
                    break;

            }

            // The type label is redundant once the grid is limited to one type. Only then may the
            // user remove the type column.
            if (type != EdiDeclarationDeclarationTypeEnum.Unknown)
            {
                visibleColumns.Remove("TypeLabel");

                // The type column's AllowRemove is set only when the table has that column.
                if (table.Columns[COLUMNNAME_TYPEDECL] != null)
                {
                    table.Columns[COLUMNNAME_TYPEDECL].AllowRemove = InheritableBoolean.True;
                }
            }
            else
            {
                if (table.Columns[COLUMNNAME_TYPEDECL] != null)
                {
                    table.Columns[COLUMNNAME_TYPEDECL].AllowRemove = InheritableBoolean.False;
                }
            }

            // The nature, establishment and per-employee columns are used only by the EdiDsn type.
            // For example, Dva with bDetail removes its six columns above and then NatureLabel
            // through DateArret here.
            if (type != EdiDeclarationDeclarationTypeEnum.EdiDsn)
            {
                visibleColumns.Remove("NatureLabel");
                visibleColumns.Remove("Establishment");
                visibleColumns.Remove("TypeDeclarationLabel");

                if (bDetail)
                {
                    visibleColumns.Remove("Entreprise");
                    visibleColumns.Remove("Employee");
                    visibleColumns.Remove("Matricule");
                    visibleColumns.Remove("NIR");
                    visibleColumns.Remove("Motif");
                    visibleColumns.Remove("DateArret");
                }
            }
            else
            {
                // In the DSN detail grid, some columns are hidden or placed directly on the table.
                // CreationDeclaration is shown at position 6 with width 90, whatever the final
                // loop does.
                if (bDetail)
                {
                    visibleColumns.Remove(COLUMNNAME_MONTANT);
                    visibleColumns.Remove("FacilityName");
                    visibleColumns.Remove(COLUMNNAME_TYPEDOCUMENT);
                    table.Columns["TaxDebtorName"].Visible = false;
                    table.Columns["LastModificationStamp"].Visible = false;
                    table.Columns["CreationDeclaration"].Visible = true;
                    table.Columns["CreationDeclaration"].Position = 6;
                    table.Columns["CreationDeclaration"].Width = 90;

                    // A null nature list leaves the employee columns visible.
                    if (nature != null)
                    {
                        // For the Depotdsn or Maketeststructure natures, the per-employee columns
                        // are dropped.
                        if (nature.Contains(EdiDeclarationNatureEnum.Depotdsn) || nature.Contains(EdiDeclarationNatureEnum.Maketeststructure))
                        {
                            visibleColumns.Remove("Employee");
                            visibleColumns.Remove("Matricule");
                            visibleColumns.Remove("NIR");
                            visibleColumns.Remove("Motif");
                            visibleColumns.Remove("DateArret");
                        }
                    }
                }
                else
                {
                    // In the DSN main grid, only the caption of the PeriodCalcul column changes.
                    table.Columns["PeriodCalcul"].Caption = "Dates butoir";
                }
            }

            // Final pass. Columns with an empty caption are left as they are. A captioned column
            // missing from the list is hidden and taken out of the field chooser. A column still
            // in the list is offered in the chooser but is not made visible here.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                GridEXColumn col = table.Columns[i];

                bool bVisible = visibleColumns.Contains(col.DataMember);
                if (!string.IsNullOrEmpty(col.Caption))
                {
                    col.ShowInFieldChooser = bVisible;

                    if (!bVisible)
                    {
                        col.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every value of the declaration type enum and adds a tree node for each type that
        /// has declarations outside any save folder. Each type that is checked costs one
        /// declarations query.
        /// </summary>
        public void ManageTreeViewTypeDeclaration()
        {
            EdiDeclarationDeclarationTypeEnum[] tabTypes = (EdiDeclarationDeclarationTypeEnum[])Enum.GetValues(typeof(EdiDeclarationDeclarationTypeEnum));
            foreach (EdiDeclarationDeclarationTypeEnum type in tabTypes)
            {
                // Types whose service capability is switched off get no node, even when
                // declarations of that type exist.
                if (type == EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur && !ServiceCapabilities.Instance.IsUsabledAed())
                    continue;
                if (type == EdiDeclarationDeclarationTypeEnum.EdiDue && !ServiceCapabilities.Instance.IsUsabledDue())
                    continue;
                if (type == EdiDeclarationDeclarationTypeEnum.Dadsu_Assur && !ServiceCapabilities.Instance.IsUsabledDadsu_Assur())
                    continue;

                if (type == EdiDeclarationDeclarationTypeEnum.EdiRibToIban &&!ServiceCapabilities.Instance.IsEdiRibToIban()) continue;

                if (type == EdiDeclarationDeclarationTypeEnum.EdiPaiement && !ServiceCapabilities.Instance.IsUsabledEdiPmt()) continue;

                if ((type == EdiDeclarationDeclarationTypeEnum.Ijsr || type == EdiDeclarationDeclarationTypeEnum.EdiIjss) && !ServiceCapabilities.Instance.IsUsabledIjss()) continue;

                // The type is compared by its integer value. The criteria do not filter on
                // IsArchive, so archived declarations also keep a type node.
                string criteria3 = String.Format("Type = {0} AND SaveFolder=''", Convert.ToInt32(type));

                int count = _declarationManager.GetDeclarations(criteria3, null, null).Count;
                if (count > 0)
                    ManageTreeViewTypeDeclaration(type);
            }
        }

        /// <summary>
        /// Adds one tree node under the "Déclarations" group. It takes either a declaration type or
        /// a DSN nature, and any other object is ignored.
        /// </summary>
        public void ManageTreeViewTypeDeclaration(object type)
        {
            if (type is EdiDeclarationDeclarationTypeEnum)
            {
                EdiDeclarationDeclarationTypeEnum treeType = (EdiDeclarationDeclarationTypeEnum)type;

                // An IJSS or IJSR node also shows the DSIJ contract bar and sets the matching
                // preference to true.
                if (treeType == EdiDeclarationDeclarationTypeEnum.EdiIjss || treeType == EdiDeclarationDeclarationTypeEnum.Ijsr)
                {
                    this.MainForm.BarContratDsij.Visible = Janus.Windows.UI.InheritableBoolean.True;
                    EaiPreferences.ContratDsij = true;
                }

                // The group panel is selected before the node is added, so the node goes into that
                // panel.
                this.MainForm.SelectGroupPanel("Déclarations", treeType.ToString());
                string l_sIconLabel = _getStringType((EdiDeclarationDeclarationTypeEnum)type);
                if (!String.IsNullOrEmpty(l_sIconLabel))
                    this.MainForm.AddTreeNodeStandard(l_sIconLabel);

                // A DSN node also gets child nodes for its natures.
                if (treeType == EdiDeclarationDeclarationTypeEnum.EdiDsn)
                    _manageTreeViewDsn();
            }
            else if (type is EdiDeclarationNatureEnum)
            {
                // A nature node is added under the DSN type's label, which is passed as its
                // parent.
                EdiDeclarationNatureEnum nature = (EdiDeclarationNatureEnum)type;
                this.MainForm.SelectGroupPanel("Déclarations", nature.ToString());

                string l_sIconLabel = _getIconLabelNature(nature);
                if (!String.IsNullOrEmpty(l_sIconLabel))
                    this.MainForm.AddTreeNodeStandard(l_sIconLabel, _getStringType(EdiDeclarationDeclarationTypeEnum.EdiDsn));
            }
        }

        /// <summary>
        /// Adds a node for each DSN nature that has declarations outside any save folder. This
        /// takes one query per enum value.
        /// </summary>
        private void _manageTreeViewDsn()
        {
            EdiDeclarationNatureEnum[] tabNatures = (EdiDeclarationNatureEnum[])Enum.GetValues(typeof(EdiDeclarationNatureEnum));

            foreach (EdiDeclarationNatureEnum nature in tabNatures)
            {
                // Both the type and the nature are compared as integers, in the same way as the
                // type query above.
                string criteria3 = String.Format("Type = {0} AND Nature = {1} AND SaveFolder=''", Convert.ToInt32(EdiDeclarationDeclarationTypeEnum.EdiDsn), Convert.ToInt32(nature));

                int count = _declarationManager.GetDeclarations(criteria3, null, null).Count;
                if (count > 0)
                    ManageTreeViewTypeDeclaration(nature);
            }
        }
        /// <summary>
        /// Either shows the declaration with the given SBM id in the grid (toShow) or deletes it
        /// together with its document file. An unknown id is only logged.
        /// </summary>
        public void ManageDeclarationFromTvaEditor(string sbmId, bool toShow)
        {
            EdiDeclaration decl = null;

            decl = _declarationManager.GetDeclaration(sbmId);
            if (decl == null)
            {
                VallaraLog.Debug("ManageDeclarationFromTvaEditor : declaration introuvable)");
                return;
            }


            // The lookup key is built from sbmId alone, so FindObject matches only when the data
            // source indexes declarations by that one value.
            if (toShow)
            {
                VallaraLog.Debug("ManageDeclarationFromTvaEditor : Creation)");
                object[] indexVal = new object[] { sbmId };
                if (_declDataSource.FindObject(indexVal) == null)
                {
                    _declDataSource.Add(_declDataSource.GetIndexValue(decl));
                }

                // After clearing the selection, the row is looked up and the data rows are read,
                // but neither result is used.
                _currentGrid.SelectedItems.Clear();
                _declDataSource.GetGridRow(indexVal);
                _currentGrid.GetDataRows();
            }
            else
            {
                VallaraLog.Debug("ManageDeclarationFromTvaEditor : Destruction)");
                // Any failure while deleting the document file is ignored, so the declaration is
                // still deleted when the file is missing or locked.
                try
                {
                    string cheminFichier = decl.GetDeclarationDocumentFileName();
                    File.Delete(cheminFichier);
                }
                catch
                {
                }

                // On désaffilie la déclaration pour pouvoir le supprimer avec l'aide du Manager.
                BindingDeleteDeclaration(decl);
                // The row is removed from the grid first, as the comment above says, and only then
                // does the manager delete the declaration.
                _declarationManager.DeleteDeclarationWithVisuel(decl);
            }

        }

        /// <summary>
        /// Commits the scope and returns whether the commit was accepted. A null scope counts as
        /// success. Errors are written to the debug log only and are never shown to the user.
        /// </summary>
        private bool validateTransactionScope(VallaraTransactionScope scope)
        {
            if (scope != null)
            {
                VallaraErrorContainer l_erreur = new VallaraErrorContainer();
                // The error container collects the commit's errors and is checked just below.
                scope.Commit(l_erreur, false);

                // On refusal, the error count and each message are logged before false is
                // returned.
                if (!l_erreur.IsAccepted(false))
                {
                    VallaraLog.Debug("COMMIT|Nb Erreur : " + l_erreur.ErrorCount.ToString(NumberFormatInfo.CurrentInfo));
                    foreach (VallaraError err in l_erreur.Errors)
                    {
                        VallaraLog.Debug(err.Message);
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Lets the folder tree accept the "Declarations" drag payload. The effect defaults to
        /// None, so any other payload or position refuses the drop.
        /// </summary>
        private void tv_DragOver(object sender, DragEventArgs e)
        {
            // The effect must be reset on every DragOver event, or an earlier Move would stay in
            // force.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(String)))
            {
                object data = e.Data.GetData(typeof(String));

                // The drag data is compared as a string, so only a drag that carries the exact
                // text "Declarations" is considered.
                if ((string)data == "Declarations")
                {
                    // Get the tree.
                    TreeView tv = (TreeView)sender;

                    // Find the node under the drop point.
                    Point pt = tv.PointToClient(new Point(e.X, e.Y));
                    TreeNode dst_node = tv.GetNodeAt(pt);

                    if (dst_node != null)
                    {
                        // Drop the node onto the new location.
                        if (dst_node.FullPath.IndexOf(tv.Nodes[0].FullPath) == 0)
                        {
                            // The drop is allowed on nodes under the first root node but not on
                            // that root itself. For example, with a root "Archives",
                            // "Archives\Clients" allows Move and "Archives" does not.
                            if ((dst_node.FullPath != tv.Nodes[0].FullPath))
                                e.Effect = DragDropEffects.Move;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drop handler for the folder tree. It moves the selected declarations into the folder
        /// under the cursor.
        /// </summary>
        private void tv_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(String)))
            {
                object data = e.Data.GetData(typeof(String));

                if ((string)data == "Declarations")
                {
                    // Get the tree.
                    TreeView tv = (TreeView)sender;

                    // Find the node under the drop point.
                    Point pt = tv.PointToClient(new Point(e.X, e.Y));
                    // The mouse position arrives in screen coordinates and is converted to tree
                    // coordinates before the node is found. Only the node's own Text is passed on,
                    // not its full path.
                    TreeNode dst_node = tv.GetNodeAt(pt);
                    if (dst_node != null)
                    {
                        // Drop the node onto the new location.
                        MoveSelectionToFolder(dst_node.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection into the named folder, but only when that folder's tree node exists.
        /// </summary>
        protected override void MoveSelectionToFolder(string name)
        {
            TreeNode node = GetFolderTreeNode(name);
            if (node != null)
            {
                _changeFolderName(name);
                // With notifications active, the reload is left to DoWork's polling loop.
                // Otherwise the data source is reloaded and the display refreshed here.
                if (!ServiceCapabilities.Instance.NotificationActive)
                {
                    _initDatasource();
                    RefreshDisplay();
                }
            }
        }

        /// <summary>
        /// Drop handler for the head tree. Dropping a declaration anywhere on a node of this tree
        /// restores the selection from its folder.
        /// </summary>
        private void tvHead_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(String)))
            {
                object data = e.Data.GetData(typeof(String));

                if ((string)data == "Declarations")
                {
                    // Get the tree.
                    TreeView tv = (TreeView)sender;

                    // Find the node under the drop point.
                    Point pt = tv.PointToClient(new Point(e.X, e.Y));
                    TreeNode dst_node = tv.GetNodeAt(pt);
                    if (dst_node != null)
                    {
                        // Drop the node onto the new location.
                        RestoreSelectionFromFolder();
                    }
                }
            }
        }

        /// <summary>
        /// Same check as tv_DragOver, except that the root node itself also accepts the drop. The
        /// prefix test here uses the current culture's comparison.
        /// </summary>
        private void tvHead_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(String)))
            {
                object data = e.Data.GetData(typeof(String));

                if ((string)data == "Declarations")
                {
                    // Get the tree.
                    TreeView tv = (TreeView)sender;

                    // Find the node under the drop point.
                    Point pt = tv.PointToClient(new Point(e.X, e.Y));
                    TreeNode dst_node = tv.GetNodeAt(pt);

                    if (dst_node != null)
                    {
                        // Drop the node onto the new location.
                        if (CultureInfo.CurrentCulture.CompareInfo.IndexOf(dst_node.FullPath, tv.Nodes[0].FullPath) == 0)
                        {

                            e.Effect = DragDropEffects.Move;
                        }
                    }
                }
            }
        }
        #region Archive
        /// <summary>
        /// Closes the current page, and shows the archive view only for nodes under the tree's
        /// first root. The folder document text is set for any node.
        /// </summary>
        protected override void SelectArchiveTree(TreeNode node)
        {
            ClosePage();

            if (node.FullPath.IndexOf(node.TreeView.Nodes[0].FullPath) == 0)
                _showArchiveTree(node);

            _setDossierDocumentText(node);
        }

        /// <summary>
        /// Acts only while a save folder or purge folder is being shown. Clicking a
        /// declaration-type node then leaves the folder view and shows that type's grid.
        /// </summary>
        protected override void SelectHeadTree(TreeNode node)
        {
            if (!string.IsNullOrEmpty(_filterSaveFile) || !string.IsNullOrEmpty(_purgeFile))
            {
                if (node != null)
                {
                    EaiTagObject tag = (EaiTagObject)node.Tag;
                    // The node's Tag is cast straight to EaiTagObject. Only tags of type
                    // DeclarationType lead to the grid switch.
                    if (tag != null && (TagTypeEnum)tag.Type == TagTypeEnum.DeclarationType)
                    {
                        EdiDeclarationDeclarationTypeEnum type = node.Tag != null ? (EdiDeclarationDeclarationTypeEnum)tag.Value : EdiDeclarationDeclarationTypeEnum.Unknown;
                        ClosePage();
                        // Only the save-folder filter is cleared here; _purgeFile keeps its value.
                        _filterSaveFile = string.Empty;

                        _showGrid(type, null);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the declaration's row to the grid, or updates the row if it already exists. It then
        /// queues a row-count refresh.
        /// </summary>
        internal void BindingAddUpdateDeclaration(EdiDeclaration decl)
        {
            // The row is found by the index value taken from the declaration, so a declaration
            // whose index already has a row is updated and never added twice.
            object[] indexVal = _declDataSource.GetIndexValue(decl);
            if (_declDataSource.GetGridRow(indexVal) == null)
                _declDataSource.Add(indexVal);
            else
                _declDataSource.Update(indexVal);
            // After the grid's own refresh, which it posts to the window's thread.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(_showRowCount));
        }

        /// <summary>
        /// Removes the declaration's row when it exists. A null index value or a missing row leaves
        /// the grid as it is, but the row count is still refreshed.
        /// </summary>
        internal void BindingDeleteDeclaration(EdiDeclaration decl)
        {
            object[] indexVal = _declDataSource.GetIndexValue(decl);
            if (indexVal != null)
            {
                EaiGridRow row = _declDataSource.GetGridRow(indexVal);
                if (row != null)
                    _declDataSource.Remove(indexVal);
            }
            // BeginInvoke needs a created window handle, so before the page is shown the count
            // refresh is skipped.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(_showRowCount));
        }

        /// <summary>
        /// Adds or updates a status row. A new status is added only when its declaration's row is
        /// selected in the current grid, so the status grid follows the selection. Any exception is
        /// swallowed.
        /// </summary>
        internal void BindingAddUpdateStatus(EdiStatusDetail stat)
        {
            try
            {
                object[] indexVal = _statusDataSource.GetIndexValue(stat);

                // The selection is scanned only for statuses that have no row yet. Existing rows
                // are updated whether or not their declaration is selected.
                if (_statusDataSource.GetGridRow(indexVal) == null)
                {

                    // The status is added once for every selected row whose SBMId cell matches its
                    // DeclarationSBMId.
                    foreach (GridEXSelectedItem selecteditem in _currentGrid.SelectedItems)
                    {
                        GridEXRow rowTemp = _getRowByDelegate(selecteditem.Position);
                        // The SBMId cell is compared as text, and rows without the cell or its
                        // value are skipped.
                        if (rowTemp != null && rowTemp.Cells["SBMId"] != null && rowTemp.Cells["SBMId"].Value != null && (rowTemp.Cells["SBMId"].Value).ToString() == stat.DeclarationSBMId)
                        {
                            _statusDataSource.Add(indexVal);
                        }
                        
                    }
                }
                else
                    _statusDataSource.Update(indexVal);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the current grid's row at the given position. When called off the UI thread, it
        /// re-enters itself on MainForm's thread through Invoke and returns that call's result.
        /// </summary>
        private GridEXRow _getRowByDelegate(int position)
        {
            if (MainForm.InvokeRequired)
            {
                object[] input = { position };
               return (GridEXRow)MainForm.Invoke((DelegateGetRow)(_getRowByDelegate), input);
            }

            return _currentGrid.GetRow(position);
        }


        /// <summary>
        /// Removes the status row when it exists. Unlike the declaration version, it does not
        /// refresh the row count.
        /// </summary>
        internal void BindingDeleteStatus(EdiStatusDetail stat)
        {
            object[] indexVal = _statusDataSource.GetIndexValue(stat);
            if (indexVal != null)
            {
                EaiGridRow row = _statusDataSource.GetGridRow(indexVal);
                if (row != null)
                    _statusDataSource.Remove(indexVal);
            }
        }

        /// <summary>
        /// Removes a status row by its key alone. The key is wrapped as the whole index value, so
        /// it matches only when the status data source is indexed by that one Guid.
        /// </summary>
        internal void BindingDeleteStatusByKey(Guid key)
        {
            object[] indexVal = new object[] { key };

            if (indexVal != null)
            {
                EaiGridRow row = _statusDataSource.GetGridRow(indexVal);
                if (row != null)
                    _statusDataSource.Remove(indexVal);
            }
        }
        #endregion
    }


}
