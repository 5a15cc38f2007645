// Stand-in for Janus.Windows.GridEX.GridEX: a grid bound to a list (IList / IListSource, items read
// through their property descriptors), shown in a plain WinForms DataGridView with the table's
// visible columns, its filter and sort keys applied. Rows, cells and the selection follow the data; the view shows
// the selection and alternating colours set, and the columns take the widths and order (a header dragged onto
// another) the user gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.Common;

namespace Janus.Windows.GridEX
{
	public class GridEXCell
	{
		internal GridEXCell(GridEXRow row, GridEXColumn column) { Row = row; Column = column; }
		public GridEXRow Row { get; private set; }
		public GridEXColumn Column { get; private set; }
		public int ImageIndex { get; set; }
		public string ToolTipText { get; set; }
		public GridEXFormatStyle FormatStyle { get; set; }

		private object _value;
		private bool _valueSet;

		public object Value
		{
			get { return _valueSet || Row.DataRow == null ? _value : Row._read(Column); }
			set { _value = value; _valueSet = true; }
		}

		public string Text
		{
			get { object v = Value; return v == null ? "" : Convert.ToString(v); }
			set { Value = value; }
		}
	}

	public class GridEXCellCollection
	{
		private GridEXRow _row;
		private Dictionary<GridEXColumn, GridEXCell> _cells = new Dictionary<GridEXColumn, GridEXCell>();
		internal GridEXCellCollection(GridEXRow row) { _row = row; }

		public GridEXCell this[GridEXColumn column]
		{
			get
			{
				GridEXCell cell;
				if (!_cells.TryGetValue(column, out cell))
					_cells[column] = cell = new GridEXCell(_row, column);
				return cell;
			}
		}

		public GridEXCell this[string key] { get { GridEXColumn c = _row.Table.Columns[key]; return c == null ? null : this[c]; } }
		public GridEXCell this[int index] { get { return this[_row.Table.Columns[index]]; } }
		public int Count { get { return _row.Table.Columns.Count; } }
	}

	public class GridEXRow
	{
		private GridEXCellCollection _cells;

		internal GridEXRow(GridEX grid, GridEXTable table, object dataRow, int position, RowType rowType)
		{
			GridEX = grid; Table = table; DataRow = dataRow; Position = position; RowType = rowType;
			_cells = new GridEXCellCollection(this);
			Expanded = true;
		}

		public GridEX GridEX { get; private set; }
		public GridEXTable Table { get; private set; }
		public object DataRow { get; private set; }
		public int Position { get; private set; }
		public int RowIndex { get { return Position; } }
		public RowType RowType { get; private set; }
		public bool Expanded { get; set; }
		public bool Selected { get { return GridEX != null && GridEX.SelectedItems._contains(this); } }
		public GridEXCellCollection Cells { get { return _cells; } }
		public GridEXFormatStyle RowStyle { get; set; }
		public string GroupCaption { get; set; }
		public object GroupValue { get; set; }
		public GridEXRow Parent { get; internal set; }
		public bool IsChecked { get; set; }

		/// <summary>
		/// In this stub GetChildRows always gives an empty array and GetChildRecords always 0,
		/// unlike Janus, which gives the child or grouped rows under a row of a hierarchical or
		/// grouped grid.
		/// </summary>
		public GridEXRow[] GetChildRows() { return new GridEXRow[0]; }
		public int GetChildRecords() { return 0; }
		/// <summary>
		/// BeginEdit and EndEdit do nothing in this stub, unlike Janus, where they start an edit of
		/// the row and commit it to the data source.
		/// </summary>
		public void BeginEdit() { }
		public void EndEdit() { }

		internal object _read(GridEXColumn column)
		{
			if (DataRow == null || string.IsNullOrEmpty(column.DataMember))
				return null;
			PropertyDescriptor pd = TypeDescriptor.GetProperties(DataRow).Find(column.DataMember, true);
			return pd == null ? null : pd.GetValue(DataRow);
		}
	}

	public class GridEXSelectedItem
	{
		private GridEXRow _row;
		internal GridEXSelectedItem(GridEXRow row) { _row = row; }
		public GridEXRow GetRow() { return _row; }
		public int Position { get { return _row.Position; } }
		public RowType RowType { get { return _row.RowType; } }
		public GridEXTable Table { get { return _row.Table; } }
	}

	public class GridEXSelectedItemCollection : CollectionBase
	{
		private GridEX _grid;
		internal GridEXSelectedItemCollection(GridEX grid) { _grid = grid; }
		public GridEXSelectedItem this[int index] { get { return (GridEXSelectedItem)List[index]; } }
		public int Add(int position)
		{
			GridEXRow r = _grid.GetRow(position);
			if (r == null)
				return -1;
			_grid._select(position);
			if (!_contains(r))
				_add(r);
			return Count - 1;
		}
		internal void _add(GridEXRow row) { List.Add(new GridEXSelectedItem(row)); }
		internal bool _contains(GridEXRow row) { foreach (GridEXSelectedItem i in List) if (i.GetRow() == row) return true; return false; }
		public new void Clear() { base.Clear(); _grid._selectionCleared(); }
		internal void _reset() { InnerList.Clear(); }
	}

	public class GridEXFilterRow : GridEXRow
	{
		internal GridEXFilterRow(GridEX grid) : base(grid, grid.RootTable, null, -2, RowType.FilterRow) { }
	}

	public class EditorsControlStyle { public ButtonAppearance ButtonAppearance { get; set; } }
	public class WatermarkImage { public ContentAlignment ImageAlign { get; set; } public Image Image { get; set; } }

	public class GridEX : UserControl, ISupportInitialize
	{
		private DataGridView _view = new DataGridView();
		private GridEXTable _rootTable = new GridEXTable();
		private GridEXLayout _designTimeLayout;
		private object _dataSource;
		private string _dataMember = "";
		private List<GridEXRow> _rows = new List<GridEXRow>();
		private GridEXSelectedItemCollection _selected;
		private GridEXFilterRow _filterRow;
		private int _row = -1;
		private bool _filling;

		public GridEX()
		{
			_rootTable._grid = this;
			_selected = new GridEXSelectedItemCollection(this);
			_filterRow = new GridEXFilterRow(this);
			EditorsControlStyle = new EditorsControlStyle();
			WatermarkImage = new WatermarkImage();
			SelectedFormatStyle = new GridEXFormatStyle();
			_view.Dock = DockStyle.Fill;
			// The view is always read-only in this stub, whatever AllowEdit or EditMode say,
			// unlike Janus, where cells can be edited when those allow it.
			_view.ReadOnly = true;
			_view.AllowUserToAddRows = false;
			_view.AllowUserToDeleteRows = false;
			_view.RowHeadersVisible = false;
			_view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			_view.BackgroundColor = SystemColors.Window;
			_view.SelectionChanged += _viewSelectionChanged;
			_view.CellMouseClick += delegate(object s, DataGridViewCellMouseEventArgs e) { _lastHit = e.RowIndex < 0 ? GridArea.ColumnHeader : GridArea.Cell; };
			_view.Click += delegate(object s, EventArgs e) { OnClick(e); };
			_view.DoubleClick += delegate(object s, EventArgs e) { OnDoubleClick(e); };
			_view.MouseDown += delegate(object s, MouseEventArgs e) { _pressedColumn = ColumnFromPoint(e.X, e.Y); OnMouseDown(e); };
			_view.MouseUp += delegate(object s, MouseEventArgs e) { OnMouseUp(e); };
			_view.MouseMove += delegate(object s, MouseEventArgs e) { OnMouseMove(e); };
			_view.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			_view.ColumnHeaderMouseClick += _viewColumnHeaderClick;
			_view.ColumnWidthChanged += delegate(object s, DataGridViewColumnEventArgs e) { if (!_filling && e.Column.Tag is GridEXColumn) ((GridEXColumn)e.Column.Tag).Width = e.Column.Width; };
			Controls.Add(_view);
		}

		private GridArea _lastHit = GridArea.Nowhere;
		private GridEXColumn _pressedColumn;

		#region Appearance properties (kept for the callers)
		/// <summary>
		/// Most of these appearance properties are only stored here and never drawn, unlike Janus,
		/// which applies them; only AlternatingColors (read when the view is filled) and
		/// SelectionMode (mapped onto the view's MultiSelect) take effect.
		/// </summary>
		public bool AllowCardSizing { get; set; }
		public InheritableBoolean AllowDelete { get; set; }
		public InheritableBoolean AllowEdit { get; set; }
		public InheritableBoolean AllowRemoveColumns { get; set; }
		public bool AlternatingColors { get; set; }
		public new BorderStyle BorderStyle { get; set; }
		public string BuiltInTextsData { get; set; }
		public CellToolTip CellToolTip { get; set; }
		public bool CenterSingleCard { get; set; }
		public bool ColumnAutoResize { get; set; }
		public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
		public AlphaMode DefaultBackColorAlphaMode { get; set; }
		public bool DynamicFiltering { get; set; }
		public EditorsControlStyle EditorsControlStyle { get; private set; }
		public EditMode EditMode { get; set; }
		public bool EmptyRows { get; set; }
		public bool ExpandableCards { get; set; }
		public FilterMode FilterMode { get; set; }
		public FilterRowButtonStyle FilterRowButtonStyle { get; set; }
		public FilterRowUpdateMode FilterRowUpdateMode { get; set; }
		public FocusCellDisplayMode FocusCellDisplayMode { get; set; }
		public GridLines GridLines { get; set; }
		public GridLineStyle GridLineStyle { get; set; }
		public GroupMode GroupMode { get; set; }
		public bool HasEditorsControlStyle { get; set; }
		public bool Hierarchical { get; set; }
		public InheritableBoolean HideColumnsWhenGrouped { get; set; }
		public HideSelection HideSelection { get; set; }
		public ImageList ImageList { get; set; }
		public bool RecordNavigator { get; set; }
		public InheritableBoolean RepeatHeaders { get; set; }
		public GridEXFormatStyle SelectedFormatStyle { get; private set; }
		public int TableSpacing { get; set; }
		public ThemedArea ThemedAreas { get; set; }
		public bool TreeLines { get; set; }
		public VisualStyleManager VisualStyleManager { get; set; }
		public WatermarkImage WatermarkImage { get; private set; }
		public int HorizontalScrollPosition { get; set; }
		public View View { get; set; }

		/// <summary>
		/// No group-by box is shown in this stub, whatever this is set to, and rows are never
		/// grouped, unlike Janus.
		/// </summary>
		public bool GroupByBoxVisible { get; set; }

		public new SelectionMode SelectionMode
		{
			get { return _view.MultiSelect ? SelectionMode.MultipleSelection : SelectionMode.SingleSelection; }
			set { _view.MultiSelect = value != SelectionMode.SingleSelection; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Of these events, the stub raises only SelectionChanged, FormattingRow, ColumnHeaderClick
		/// and ColumnMoved; the others are never raised, unlike Janus, where filtering, row
		/// loading, owner drawing, expanding, grouping and deleting raise them.
		/// </summary>
		public event EventHandler SelectionChanged;
		public event CancelEventHandler ApplyingFilter;
		public event EventHandler FilterApplied;
		public event RowLoadEventHandler FormattingRow;
		public event RowLoadEventHandler LoadingRow;
		public event DrawGridAreaEventHandler DrawGridArea;
		public event ColumnActionEventHandler ClearFilterButtonClick;
		public event ColumnActionEventHandler ColumnMoved;
		public event ColumnActionEventHandler ColumnHeaderClick;
		public event RowDragEventHandler RowDrag;
		public event RowActionCancelEventHandler CollapsingRow;
		public event RowActionCancelEventHandler ExpandingRow;
		public event GroupsChangingEventHandler GroupsChanging;
		public event RowActionCancelEventHandler DeletingRecord;
		#endregion

		public GridEXTable RootTable
		{
			get { return _rootTable; }
			set { _rootTable = value ?? new GridEXTable(); _rootTable._grid = this; Refetch(); }
		}

		public GridEXLayout DesignTimeLayout
		{
			get { return _designTimeLayout; }
			set
			{
				_designTimeLayout = value;
				if (value != null)
				{
					value.ApplyTo(_rootTable);
					Refetch();
				}
			}
		}

		public object DataSource
		{
			get { return _dataSource; }
			set { _listen(false); _dataSource = value; _listen(true); Refetch(); }
		}

		public string DataMember
		{
			get { return _dataMember; }
			set { _listen(false); _dataMember = value ?? ""; _listen(true); Refetch(); }
		}

		public void SetDataBinding(object dataSource, string dataMember)
		{
			_listen(false);
			_dataSource = dataSource;
			_dataMember = dataMember ?? "";
			_listen(true);
			Refetch();
		}

		/// <summary>A bound list that tells its changes is followed: the rows are read again.</summary>
		private void _listen(bool on)
		{
			IBindingList list = _list() as IBindingList;
			if (list == null)
				return;
			if (on)
				list.ListChanged += _listChanged;
			else
				list.ListChanged -= _listChanged;
		}

		private void _listChanged(object sender, ListChangedEventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Refetch));
			else
				Refetch();
		}

		public GridEXFilterRow FilterRow { get { return _filterRow; } }
		public GridEXSelectedItemCollection SelectedItems { get { return _selected; } }
		public int RowCount { get { return _rows.Count; } }
		/// <summary>
		/// RecordCount equals RowCount here because this stub builds no group rows; in Janus
		/// RowCount also counts group rows while RecordCount counts records only.
		/// </summary>
		public int RecordCount { get { return _rows.Count; } }
		private bool _fieldChooserVisible;
		public bool IsFieldChooserVisible() { return _fieldChooserVisible; }

		public int Row
		{
			get { return _row; }
			set { MoveTo(value); }
		}

		public GridEXRow CurrentRow { get { return GetRow(); } }
		public GridEXColumn CurrentColumn { get; set; }

		public int FirstRow
		{
			get { return _view.FirstDisplayedScrollingRowIndex; }
			set { if (value >= 0 && value < _view.Rows.Count) _view.FirstDisplayedScrollingRowIndex = value; }
		}

		public int LastVisibleRow(bool includePartial)
		{
			return Math.Min(_rows.Count, FirstRow + _view.DisplayedRowCount(includePartial)) - 1;
		}

		/// <summary>
		/// CurrentTable is always the root table in this stub, unlike Janus, which gives the table
		/// of the current row in a hierarchical grid.
		/// </summary>
		public GridEXTable CurrentTable { get { return _rootTable; } }

		public GridEXRow GetRow() { return GetRow(_row); }

		public GridEXRow GetRow(int position)
		{
			return position >= 0 && position < _rows.Count ? _rows[position] : null;
		}

		public GridEXRow[] GetRows() { return _rows.ToArray(); }
		/// <summary>
		/// GetDataRows gives the same rows as GetRows here, since this stub makes only record rows;
		/// in Janus it leaves out group and other non-record rows.
		/// </summary>
		public GridEXRow[] GetDataRows() { return _rows.ToArray(); }

		public bool MoveFirst() { return MoveTo(0); }
		public bool MoveLast() { return MoveTo(_rows.Count - 1); }

		public bool MoveTo(int position)
		{
			if (position < 0 || position >= _rows.Count)
			{
				_row = position == -2 ? -2 : -1;
				return false;
			}
			_row = position;
			_filling = true;
			try
			{
				_view.ClearSelection();
				_view.CurrentCell = _view.Rows[position].Cells.Count > 0 ? _view.Rows[position].Cells[0] : null;
				_view.Rows[position].Selected = true;
			}
			finally { _filling = false; }
			_syncSelection();
			return true;
		}

		public bool MoveTo(GridEXRow row) { return row != null && MoveTo(row.Position); }

		/// <summary>Moves to the first row (from startRow) that meets the condition.</summary>
		public bool Find(GridEXFilterCondition condition, int startRow, int direction)
		{
			for (int i = Math.Max(0, startRow); i >= 0 && i < _rows.Count; i += direction >= 0 ? 1 : -1)
				if (condition.Evaluate(_rows[i]))
					return MoveTo(i);
			return false;
		}

		public GridArea HitTest() { Point p = PointToClient(Cursor.Position); return HitTest(p.X, p.Y); }

		public GridArea HitTest(int x, int y)
		{
			DataGridView.HitTestInfo info = _view.HitTest(x, y);
			switch (info.Type)
			{
				case DataGridViewHitTestType.Cell: return GridArea.Cell;
				case DataGridViewHitTestType.ColumnHeader: return GridArea.ColumnHeader;
				case DataGridViewHitTestType.RowHeader: return GridArea.RowHeader;
			}
			return GridArea.Nowhere;
		}

		public GridEXColumn ColumnFromPoint() { Point p = PointToClient(Cursor.Position); return ColumnFromPoint(p.X, p.Y); }

		public GridEXColumn ColumnFromPoint(int x, int y)
		{
			DataGridView.HitTestInfo info = _view.HitTest(x, y);
			if (info.ColumnIndex < 0)
				return null;
			return _view.Columns[info.ColumnIndex].Tag as GridEXColumn;
		}

		/// <summary>
		/// This stub shows the field chooser as a modal dialog of check boxes and applies the
		/// choices once it closes, unlike the Janus field chooser, a separate window from which
		/// columns are dragged onto the grid.
		/// </summary>
		public void ShowFieldChooser(Form owner, string title)
		{
			_fieldChooserVisible = true;
			using (Form f = new Form())
			{
				f.Text = title;
				CheckedListBox list = new CheckedListBox();
				list.Dock = DockStyle.Fill;
				list.CheckOnClick = true;
				foreach (GridEXColumn c in _rootTable.Columns)
					list.Items.Add(c.Caption, c.Visible);
				f.Controls.Add(list);
				f.ShowDialog(owner);
				for (int i = 0; i < list.Items.Count; i++)
					_rootTable.Columns[i].Visible = list.GetItemChecked(i);
			}
			_fieldChooserVisible = false;
			Refetch();
		}

		public void ShowFieldChooser(Form owner) { ShowFieldChooser(owner, ""); }
		/// <summary>
		/// The table and the flag are ignored in this stub; the root table's columns are always
		/// listed.
		/// </summary>
		public void ShowFieldChooser(Form owner, string title, GridEXTable table, bool b) { ShowFieldChooser(owner, title); }
		public void HideFieldChooser() { _fieldChooserVisible = false; }

		public void RetrieveStructure()
		{
			_rootTable.Columns.Clear();
			foreach (PropertyDescriptor pd in _itemProperties())
				_rootTable.Columns.Add(pd.Name).Caption = pd.DisplayName;
			Refetch();
		}

		/// <summary>
		/// ExpandRecords, CollapseGroups, ExpandGroups and UpdateData do nothing in this stub,
		/// unlike Janus, where they expand or collapse rows and groups and commit pending edits to
		/// the data source.
		/// </summary>
		public void ExpandRecords() { }
		public void CollapseGroups() { }
		public void ExpandGroups() { }
		public void UpdateData() { }
		public void BeginInit() { }
		public void EndInit() { Refetch(); }
		public void Select() { base.Select(); }

		public override void Refresh()
		{
			Refetch();
			base.Refresh();
		}

		/// <summary>Reads the bound list again into rows (filter and sort keys applied) and redraws the view.</summary>
		public void Refetch()
		{
			if (_filling)
				return;
			IList list = _list();
			if (list != null && _rootTable.Columns.Count == 0)
				foreach (PropertyDescriptor pd in _itemProperties())
					_rootTable.Columns.Add(pd.Name).Caption = pd.DisplayName;
			List<GridEXRow> rows = new List<GridEXRow>();
			if (list != null)
				foreach (object item in list)
				{
					GridEXRow r = new GridEXRow(this, _rootTable, item, rows.Count, RowType.Record);
					if (_rootTable.FilterApplied == null || _rootTable.FilterApplied.Evaluate(r))
						rows.Add(r);
				}
			if (_rootTable.SortKeys.Count > 0)
				rows.Sort(_compare);
			_rows = new List<GridEXRow>();
			foreach (GridEXRow r in rows)
				_rows.Add(new GridEXRow(this, _rootTable, r.DataRow, _rows.Count, RowType.Record));
			_fillView();
		}

		private int _compare(GridEXRow a, GridEXRow b)
		{
			foreach (GridEXSortKey key in _rootTable.SortKeys)
			{
				int c = Comparer.Default.Compare(a.Cells[key.Column].Value, b.Cells[key.Column].Value);
				if (c != 0)
					return key.SortOrder == SortOrder.Descending ? -c : c;
			}
			return 0;
		}

		private void _fillView()
		{
			_filling = true;
			try
			{
				_view.Rows.Clear();
				_view.Columns.Clear();
				List<GridEXColumn> columns = new List<GridEXColumn>();
				foreach (GridEXColumn c in _rootTable.Columns)
					if (c.Visible)
						columns.Add(c);
				columns.Sort(delegate(GridEXColumn a, GridEXColumn b) { return a.Position.CompareTo(b.Position); });
				foreach (GridEXColumn c in columns)
				{
					int i = _view.Columns.Add(c.Key, c.Caption);
					_view.Columns[i].Tag = c;
					_view.Columns[i].Width = Math.Max(20, c.Width);
					_view.Columns[i].SortMode = DataGridViewColumnSortMode.Programmatic;
				}
				foreach (GridEXRow r in _rows)
				{
					if (FormattingRow != null)
						FormattingRow(this, new RowLoadEventArgs(r));
					object[] values = new object[columns.Count];
					for (int i = 0; i < columns.Count; i++)
						values[i] = r.Cells[columns[i]].Text;
					int index = _view.Rows.Add(values);
					foreach (GridEXFormatCondition f in _rootTable.FormatConditions)
						if (f.Enabled && f.Matches(r) && f.FormatStyle.ForeColor != Color.Empty)
							_view.Rows[index].DefaultCellStyle.ForeColor = f.FormatStyle.ForeColor;
				}
				_view.AlternatingRowsDefaultCellStyle.BackColor = AlternatingColors ? SystemColors.ControlLight : Color.Empty;
				_view.ClearSelection();
			}
			finally { _filling = false; }
			_row = _rows.Count > 0 ? Math.Min(Math.Max(_row, 0), _rows.Count - 1) : -1;
			_syncSelection();
		}

		private void _viewSelectionChanged(object sender, EventArgs e)
		{
			if (_filling)
				return;
			if (_view.CurrentRow != null)
				_row = _view.CurrentRow.Index;
			_syncSelection();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private void _syncSelection()
		{
			_selected._reset();
			foreach (DataGridViewRow r in _view.SelectedRows)
				if (r.Index < _rows.Count)
					_selected._add(_rows[r.Index]);
		}

		internal void _select(int position)
		{
			_view.Rows[position].Selected = true;
		}

		internal void _selectionCleared()
		{
			if (!_filling)
				_view.ClearSelection();
		}

		private void _viewColumnHeaderClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			GridEXColumn column = _view.Columns[e.ColumnIndex].Tag as GridEXColumn;
			if (column == null)
				return;
			if (_pressedColumn != null && _pressedColumn != column)
			{
				_moveColumn(_pressedColumn, column);
				return;
			}
			if (ColumnHeaderClick != null)
				ColumnHeaderClick(this, new ColumnActionEventArgs(column));
			SortOrder order = column.SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			_rootTable.SortKeys.Clear();
			_rootTable.SortKeys.Add(new GridEXSortKey(column, order));
			Refetch();
		}

		/// <summary>A column dragged onto another takes its place; then a position the handlers of ColumnMoved give it.</summary>
		private void _moveColumn(GridEXColumn column, GridEXColumn target)
		{
			List<GridEXColumn> order = new List<GridEXColumn>();
			foreach (GridEXColumn c in _rootTable.Columns)
				order.Add(c);
			order.Sort(delegate(GridEXColumn a, GridEXColumn b) { int p = a.Position.CompareTo(b.Position); return p != 0 ? p : a.Index.CompareTo(b.Index); });
			_place(order, column, order.IndexOf(target));
			if (ColumnMoved != null)
				ColumnMoved(this, new ColumnActionEventArgs(column));
			_place(order, column, Math.Min(Math.Max(column.Position, 0), order.Count - 1));
			_fillView();
		}

		private static void _place(List<GridEXColumn> order, GridEXColumn column, int index)
		{
			order.Remove(column);
			order.Insert(index, column);
			for (int i = 0; i < order.Count; i++)
				order[i].Position = i;
		}

		private IList _list()
		{
			object source = _dataSource;
			if (source == null)
				return null;
			if (source is IListSource)
				source = ((IListSource)source).GetList();
			if (!string.IsNullOrEmpty(_dataMember) && source is ITypedList)
			{
				PropertyDescriptor pd = ((ITypedList)source).GetItemProperties(null).Find(_dataMember, true);
				IList list = source as IList;
				if (pd != null && list != null && list.Count > 0)
					source = pd.GetValue(list[0]);
			}
			if (source is IListSource)
				source = ((IListSource)source).GetList();
			return source as IList;
		}

		private PropertyDescriptorCollection _itemProperties()
		{
			IList list = _list();
			if (list is ITypedList)
				return ((ITypedList)list).GetItemProperties(null);
			if (list != null && list.Count > 0)
				return TypeDescriptor.GetProperties(list[0]);
			return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
		}
	}
}
