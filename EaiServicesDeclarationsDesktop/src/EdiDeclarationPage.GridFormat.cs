/*
 * Formats the two Janus grids of the declaration page and keeps the tree of declaration folders in
 * step with the stored declarations. _fillGrid reads the page Tag to pick a declaration type and
 * an optional nature list before calling _showGrid. _formatColumns handles the follow-up grid and
 * _formatColumnsDetails the status grid; both record in _columnIcon which column carries the row
 * icon. _formatRows adds or removes keyed conditional formats on the follow-up grid, looking them
 * up through _getFormatCondition. The tree helpers drop empty type nodes, switch the grid to an
 * archive folder, build the page title from a node path and delete every declaration saved under a
 * folder subtree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using System.Resources;
using System.Windows.Forms;

using Janus.Windows.GridEX;
using Janus.Windows.UI.Dock;

using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop.Main.Serialization;
using Eai.Shell.Model.Shared;
using Eai.Shell.Winform;

using Eai.Services.Declarations.Model.Declaration;

using Valdera.Desktop.Forms;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Security;

namespace Eai.Services.Declarations.Desktop
{
    internal partial class EdiDeclarationPage : EaiGridPage
    {
        /// <summary>
        /// Récuperation de l'icone, par rapport au type de liste
        /// et de la déclaration
        /// </summary>
        string _getIconLabelNature(EdiDeclarationNatureEnum type)
        {
            // Any nature not listed in the switch leaves the icon as an empty string. Mensuelle
            // and Autre share one label, and ArretTravail and RepriseTravail share another.
            string icon = string.Empty;
            switch (type)
            {
                case EdiDeclarationNatureEnum.Mensuelle:
                case EdiDeclarationNatureEnum.Autre:
                    icon = EdiDesktopStringsBase.IconMensuelleLabel;
                    break;
                case EdiDeclarationNatureEnum.ArretTravail:
                case EdiDeclarationNatureEnum.RepriseTravail:
                    icon = EdiDesktopStringsBase.IconArretRepriseTravailLabel;
                    break;
                case EdiDeclarationNatureEnum.FinContrat:
                    icon = EdiDesktopStringsBase.IconFinContratTravailLabel;
                    break;
            }
            return icon;
        }

        /// <summary>
        /// Permet de remplir la grille avec les données
        /// </summary>
        void _fillGrid()
        {
            EdiDeclarationDeclarationTypeEnum type;
            List<EdiDeclarationNatureEnum> list = null;
            // Tag is expected to be null, a list of natures, or a boxed declaration type. A nature
            // list shows every nature it holds under AllNature, null falls back to Unknown, and
            // any other Tag value fails the unboxing cast below.
            if (Tag != null && Tag is List<EdiDeclarationNatureEnum>)
            {
                type = EdiDeclarationDeclarationTypeEnum.AllNature;
                list = (List<EdiDeclarationNatureEnum>)Tag;
            }
            else
            {
                type = Tag == null ? EdiDeclarationDeclarationTypeEnum.Unknown : ((EdiDeclarationDeclarationTypeEnum)Tag);
            }
            _showGrid(type,list);
        }

        GridEXFormatCondition _getFormatCondition(string key)
        {
            // Linear search by Key that returns the first match, or null when no condition has
            // that key. _formatRows relies on the null to decide whether to add a condition.
            for (int i = 0; i < _gridEXFollowUp.RootTable.FormatConditions.Count; i++)
            {
                if (_gridEXFollowUp.RootTable.FormatConditions[i].Key == key)
                {
                    return _gridEXFollowUp.RootTable.FormatConditions[i];
                }
            }

            return null;
        }

        bool _checkLoginPortal()
        {
            // An already valid portal login returns true at once without showing the dialog.
            if (_sharedManager.VerifyLogin())
            {
                return true;
            }

            EaiConnexionDialog dlg = new EaiConnexionDialog(null, null, null, false, true, false);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                string login = dlg.SagePortalLoginName;
                string password = dlg.SagePortalPassword;
                bool keepPassword = dlg.KeepPassword;

                // The login is created before the authorization URL is initialised. If the dialog
                // is not confirmed, nothing is stored and the method returns false.
                _sharedManager.CreatePortalLogin(null, login, password, keepPassword);
                _desktopService.InitAuthorizationPortalUrl();

                return true;
            }

            return false;
        }

        void _formatColumnsDetails()
        {
            // Works on the status grid, the counterpart of _formatColumns for the follow-up grid.
            // Unlike the checked columns, the type column is used here without a null check, so it
            // must exist.
            GridEXColumn colComment = _gridEXStatus.RootTable.Columns[COLUMNNAME_COMMENT];
            GridEXColumn typeDecl = _gridEXStatus.RootTable.Columns[COLUMNNAME_TYPEDECL];
            GridEXColumn colDesc = _gridEXStatus.RootTable.Columns[COLUMNNAME_DESCRIPTION];
            // The type column is first shown and made removable through the field chooser. Text
            // and field views hide it again below.
            typeDecl.Visible = true;
            typeDecl.ShowInFieldChooser = true;
            typeDecl.AllowRemove = Janus.Windows.GridEX.InheritableBoolean.True;
            if (colDesc != null)
            {
                colDesc.Visible = false;
                colDesc.ShowInFieldChooser = false;
            }

            if (TypeView == EaiGridTypeView.text || TypeView == EaiGridTypeView.field)
            {
                _columnIcon = COLUMNNAME_TYPEDECL;
                GridEXColumn colIcon = _gridEXStatus.RootTable.Columns[COLUMNNAME_ICON];
                if (colComment != null)
                {
                    // Comments wrap only in field view. In text view they stay on one line.
                    colComment.WordWrap = TypeView == EaiGridTypeView.field;
                }

                if (typeDecl != null)
                {
                    typeDecl.Visible = false;
                }

                if (colIcon != null)
                {
                    colIcon.Visible = false;
                }
            }
            else
            {
                _columnIcon = COLUMNNAME_ICON;
                GridEXColumn colIcon = _gridEXStatus.RootTable.Columns[COLUMNNAME_ICON];
                // Outside text and field views, the icon column is moved to the first position and
                // fully owner drawn.
                colIcon.Visible = true;
                colIcon.Position = 0;
                colIcon.OwnerDrawnMode = ColumnOwnerDrawnMode.All;
            }
            // true marks the status grid here. _formatColumns passes false for the follow-up grid.
            SetVisibleColumnsByType(_gridEXStatus.RootTable, _type, _nature, true);
        }

        /// <summary>
        /// Format particulier des colonnes
        /// </summary>
        void _formatColumns()
        {
            GridEXColumn colComment = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_COMMENT];
            GridEXColumn typeDecl = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_TYPEDECL];
            GridEXColumn colDesc = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_DESCRIPTION];
            if (colDesc != null)
            {
                colDesc.Visible = false;
                colDesc.ShowInFieldChooser = false;
            }

            if (TypeView == EaiGridTypeView.text || TypeView == EaiGridTypeView.field)
            {
                _columnIcon = COLUMNNAME_TYPEDECL;
                GridEXColumn colIcon = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_ICON];
                if (colComment != null)
                {
                    colComment.WordWrap = TypeView == EaiGridTypeView.field;
                }
                if (typeDecl != null)
                {
                    typeDecl.Visible = false;
                }
                if (colIcon != null)
                {
                    colIcon.Visible = false;
                }
                // In text and field views this also hides the status grid's icon column and makes
                // its document type column the card caption.
                _gridEXStatus.RootTable.Columns[COLUMNNAME_ICON].Visible = false;
                _gridEXStatus.RootTable.Columns[COLUMNNAME_TYPEDOCUMENT].CardCaption = true;
            }
            else
            {
                _columnIcon = COLUMNNAME_ICON;
                GridEXColumn colIcon = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_ICON];
                if (colComment != null)
                {
                    // Outside text and field views, comments always wrap, whatever the view.
                    colComment.WordWrap = true;
                }
                colIcon.Visible = true;
                colIcon.Position = 0;
                colIcon.OwnerDrawnMode = ColumnOwnerDrawnMode.All;
                // The type column is shown only on the Unknown page, which lists every type, and
                // it sits right after the icon. The field chooser offers it only when it is
                // visible.
                typeDecl.Visible = _type == EdiDeclarationDeclarationTypeEnum.Unknown;
                typeDecl.Position = 1;
                typeDecl.ShowInFieldChooser = typeDecl.Visible;
            }
            SetVisibleColumnsByType(_gridEXFollowUp.RootTable, _type, _nature, false);
        }

        void _formatRows()
        {
            GridEXColumn colStatusName = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_STATUSNAME];
            GridEXColumn colHasStatusDetails = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_HASSTATUSDETAILS];
            GridEXColumn colInfoUrl = _gridEXFollowUp.RootTable.Columns[COLUMNNAME_INFORMATIONURL];
            // Each keyed condition is added only when it is absent, so repeated calls never
            // duplicate it. When _hasInformationUrl is false, an existing URL condition is left in
            // place.
            if (_hasInformationUrl)
            {
                GridEXFormatCondition formatInformationUrl = _getFormatCondition("InformationUrlCondition");
                if (colStatusName == null || colInfoUrl == null)
                {
                    if (formatInformationUrl != null)
                    {
                        _gridEXFollowUp.RootTable.FormatConditions.Remove(formatInformationUrl);
                    }
                }
                else
                {
                    if (formatInformationUrl == null)
                    {
                        GridEXFormatCondition format = new GridEXFormatCondition();
                        format.Key = "InformationUrlCondition";
                        format.TargetColumn = colStatusName;
                        format.ConditionOperator = ConditionOperator.Contains;
                        // Rows whose information URL contains "://" get their status name
                        // underlined in blue.
                        format.Value1 = "://";
                        format.Column = colInfoUrl;
                        format.FormatStyle.FontUnderline = TriState.True;
                        format.FormatStyle.ForeColor = Color.Blue;
                        _gridEXFollowUp.RootTable.FormatConditions.Add(format);
                    }
                }
            }

            // This check runs after the URL step, so the URL condition applies in every view,
            // while the details condition is removed in table view.
            GridEXFormatCondition formatDetailsType = _getFormatCondition("DetailsTypeCondition");
            if (_gridEXFollowUp.View == Janus.Windows.GridEX.View.TableView)
            {
                if (formatDetailsType != null)
                {
                    _gridEXFollowUp.RootTable.FormatConditions.Remove(formatDetailsType);
                }
                return;
            }

            // The details highlight is kept only on the Unknown page and only when both columns
            // exist. Otherwise any existing condition is removed.
            if (colHasStatusDetails == null || colStatusName == null || _type != EdiDeclarationDeclarationTypeEnum.Unknown)
            {
                if (formatDetailsType != null)
                {
                    _gridEXFollowUp.RootTable.FormatConditions.Remove(formatDetailsType);
                }
                return;
            }

            if (formatDetailsType == null)
            {
                GridEXFormatCondition format = new GridEXFormatCondition();
                format.Key = "DetailsTypeCondition";
                format.TargetColumn = colStatusName;
                format.Column = colHasStatusDetails;
                format.ConditionOperator = ConditionOperator.Equal;
                // Rows whose details flag equals true get their status name underlined in
                // chocolate.
                format.Value1 = true;

                format.FormatStyle.FontUnderline = TriState.True;
                format.FormatStyle.ForeColor = Color.Chocolate;

                _gridEXFollowUp.RootTable.FormatConditions.Add(format);
            }

        }

        private void _purgeTreeHead()
        {
            bool bReworkTreeViewPage = false;

            // Walks backwards so that RemoveAt does not shift the indexes of nodes still to be
            // visited.
            for (int i = _tvHead.Nodes.Count - 1; i >= 0; i--)
            {

                TreeNode tn = _tvHead.Nodes[i];
                if (tn.Tag is EaiTagObject)
                {
                    EaiTagObject tag = tn.Tag as EaiTagObject;
                    // Only declaration-type nodes other than Unknown are checked, and a node is
                    // removed once the manager returns no declarations of its type.
                    if ((TagTypeEnum)tag.Type == TagTypeEnum.DeclarationType && (EdiDeclarationDeclarationTypeEnum)tag.Value != EdiDeclarationDeclarationTypeEnum.Unknown)
                    {
                        VallaraList<EdiDeclaration> listItems = _declarationManager.GetDeclarationByType((EdiDeclarationDeclarationTypeEnum)tag.Value);
                        if (listItems.Count == 0)
                        {
                            //remove main form node
                            MainForm.DetruitNoeudDansTableau(_tvHead.Nodes[i].Text);
                            _tvHead.Nodes.RemoveAt(i);
                            bReworkTreeViewPage = true;
                        }
                    }
                }
            }
            if (bReworkTreeViewPage)
            {
                // After any removal, the main form selects the Unknown item under "Déclarations"
                // and redraws its group bar.
                MainForm.SelectItemTreeByType("Déclarations", EdiDeclarationDeclarationTypeEnum.Unknown.ToString());
                MainForm.RefreshGroupBar();
            }
        }


        private void _showArchiveTree(TreeNode tn)
        {
            // If another page is current, the Unknown page is activated first.
            if (MainForm.CurrentPage != this)
            {
                _desktopService.DesktopManager.ActivatePage(EdiDeclarationDeclarationTypeEnum.Unknown);
            }
            _tvHead.SelectedNode = null;
            if (tn != null)
            {
                // A child node filters on its own text. A root node uses a fixed literal instead
                // of its text.
                string archiveName = tn.Parent != null ? tn.Text : "%lùl*ù*ùùùùsqd^ld^sdhwxc";
                // The grid is rebuilt only when the archive filter changes. In that case the purge
                // file is cleared and the grid reloads as Unknown with no nature list.
                if (!string.Equals(archiveName, _filterSaveFile))
                {
                    _filterSaveFile = archiveName;
                    _purgeFile = string.Empty;
                    _showGrid(EdiDeclarationDeclarationTypeEnum.Unknown, null);
                }
            }
        }

        void _refreshAll()
        {
            _desktopService.RefreshAll();
        }

        void _setDossierDocumentText(TreeNode tn)
        {
            string title = "";
            // The TreeView path uses a backslash separator, and only the first one is replaced.
            // For example, "Archives\Janvier" gives "Archives - Janvier", "A\B\C" gives "A - B\C",
            // and a root node keeps its own text.
            int index = tn.FullPath.IndexOf("\\");
            if (index == -1)
            {
                title = tn.FullPath;
            }
            else
            {
                title = tn.FullPath.Substring(0, index) + " - ";
                if (index < tn.FullPath.Length)
                {
                    title += tn.FullPath.Substring(index + 1);
                }
            }
            TextTitle = title;
        }

        void _deleteDeclarationInfoSave(TreeNode tnHead)
        {
            // Post-order: child folders are emptied before this folder.
            foreach (TreeNode child in tnHead.Nodes)
            {
                _deleteDeclarationInfoSave(child);
            }

            // Matches declarations whose SaveFolder equals this node's quoted text, so only the
            // folder name is compared, not its full path.
            string filter = string.Format("SaveFolder={0}", VallaraString.Quote(tnHead.Text));
            VallaraList<EdiDeclaration> data = _declarationManager.GetDeclarations(filter, "", "");
            if (data.Count > 0)
            {
                foreach (EdiDeclaration item in data)
                {
                    // Each declaration goes through BindingDeleteDeclaration before the manager
                    // deletes it together with its visual.
                    BindingDeleteDeclaration(item);
                    _declarationManager.DeleteDeclarationWithVisuel(item);
                }
            }
        }

        internal static void SetDefaultColumns(GridEXTable table, bool bDetail, EdiDeclarationDeclarationTypeEnum type)
        {
        }

        public static void SetDefaultColumns(GridEXTable table, bool bDetail, EdiDeclarationDeclarationTypeEnum type, bool unused)
        {
        }
    }
}
