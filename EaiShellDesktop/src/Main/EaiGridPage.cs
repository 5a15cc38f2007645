/*
 * Gives a page that shows its items in Janus grids the shared grid behaviour: right-click menus,
 * selection, filter row strings, grid layouts, printing and the main window's type and folder
 * trees. Setting CurrentGrid moves the selection, double-click and right-click handlers to that
 * grid, and the commands built in the constructor act on it and on the column last right-clicked.
 * Layouts are read for every grid in the control tree when the page loads, kept per page type and
 * grid name while it is open, and written back by SaveConfiguration. Subclasses fill in the
 * virtual hooks for copying, deleting, folders and tree selections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Core;
using Janus.Windows.UI;
using Janus.Windows.UI.CommandBars;
using InheritableBoolean = Janus.Windows.UI.InheritableBoolean;
using SortOrder = Janus.Windows.GridEX.SortOrder;
using View = Janus.Windows.GridEX.View;
using Eai.Shell.Winform;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop.Services;
using Eai.Shell.Desktop.Main.Serialization;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>
	/// A page built on grids: the current grid and its events, its pop-up menus (table and column
	/// header), the filter row, the saved grid configurations, printing, and the main window's type
	/// and folder trees.
	/// </summary>
	public class EaiGridPage : EaiProcessPage
	{
		protected GridEX _currentGrid;
		/// <summary>Above zero while the page updates its grids itself; grid events are then ignored.</summary>
		protected int _canRaiseGridEvent;
		protected TreeView _tvHead;
		protected TreeView _tvArchive;
		/// <summary>Name of the saved-information folder shown, or empty.</summary>
		protected string _filterSaveFile = string.Empty;
		/// <summary>Purge file shown, or empty.</summary>
		protected string _purgeFile = string.Empty;

		private UICommandManager _commandManager = new UICommandManager();
		private UIContextMenu _popupMenuTable = new UIContextMenu();
		private UIContextMenu _popupMenuColumnHeader = new UIContextMenu();
		private EaiGridTypeView _typeView = EaiGridTypeView.BOUND;
		/// <summary>
		/// Column under the cursor at the last right click, or null; the sort, group and hide
		/// commands read it after the menu closes.
		/// </summary>
		private GridEXColumn _popupColumn;
		private PrintDocument _printDocument;
		private GridEX _printGrid;
		private int _printRow;
		/// <summary>
		/// Layouts keyed by _contextName, e.g. "MyPage.grid1"; holds what was loaded at start and
		/// what _saveCurrentGridContext captured since.
		/// </summary>
		private Dictionary<string, EaiGridConfig> _gridContexts = new Dictionary<string, EaiGridConfig>();

		public EaiGridPage() : this(null)
		{
		}

		public EaiGridPage(EaiDesktopService desktopService) : base(desktopService)
		{
			_popupMenuTable.CommandManager = _commandManager;
			_popupMenuColumnHeader.CommandManager = _commandManager;
			// Both menus share one command manager, so every key must be unique across the two
			// menus; OnBeforeGridPopup looks commands up by these keys.
			_addCommand(_popupMenuTable, "Refresh", EaiShellDesktopBaseStrings.RefreshText, delegate { RefreshList(); });
			_addCommand(_popupMenuTable, "SelectAll", EaiShellDesktopBaseStrings.SelectAllText, delegate { _selectAll(); });
			_addCommand(_popupMenuTable, "CopyId", EaiShellDesktopBaseStrings.CopyIdText, delegate { CopyIdToClipboard(); });
			_addCommand(_popupMenuTable, "Delete", EaiShellDesktopBaseStrings.DeleteText, delegate { DeleteItem(); });
			_addCommand(_popupMenuColumnHeader, "SortAscending", EaiShellDesktopBaseStrings.SortAscendingText, delegate { _sort(SortOrder.Ascending); });
			_addCommand(_popupMenuColumnHeader, "SortDescending", EaiShellDesktopBaseStrings.SortDescendingText, delegate { _sort(SortOrder.Descending); });
			_addCommand(_popupMenuColumnHeader, "GroupBy", EaiShellDesktopBaseStrings.GroupByThisFieldText, delegate { _groupBy(); });
			_addCommand(_popupMenuColumnHeader, "ShowGroupBox", EaiShellDesktopBaseStrings.ShowGroupBoxText, delegate { if (_currentGrid != null) _currentGrid.GroupByBoxVisible = !_currentGrid.GroupByBoxVisible; });
			_addCommand(_popupMenuColumnHeader, "HideColumn", EaiShellDesktopBaseStrings.HideColumnText, delegate { if (_popupColumn != null) { _popupColumn.Visible = false; _currentGrid.Refetch(); } });
			_addCommand(_popupMenuColumnHeader, "FieldChooser", EaiShellDesktopBaseStrings.FieldChooserTitle, delegate { ShowFieldChooser(); });
		}

		private void _addCommand(UIContextMenu menu, string key, string text, CommandEventHandler click)
		{
			// Each command is registered with the manager before it is put in the menu, the order
			// the menu's CommandManager link expects.
			UICommand command = new UICommand(key, text);
			command.Click += click;
			_commandManager.Commands.Add(command);
			menu.Commands.Add(command);
		}

		#region Grid
		public GridEX CurrentGrid
		{
			get { return _currentGrid; }
			set
			{
				// The equality check keeps a grid from being connected twice, which would add each
				// handler again and run every event twice.
				if (_currentGrid == value)
					return;
				// The old grid is disconnected before the field changes, since
				// DisconnectGridEvents works on _currentGrid.
				if (_currentGrid != null)
					DisconnectGridEvents();
				_currentGrid = value;
				if (_currentGrid != null)
					ConnectGridEvents();
			}
		}

		protected UIContextMenu PopupMenuTable { get { return _popupMenuTable; } }
		protected UIContextMenu PopupMenuColumnHeader { get { return _popupMenuColumnHeader; } }

		/// <summary>Bound columns show as a table, the text and field views as cards.</summary>
		public virtual EaiGridTypeView TypeView
		{
			get { return _typeView; }
			set
			{
				_typeView = value;
				if (_currentGrid != null)
					_currentGrid.View = value == EaiGridTypeView.BOUND ? View.TableView : View.CardView;
			}
		}

		protected void BeginUpdateGrid() { _canRaiseGridEvent++; }
		protected void EndUpdateGrid() { _canRaiseGridEvent--; }

		protected virtual void ConnectGridEvents()
		{
			_currentGrid.SelectionChanged += OnGridSelectionChanged;
			_currentGrid.DoubleClick += _onDoubleClick;
			_currentGrid.MouseUp += _onMouseUp;
		}

		protected virtual void DisconnectGridEvents()
		{
			_currentGrid.SelectionChanged -= OnGridSelectionChanged;
			_currentGrid.DoubleClick -= _onDoubleClick;
			_currentGrid.MouseUp -= _onMouseUp;
		}

		protected void OnGridSelectionChanged(object sender, EventArgs e)
		{
			if (_canRaiseGridEvent == 0)
				ExecSelectionChanged((GridEX)sender);
		}

		private void _onDoubleClick(object sender, EventArgs e)
		{
			if (_canRaiseGridEvent == 0)
				OnGridDoubleClick(sender, e);
		}

		/// <summary>A right click opens the column header menu over a header, else the table menu.</summary>
		private void _onMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			GridEX grid = (GridEX)sender;
			// Any area other than the column header, the empty part of the grid included, gives
			// the table menu.
			UIContextMenu popup = grid.HitTest(e.X, e.Y) == GridArea.ColumnHeader ? _popupMenuColumnHeader : _popupMenuTable;
			// Set for both menus, so over a row it still records the row's column; it may be null
			// outside any column.
			_popupColumn = grid.ColumnFromPoint(e.X, e.Y);
			CancelEventArgs cancel = new CancelEventArgs();
			// Subclasses may change the menu or set Cancel to keep it from showing.
			OnBeforeGridPopup(popup, grid, cancel);
			if (!cancel.Cancel)
				popup.Show(grid, e.Location);
		}

		protected virtual void ExecSelectionChanged(GridEX grid)
		{
			UpdateUI();
		}

		protected virtual void OnGridDoubleClick(object sender, EventArgs e)
		{
		}

		protected virtual void OnBeforeGridPopup(UIContextMenu popup, GridEX grid, CancelEventArgs e)
		{
			if (popup == _popupMenuColumnHeader)
			{
				bool column = _popupColumn != null;
				popup.Commands["SortAscending"].Enabled = column ? InheritableBoolean.True : InheritableBoolean.False;
				popup.Commands["SortDescending"].Enabled = column ? InheritableBoolean.True : InheritableBoolean.False;
				popup.Commands["HideColumn"].Enabled = column ? InheritableBoolean.True : InheritableBoolean.False;
				// The same command both adds and removes a grouping, so its text tracks whether
				// the column is already grouped.
				popup.Commands["GroupBy"].Text = column && _popupColumn.Group != null ? EaiShellDesktopBaseStrings.NotGroupByThisFieldText : EaiShellDesktopBaseStrings.GroupByThisFieldText;
			}
			else
				popup.Commands["Delete"].Enabled = grid.SelectedItems.Count > 0 ? InheritableBoolean.True : InheritableBoolean.False;
		}

		private void _sort(SortOrder order)
		{
			if (_popupColumn == null)
				return;
			// Clearing first leaves the clicked column as the only sort key, replacing any earlier
			// multi-column sort.
			_currentGrid.RootTable.SortKeys.Clear();
			_currentGrid.RootTable.SortKeys.Add(new GridEXSortKey(_popupColumn, order));
			_currentGrid.Refetch();
		}

		private void _groupBy()
		{
			if (_popupColumn == null)
				return;
			if (_popupColumn.Group != null)
				_currentGrid.RootTable.Groups.Remove(_popupColumn.Group);
			else
				_currentGrid.RootTable.Groups.Add(new GridEXGroup(_popupColumn));
			_currentGrid.Refetch();
		}

		private void _selectAll()
		{
			if (_currentGrid == null)
				return;
			_currentGrid.SelectedItems.Clear();
			// Selects by row index, 0 to RowCount - 1, so group header rows are selected too when
			// the grid is grouped.
			for (int i = 0; i < _currentGrid.RowCount; i++)
				_currentGrid.SelectedItems.Add(i);
		}

		protected virtual void CopyIdToClipboard()
		{
		}

		protected virtual bool DeleteItem()
		{
			return false;
		}

		/// <summary>The main window's Delete: the page deletes its selection.</summary>
		public bool Delete()
		{
			return DeleteItem();
		}

		/// <summary>The main window's Select all.</summary>
		public void SelectAll()
		{
			_selectAll();
		}

		/// <summary>The objects under the selected rows (a selected group gives the objects of its rows).</summary>
		public IList GetListSelectedItems(GridEX grid, bool b)
		{
			IList list = new ArrayList();
			// Null entries in the selection are skipped.
			foreach (GridEXSelectedItem item in grid.SelectedItems)
				if (item != null)
					_getListSelectedItemsRec(item.GetRow(), ref list);
			return list;
		}

		protected void _getListSelectedItemsRec(GridEXRow row, ref IList list)
		{
			if (row == null)
				return;
			if (row.RowType == RowType.Record)
			{
				// Rows wrapping an EaiGridRow give the object it holds; other rows give their data
				// row as it is.
				object item = row.DataRow is EaiGridRow ? ((EaiGridRow)row.DataRow).UnderlyingObject : row.DataRow;
				// The Contains test drops duplicates, e.g. when a group and one of its rows are
				// both selected, the row's object appears once.
				if (item != null && !list.Contains(item))
					list.Add(item);
			}
			else if (row.RowType == RowType.GroupHeader)
				foreach (GridEXRow child in row.GetChildRows())
					_getListSelectedItemsRec(child, ref list);
		}
		#endregion

		#region Filter row
		/// <summary>The condition that the filter row's cell of the column holds, or null when empty.</summary>
		protected GridEXFilterCondition CreateColumnFilter(GridEXColumn column, bool b)
		{
			GridEX grid = column.Table.GridEX;
			object value = grid.FilterRow.Cells[column].Value;
			// Null and values whose text is empty both mean no filter on that column.
			if (value == null || Convert.ToString(value).Length == 0)
				return null;
			// Filtering is by substring, whatever the column's type, on the value's text.
			return new GridEXFilterCondition(column, ConditionOperator.Contains, value);
		}

		/// <summary>The filter row's values, as "column=value" separated by tabs.</summary>
		protected string CreateStringUserFilter(GridEX grid)
		{
			StringBuilder sb = new StringBuilder();
			// Example: a Name cell holding "abc" and an empty City cell give "Name=abc\t"; the
			// trailing tab is always there once any cell is kept.
			for (int i = 0; i < grid.FilterRow.Cells.Count; i++)
			{
				GridEXCell cell = grid.FilterRow.Cells[i];
				if (cell.Value != null && Convert.ToString(cell.Value).Length > 0)
					sb.Append(cell.Column.Key).Append('=').Append(Convert.ToString(cell.Value)).Append('\t');
			}
			return sb.ToString();
		}

		protected void CreateUserFilter(GridEX grid, string s)
		{
			// Cells absent from the string end up empty, so loading a filter replaces the whole
			// filter row rather than merging.
			ClearFilterRow(grid);
			if (string.IsNullOrEmpty(s))
				return;
			// Removing empty entries absorbs the trailing tab that CreateStringUserFilter writes.
			foreach (string part in s.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// The split is at the first '=', so a value may itself contain '=' but a key may
				// not; a part with no '=' or starting with '=' is skipped.
				int eq = part.IndexOf('=');
				GridEXCell cell = eq > 0 ? grid.FilterRow.Cells[part.Substring(0, eq)] : null;
				if (cell != null)
					cell.Value = part.Substring(eq + 1);
			}
		}

		protected void ClearFilterRow(GridEX grid)
		{
			for (int i = 0; i < grid.FilterRow.Cells.Count; i++)
				grid.FilterRow.Cells[i].Value = null;
		}

		/// <summary>The page's view follows the grid's, through TypeView: the page formats its columns for the view.</summary>
		protected void ManageViewFromGrid(GridEX grid)
		{
			// A card view leaves TypeView as it is.
			if (grid.View == View.TableView)
				TypeView = EaiGridTypeView.BOUND;
		}
		#endregion

		#region Grid configurations
		private string _contextName(GridEX grid)
		{
			// Two grids with the same Name in one page type share a layout entry.
			return GetType().Name + "." + grid.Name;
		}

		/// <summary>Keeps the current grid's configuration for the time the page is open.</summary>
		protected void _saveCurrentGridContext()
		{
			if (_currentGrid == null)
				return;
			EaiGridConfig config = new EaiGridConfig() { Name = _contextName(_currentGrid) };
			// Only the current grid's layout is captured here; other grids keep whatever entry
			// they already have.
			EaiSerializationTools.UpdateGridConfig(_currentGrid, config, true);
			_gridContexts[config.Name] = config;
		}

		protected void _loadCurrentGridContext()
		{
			EaiGridConfig config;
			if (_currentGrid != null && _gridContexts.TryGetValue(_contextName(_currentGrid), out config))
				EaiSerializationTools.LoadGridConfig(_currentGrid, config, true);
		}

		/// <summary>Saves the kept grid configurations in the user's folder.</summary>
		protected void _saveGridContext()
		{
			foreach (EaiGridConfig config in _gridContexts.Values)
				EaiSerializationTools.SaveGridConfig(config);
		}

		/// <summary>Gives the grids of the page their saved configurations.</summary>
		protected void _loadConfiguration()
		{
			foreach (GridEX grid in _grids(this))
			{
				// A grid with no saved layout keeps its designer layout and gets no entry, so it
				// is not written back unless it becomes current and is captured.
				EaiGridConfig config = EaiSerializationTools.LoadGridConfig(_contextName(grid));
				if (config != null)
				{
					_gridContexts[config.Name] = config;
					EaiSerializationTools.LoadGridConfig(grid, config, true);
				}
			}
		}

		/// <summary>
		/// Walks the control tree depth-first, yielding grids in the order they appear in each
		/// Controls collection, nested ones included.
		/// </summary>
		private static IEnumerable<GridEX> _grids(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is GridEX)
					yield return (GridEX)c;
				foreach (GridEX g in _grids(c))
					yield return g;
			}
		}
		#endregion

		#region Temporary files and purge
		/// <summary>Folder of the files that the pages make for a while (reports to show, exports).</summary>
		public static string TempFolder
		{
			get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Eai.Shell"); }
		}

		/// <summary>Deletes the pages' temporary files.</summary>
		public static void RemoveTempFiles()
		{
			if (!System.IO.Directory.Exists(TempFolder))
				return;
			// Only files directly in the folder are deleted; subfolders and their files stay.
			foreach (string file in System.IO.Directory.GetFiles(TempFolder))
			{
				try { System.IO.File.Delete(file); }
				catch (System.IO.IOException) { } // still open elsewhere: left for the next time
			}
		}

		/// <summary>
		/// Date before which a page's items are purged: today less the page's purge delay in months
		/// (preference "&lt;page&gt;.PurgeDelay", 12 by default), as a canonical timestamp.
		/// </summary>
		public static string ComputePurgeDate(string pageName)
		{
			int months = EaiSettings.GetInt(pageName + ".PurgeDelay", 12);
			// AddMonths keeps the time of day and clamps the day to the last day of a shorter
			// month when the target month has fewer days.
			return new Valdera.Kernel.DateTime.VallaraTimestamp(DateTime.Now.AddMonths(-months)).ToCanonicalString();
		}
		#endregion

		#region Bars and printing
		private bool? _barItemArchiveEnabled;

		/// <summary>Whether the page may archive now; by default, whether it archives at all.</summary>
		public bool BarItemArchiveEnabled
		{
			// Until the setter is used the page's ArchiveEnabled decides; once set, the stored
			// value wins.
			get { return _barItemArchiveEnabled ?? ArchiveEnabled(); }
			set { _barItemArchiveEnabled = value; }
		}

		public bool PrintEnabled()
		{
			// RecordCount counts records, not group headers, so a grid with only headers cannot
			// print.
			return _currentGrid != null && _currentGrid.RecordCount > 0;
		}

		public virtual void ManageBarItem(bool isEmpty, bool deleteEnable, bool printEnable)
		{
			// Without a main window the bar items are left unchanged.
			if (MainForm == null)
				return;
			MainForm.PrintBarItem.Enabled = printEnable ? InheritableBoolean.True : InheritableBoolean.False;
			MainForm.PrintBisBarItem.Enabled = printEnable ? InheritableBoolean.True : InheritableBoolean.False;
			MainForm.DeleteBarItem.Enabled = deleteEnable ? InheritableBoolean.True : InheritableBoolean.False;
			// Archiving needs both the page's permission and a non-empty list.
			MainForm.BarItemArchiveEnabled = BarItemArchiveEnabled && !isEmpty;
		}

		/// <summary>The main window shows which saved-information folder the page shows.</summary>
		protected void RefreshArchiveText()
		{
			if (MainForm != null)
				MainForm.ShowArchiveText(_filterSaveFile);
		}

		/// <summary>Prints the rows of the grid, one line each, its visible columns separated by tabs.</summary>
		protected void _initPrintDocument(GridEX grid)
		{
			_printGrid = grid;
			_printDocument = new PrintDocument();
			// Each print or preview starts at the first row again, since the row counter carries
			// over between pages of one job.
			_printDocument.BeginPrint += delegate { _printRow = 0; };
			_printDocument.PrintPage += _printPage;
		}

		/// <summary>Prints the page's grid; a printer's failure (none installed) is shown to the user.</summary>
		public void Print()
		{
			// The document is made once, on the first call, for the grid current then, and later
			// prints reuse it with that grid.
			if (_printDocument == null)
				_initPrintDocument(_currentGrid);
			try
			{
				using (PrintDialog dialog = new PrintDialog())
				{
					dialog.Document = _printDocument;
					// Nothing prints when the dialog is cancelled.
					if (dialog.ShowDialog(this) == DialogResult.OK)
						_printDocument.Print();
				}
			}
			catch (InvalidPrinterException ex)
			{
				VallaraLog.Exception(ex);
				VallaraAlert.Error(EaiShellDesktopBaseStrings.PrintText, ex.Message);
			}
		}

		/// <summary>Shows the print of the page's grid before it is printed.</summary>
		public void PrintPreview()
		{
			if (_printDocument == null)
				_initPrintDocument(_currentGrid);
			try
			{
				using (PrintPreviewDialog dialog = new PrintPreviewDialog())
				{
					dialog.Document = _printDocument;
					dialog.ShowDialog(this);
				}
			}
			catch (InvalidPrinterException ex)
			{
				VallaraLog.Exception(ex);
				VallaraAlert.Error(EaiShellDesktopBaseStrings.PrintBisText, ex.Message);
			}
		}

		private void _printPage(object sender, PrintPageEventArgs e)
		{
			Font font = _printGrid.Font;
			float y = e.MarginBounds.Top;
			float height = font.GetHeight(e.Graphics);
			e.Graphics.DrawString(TextTitle, font, Brushes.Black, e.MarginBounds.Left, y);
			// The title is followed by one blank line. Example: with a margin area 1000 units high
			// and 20-unit lines, rows start at 40 and the first page holds (1000 - 40) / 20 = 48
			// rows.
			y += 2 * height;
			// The title repeats on every page, and a row is printed only if its whole line fits
			// above the bottom margin.
			while (_printRow < _printGrid.RowCount && y + height <= e.MarginBounds.Bottom)
			{
				GridEXRow row = _printGrid.GetRow(_printRow++);
				StringBuilder line = new StringBuilder();
				// Only root-table columns are printed, in the table's column order, whatever order
				// the user dragged them into on screen.
				foreach (GridEXColumn column in _printGrid.RootTable.Columns)
					if (column.Visible)
						line.Append(row.Cells[column].Text).Append('\t');
				e.Graphics.DrawString(line.ToString(), font, Brushes.Black, e.MarginBounds.Left, y);
				y += height;
			}
			// Setting this true makes the document raise PrintPage again, continuing from
			// _printRow.
			e.HasMorePages = _printRow < _printGrid.RowCount;
		}
		#endregion

		#region Trees
		public override void RegisterTreeViewEvent(TreeView tvHead, TreeView tv)
		{
			_tvHead = tvHead;
			_tvArchive = tv;
			// Selections in either tree act only while this page is the main window's current
			// page.
			tvHead.AfterSelect += delegate(object sender, TreeViewEventArgs e) { if (MainForm.CurrentPage == this) SelectHeadTree(e.Node); };
			tv.AfterSelect += delegate(object sender, TreeViewEventArgs e) { if (MainForm.CurrentPage == this) SelectArchiveTree(e.Node); };
		}

		protected void DoSelectNode(TreeNode node)
		{
			// Choosing the node already selected raises no AfterSelect, so the selection is run
			// directly; otherwise setting SelectedNode raises AfterSelect, whose handler runs it.
			if (node.TreeView.SelectedNode == node)
				SelectHeadTree(node);
			else
				node.TreeView.SelectedNode = node;
		}

		/// <summary>The folder of that name in the folder tree, or null.</summary>
		protected TreeNode GetFolderTreeNode(string name)
		{
			return _tvArchive == null ? null : _find(_tvArchive.Nodes, name);
		}

		private static TreeNode _find(TreeNodeCollection nodes, string name)
		{
			// Depth-first, so when several folders share a name the first one met, parents before
			// children, is returned.
			foreach (TreeNode node in nodes)
			{
				if (node.Text == name)
					return node;
				TreeNode found = _find(node.Nodes, name);
				if (found != null)
					return found;
			}
			return null;
		}

		protected void _changeFolderName(string name)
		{
			// Null is stored as empty, the value that means no folder.
			_filterSaveFile = name ?? string.Empty;
			RefreshArchiveText();
		}

		protected virtual void RestoreSelectionFromFolder() { }
		protected virtual void MoveSelectionToFolder(string name) { }
		protected virtual void SelectArchiveTree(TreeNode node) { }
		protected virtual void SelectHeadTree(TreeNode node) { }
		#endregion

		#region Page
		public override bool FieldChooserEnabled()
		{
			return true;
		}

		public override void ShowFieldChooser()
		{
			if (_currentGrid != null)
				_currentGrid.ShowFieldChooser(MainForm, EaiShellDesktopBaseStrings.FieldChooserTitle);
		}

		public override void RefreshList()
		{
			if (_currentGrid != null)
				_currentGrid.Refetch();
		}

		public override void SaveConfiguration()
		{
			// The current grid is captured first so its latest layout is among those written.
			_saveCurrentGridContext();
			_saveGridContext();
		}

		/// <summary>
		/// Asks the portal password of a login: { code, password }. The code is 1 (OK), 2 when no
		/// password is given (or the dialog is cancelled), 3 when, testing, the password is not the
		/// one kept for that login.
		/// </summary>
		public object[] AskLoginPassword(string login, bool test)
		{
			using (EaiConnexionDialog dialog = new EaiConnexionDialog(login, null, null, true, false, false))
			{
				DialogResult result = dialog.ShowDialog(this);
				string password = dialog.SagePortalPassword;
				// The dialog result gives the code directly: OK is 1 and Cancel is 2, other
				// results keep their own value.
				int code = (int)result;
				if (result == DialogResult.OK && string.IsNullOrEmpty(password))
					code = 2;
				else if (result == DialogResult.OK && test)
				{
					// The check applies only when a login is kept and it is the same login;
					// otherwise the typed password is accepted as it is.
					EaiLogin kept = EaiCacheContainer.MainManager.SharedManager.GetAuthorizationPortalLogin();
					if (kept != null && kept.Login == login && kept.DecryptPassword != password)
						code = 3;
				}
				// The password is returned whatever the code, including after a cancel.
				return new object[] { code, password };
			}
		}
		#endregion
	}
}
