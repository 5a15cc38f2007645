// Stand-in for the GridEX table model (Janus.Windows.GridEX): tables, columns, sort keys, groups,
// filter and format conditions, layouts. Filter conditions are evaluated on the row values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Janus.Windows.GridEX
{
	public class GridEXFormatStyle
	{
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font Font { get; set; }
		public FontStyle FontStyle { get; set; }
		public TriState FontBold { get; set; }
		public TriState FontUnderline { get; set; }
		public int Alpha { get; set; }
		public AlphaMode BackColorAlphaMode { get; set; }
		public ImageHorizontalAlignment ImageHorizontalAlignment { get; set; }
		public TextAlignment TextAlignment { get; set; }
	}

	public class GridEXColumn
	{
		private GridEXSortKey _sortKey;

		public GridEXColumn() : this("") { }
		public GridEXColumn(string key)
		{
			Key = key; DataMember = key; Caption = key; Visible = true; Width = 100; Position = -1; AllowSort = true;
			CellStyle = new GridEXFormatStyle(); HeaderStyle = new GridEXFormatStyle();
			FilterEditType = 0;
		}

		public string Key { get; set; }
		public string DataMember { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; }
		public int Width { get; set; }
		public int Position { get; set; }
		public bool WordWrap { get; set; }
		public bool Selectable { get; set; }
		public bool ShowInFieldChooser { get; set; }
		public bool AllowSort { get; set; }
		public InheritableBoolean AllowGroup { get; set; }
		public InheritableBoolean AllowSize { get; set; }
		public InheritableBoolean AllowRemove { get; set; }
		public bool CardCaption { get; set; }
		public bool IsSorted { get { return SortKey != null; } }
		public bool IsGrouped { get { return Group != null; } }
		public int MaxLines { get; set; }
		public string FormatString { get; set; }
		public ColumnType ColumnType { get; set; }
		public ColumnBoundMode BoundMode { get; set; }
		public ColumnOwnerDrawnMode OwnerDrawnMode { get; set; }
		public int FilterEditType { get; set; }
		public GridEXFormatStyle CellStyle { get; private set; }
		public GridEXFormatStyle HeaderStyle { get; private set; }
		public object Tag { get; set; }
		public GridEXTable Table { get; internal set; }
		public int Index { get { return Table == null ? -1 : Table.Columns.IndexOf(this); } }

		public SortOrder SortOrder
		{
			get { return SortKey == null ? SortOrder.None : SortKey.SortOrder; }
		}

		public GridEXSortKey SortKey
		{
			get
			{
				if (Table != null)
					foreach (GridEXSortKey key in Table.SortKeys)
						if (key.Column == this)
							return key;
				return _sortKey;
			}
		}

		public GridEXGroup Group
		{
			get
			{
				if (Table != null)
					foreach (GridEXGroup group in Table.Groups)
						if (group.Column == this)
							return group;
				return null;
			}
		}

		/// <summary>
		/// Empty in this stub, so Width stays as it was set; in Janus GridEX, AutoSize resizes the
		/// column to fit its contents.
		/// </summary>
		public void AutoSize() { }
	}

	public class GridEXColumnCollection : CollectionBase
	{
		private GridEXTable _table;
		internal GridEXColumnCollection(GridEXTable table) { _table = table; }

		public GridEXColumn this[int index] { get { return (GridEXColumn)List[index]; } }

		public GridEXColumn this[string key]
		{
			get
			{
				foreach (GridEXColumn column in List)
					if (string.Equals(column.Key, key, StringComparison.OrdinalIgnoreCase))
						return column;
				return null;
			}
		}

		public GridEXColumn Add(string key) { GridEXColumn c = new GridEXColumn(key); Add(c); return c; }
		public int Add(GridEXColumn column) { column.Table = _table; if (column.Position < 0) column.Position = List.Count; return List.Add(column); }
		public bool Contains(string key) { return this[key] != null; }
		public bool Contains(GridEXColumn column) { return List.Contains(column); }
		public int IndexOf(GridEXColumn column) { return List.IndexOf(column); }
		public void Remove(GridEXColumn column) { List.Remove(column); }
	}

	public class GridEXSortKey
	{
		public GridEXSortKey(GridEXColumn column, SortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridEXColumn Column { get; private set; }
		public SortOrder SortOrder { get; set; }
	}

	public class GridEXSortKeyCollection : CollectionBase
	{
		public GridEXSortKey this[int index] { get { return (GridEXSortKey)List[index]; } }
		public int Add(GridEXSortKey key) { return List.Add(key); }
		public void Remove(GridEXSortKey key) { List.Remove(key); }
	}

	public class GridEXGroup
	{
		public GridEXGroup(GridEXColumn column) : this(column, SortOrder.Ascending) { }
		public GridEXGroup(GridEXColumn column, SortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridEXColumn Column { get; private set; }
		public SortOrder SortOrder { get; set; }
	}

	public class GridEXGroupCollection : CollectionBase
	{
		public GridEXGroup this[int index] { get { return (GridEXGroup)List[index]; } }
		public int Add(GridEXGroup group) { return List.Add(group); }
		public void Remove(GridEXGroup group) { List.Remove(group); }
	}

	/// <summary>
	/// A filter condition on a column, or a composite of conditions joined by And/Or.
	/// </summary>
	public class GridEXFilterCondition
	{
		private List<KeyValuePair<LogicalOperator, GridEXFilterCondition>> _conditions = new List<KeyValuePair<LogicalOperator, GridEXFilterCondition>>();

		public GridEXFilterCondition() { }
		public GridEXFilterCondition(GridEXColumn column, ConditionOperator conditionOperator, object value1)
		{
			Column = column; ConditionOperator = conditionOperator; Value1 = value1;
		}

		public GridEXColumn Column { get; set; }
		public ConditionOperator ConditionOperator { get; set; }
		public object Value1 { get; set; }
		public object Value2 { get; set; }

		public IList Conditions
		{
			get { ArrayList list = new ArrayList(); foreach (var c in _conditions) list.Add(c.Value); return list; }
		}

		public void AddCondition(GridEXFilterCondition condition) { AddCondition(LogicalOperator.And, condition); }
		public void AddCondition(LogicalOperator op, GridEXFilterCondition condition)
		{
			_conditions.Add(new KeyValuePair<LogicalOperator, GridEXFilterCondition>(op, condition));
		}

		/// <summary>True when the row meets the condition (and its sub-conditions, in order).</summary>
		public bool Evaluate(GridEXRow row)
		{
			bool result = true;
			bool first = true;
			if (Column != null)
			{
				result = _match(row.Cells[Column].Value);
				first = false;
			}
			foreach (var c in _conditions)
			{
				bool r = c.Value.Evaluate(row);
				if (first) { result = r; first = false; }
				else if (c.Key == LogicalOperator.And) result = result && r;
				else result = result || r;
			}
			return result;
		}

		private bool _match(object value)
		{
			string s = value == null || value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
			string v = Value1 == null ? null : Convert.ToString(Value1, CultureInfo.CurrentCulture);
			switch (ConditionOperator)
			{
				case ConditionOperator.IsNull: return string.IsNullOrEmpty(s); // the kernel keeps a null string as an empty one
				case ConditionOperator.NotIsNull: return !string.IsNullOrEmpty(s);
				case ConditionOperator.IsEmpty: return string.IsNullOrEmpty(s);
				case ConditionOperator.NotIsEmpty: return !string.IsNullOrEmpty(s);
				case ConditionOperator.Contains: return v == null || (s != null && s.IndexOf(v, StringComparison.CurrentCultureIgnoreCase) >= 0);
				case ConditionOperator.NotContains: return v == null || s == null || s.IndexOf(v, StringComparison.CurrentCultureIgnoreCase) < 0;
				case ConditionOperator.BeginsWith: return v == null || (s != null && s.StartsWith(v, StringComparison.CurrentCultureIgnoreCase));
				case ConditionOperator.EndsWith: return v == null || (s != null && s.EndsWith(v, StringComparison.CurrentCultureIgnoreCase));
				case ConditionOperator.NotEqual: return v == null || !string.Equals(s, v, StringComparison.CurrentCultureIgnoreCase);
				case ConditionOperator.Equal: return v == null || string.Equals(s, v, StringComparison.CurrentCultureIgnoreCase);
				default:
					int cmp = Comparer.Default.Compare(value, Value1);
					switch (ConditionOperator)
					{
						case ConditionOperator.GreaterThan: return cmp > 0;
						case ConditionOperator.GreaterThanOrEqualTo: return cmp >= 0;
						case ConditionOperator.LessThan: return cmp < 0;
						case ConditionOperator.LessThanOrEqualTo: return cmp <= 0;
					}
					return true;
			}
		}
	}

	public class GridEXFormatCondition
	{
		public GridEXFormatCondition() { FormatStyle = new GridEXFormatStyle(); }
		public GridEXFormatCondition(GridEXColumn column, ConditionOperator conditionOperator, object value1) : this()
		{
			Column = column; ConditionOperator = conditionOperator; Value1 = value1;
		}
		public GridEXColumn Column { get; set; }
		public GridEXColumn TargetColumn { get; set; }
		public ConditionOperator ConditionOperator { get; set; }
		public object Value1 { get; set; }
		public object Value2 { get; set; }
		public string Key { get; set; }
		public bool Enabled { get; set; }
		public GridEXFormatStyle FormatStyle { get; private set; }
		public GridEXFilterCondition FilterCondition { get; set; }

		internal bool Matches(GridEXRow row)
		{
			if (FilterCondition != null)
				return FilterCondition.Evaluate(row);
			return Column != null && new GridEXFilterCondition(Column, ConditionOperator, Value1).Evaluate(row);
		}
	}

	public class GridEXFormatConditionCollection : CollectionBase
	{
		public GridEXFormatCondition this[int index] { get { return (GridEXFormatCondition)List[index]; } }
		public GridEXFormatCondition this[string key]
		{
			get { foreach (GridEXFormatCondition f in List) if (f.Key == key) return f; return null; }
		}
		public int Add(GridEXFormatCondition condition) { return List.Add(condition); }
		public void Remove(GridEXFormatCondition condition) { List.Remove(condition); }
		public bool Contains(GridEXFormatCondition condition) { return List.Contains(condition); }
	}

	public class GridEXTable
	{
		internal GridEX _grid;

		public GridEXTable()
		{
			Columns = new GridEXColumnCollection(this);
			SortKeys = new GridEXSortKeyCollection();
			Groups = new GridEXGroupCollection();
			FormatConditions = new GridEXFormatConditionCollection();
			Key = "";
		}

		public string Key { get; set; }
		public string Caption { get; set; }
		public string DataMember { get; set; }
		public GridEXColumnCollection Columns { get; private set; }
		public GridEXSortKeyCollection SortKeys { get; private set; }
		public GridEXGroupCollection Groups { get; private set; }
		public GridEXFormatConditionCollection FormatConditions { get; private set; }
		public GridEXFilterCondition FilterCondition { get; set; }
		public GridEXFilterCondition FilterApplied { get; private set; }
		public InheritableBoolean AllowEdit { get; set; }
		public GridEX GridEX { get { return _grid; } }

		public void ApplyFilter(GridEXFilterCondition condition)
		{
			FilterApplied = condition;
			if (_grid != null)
				_grid.Refetch();
		}

		public void RemoveFilters() { ApplyFilter(null); }
	}

	/// <summary>
	/// A grid layout: its layout string (the Janus layout XML). Columns named in its RootTable are
	/// given to the grid the layout is set on.
	/// </summary>
	public class GridEXLayout
	{
		public GridEXLayout() { LayoutString = ""; }

		public string LayoutString { get; set; }
		public string Key { get; set; }

		public GridEXLayout CloneLayout(bool b)
		{
			return new GridEXLayout { LayoutString = LayoutString, Key = Key };
		}

		/// <summary>Reads the columns of the layout's RootTable (Key, DataMember, Caption, Visible, Position, Width).</summary>
		internal void ApplyTo(GridEXTable table)
		{
			if (string.IsNullOrEmpty(LayoutString))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try { doc.LoadXml(LayoutString); }
			catch (XmlException) { return; }
			XmlNode root = doc.SelectSingleNode("//RootTable");
			if (root == null)
				return;
			XmlNode key = root.SelectSingleNode("Key");
			if (key != null)
				table.Key = key.InnerText;
			XmlNode columns = root.SelectSingleNode("Columns");
			if (columns == null)
				return;
			// Only the RootTable Key and its column list are read here; the sort keys, groups,
			// format conditions and styles that a Janus layout also stores are not applied, so the
			// table keeps the ones it already had.
			table.Columns.Clear();
			foreach (XmlNode node in columns.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;
				XmlNode k = node.SelectSingleNode("Key");
				XmlNode dm = node.SelectSingleNode("DataMember");
				GridEXColumn column = new GridEXColumn(k != null ? k.InnerText : (dm != null ? dm.InnerText : node.Name));
				if (dm != null) column.DataMember = dm.InnerText;
				XmlNode n = node.SelectSingleNode("Caption");
				if (n != null) column.Caption = n.InnerText;
				n = node.SelectSingleNode("Visible");
				if (n != null) column.Visible = !string.Equals(n.InnerText, "False", StringComparison.OrdinalIgnoreCase);
				n = node.SelectSingleNode("Position");
				int i;
				if (n != null && int.TryParse(n.InnerText, out i)) column.Position = i;
				n = node.SelectSingleNode("Width");
				if (n != null && int.TryParse(n.InnerText, out i)) column.Width = i;
				table.Columns.Add(column);
			}
		}
	}
}
