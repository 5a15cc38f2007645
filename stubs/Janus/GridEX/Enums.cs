// Stand-in for the enums and event types of Janus.Windows.GridEX that the callers use.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Janus.Windows.GridEX
{
	public enum ConditionOperator { Equal, NotEqual, GreaterThan, GreaterThanOrEqualTo, LessThan, LessThanOrEqualTo, Contains, NotContains, BeginsWith, EndsWith, Between, NotBetween, IsEmpty, NotIsEmpty, IsNull, NotIsNull, In, NotIn }
	public enum LogicalOperator { And, Or }
	public enum InheritableBoolean { Default, True, False }
	public enum TriState { Empty, True, False }
	public enum View { TableView, CardView, SingleCard }
	public enum SortOrder { None, Ascending, Descending }
	public enum BorderStyle { Default, None, Flat, Sunken, Raised, RaisedLight, SunkenLight }
	public enum CellToolTip { NoToolTip, TruncatedText, UseCellToolTipText, NoAutoPopUp }
	public enum FilterMode { None, Automatic, Manual }
	public enum FilterRowUpdateMode { WhenValueChanges, WhenEnterIsPressed }
	public enum FilterRowButtonStyle { None, ConditionOperatorDropDown }
	public enum GridLines { Default, None, Horizontal, Vertical, Both, RowOutline }
	public enum GridLineStyle { Solid, Dotted, Dashed }
	public enum GroupMode { Default, Expanded, Collapsed }
	public enum SelectionMode { SingleSelection, MultipleSelection, MultipleSelectionSameTable }
	public enum ButtonAppearance { Default, Button, Regular, Flat, Popup }
	public enum AlphaMode { Opaque, Transparent, UseAlpha }
	public enum ThemedArea { None, All, Headers, ScrollBars, ControlBorder }
	public enum FocusCellDisplayMode { UseFocusCellFormatStyle, AlwaysVisible, Hidden }
	public enum ColumnAutoSizeMode { Default, AllCells, ColumnHeader, DataWidth, DataWidthAndColumnHeader, DisplayedCells }
	public enum RowType { Record, GroupHeader, GroupFooter, NewRecord, FilterRow, TotalRow, EmptyRow }
	public enum GridArea { Nowhere, Cell, ColumnHeader, GroupByBox, RowHeader, GroupHeader, CardCaption, PreviewRow }
	public enum EditMode { EditOff, EditOn }
	public enum ColumnOwnerDrawnMode { None, All, Cells, Header }
	public enum ImageHorizontalAlignment { Default, Near, Center, Far, Empty }
	public enum HideSelection { Highlight, HighlightInactive, Hide }
	public enum GroupChangeAction { Add, Remove, Clear, Move, Modify }
	public enum ColumnType { Text, Image, ImageAndText, CheckBox, Link }
	public enum ColumnBoundMode { Bound, Unbound, UnboundFetch }
	public enum TextAlignment { Default, Near, Center, Far }

	public class RowLoadEventArgs : EventArgs
	{
		public RowLoadEventArgs(GridEXRow row) { Row = row; }
		public GridEXRow Row { get; private set; }
	}
	public delegate void RowLoadEventHandler(object sender, RowLoadEventArgs e);

	public class RowActionCancelEventArgs : CancelEventArgs
	{
		public RowActionCancelEventArgs(GridEXRow row) { Row = row; }
		public GridEXRow Row { get; private set; }
	}
	public delegate void RowActionCancelEventHandler(object sender, RowActionCancelEventArgs e);

	public class ColumnActionEventArgs : EventArgs
	{
		public ColumnActionEventArgs(GridEXColumn column) { Column = column; }
		public GridEXColumn Column { get; private set; }
	}
	public delegate void ColumnActionEventHandler(object sender, ColumnActionEventArgs e);

	public class RowDragEventArgs : EventArgs
	{
		public RowDragEventArgs(GridEXRow row) { Row = row; }
		public GridEXRow Row { get; private set; }
	}
	public delegate void RowDragEventHandler(object sender, RowDragEventArgs e);

	public class DrawGridAreaEventArgs : EventArgs
	{
		public DrawGridAreaEventArgs(Graphics graphics, Rectangle bounds, GridEXRow row, GridEXColumn column)
		{
			Graphics = graphics; Bounds = bounds; Row = row; Column = column;
		}
		public Graphics Graphics { get; private set; }
		public Rectangle Bounds { get; private set; }
		public GridEXRow Row { get; private set; }
		public GridEXColumn Column { get; private set; }
		public GridEXCell Cell { get { return Row == null || Column == null ? null : Row.Cells[Column]; } }
		public bool Handled { get; set; }
		/// <summary>
		/// PaintBackground and PaintText draw nothing in this stub, unlike Janus, where they paint
		/// the area's default background and the given text for an owner-drawn cell.
		/// </summary>
		public void PaintBackground() { }
		public void PaintText(string text) { }
	}
	public delegate void DrawGridAreaEventHandler(object sender, DrawGridAreaEventArgs e);

	public class GroupsChangingEventArgs : CancelEventArgs
	{
		public GroupsChangingEventArgs(GroupChangeAction action, GridEXGroup group) { Action = action; Group = group; }
		public GroupChangeAction Action { get; private set; }
		public GridEXGroup Group { get; private set; }
	}
	public delegate void GroupsChangingEventHandler(object sender, GroupsChangingEventArgs e);
}
