// Stand-in for Janus.Windows.UI.Dock: dock panels, panel groups and their manager. Panels are plain
// WinForms panels; the manager docks its top panels in its container as the dock infos say, and a group
// stacks its panels one above the other.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.Common;
using Janus.Windows.UI;

namespace Janus.Windows.UI.Dock
{
	public enum PanelGroupStyle { Default, HorizontalTiles, VerticalTiles, Tab, OutlookNavigator }
	public enum PanelDockStyle { Left, Right, Top, Bottom, Fill }
	public enum PanelInnerAreaStyle { Default, ControlWhite, UseFormatStyle, Window }

	public class UIPanelInnerContainer : Panel
	{
	}

	public class UIPanelCollection : CollectionBase
	{
		private UIPanelBase _owner;
		private Control _container;

		internal UIPanelCollection(UIPanelBase owner) { _owner = owner; }
		internal UIPanelCollection(Control container) { _container = container; }

		public UIPanelBase this[int index] { get { return (UIPanelBase)List[index]; } }
		public int Add(UIPanelBase panel) { return List.Add(panel); }
		public bool Contains(UIPanelBase panel) { return List.Contains(panel); }
		public void Remove(UIPanelBase panel) { List.Remove(panel); }

		internal Control Container
		{
			get { return _owner != null ? _owner : _container; }
			set { _container = value; }
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (Container != null)
				_place((UIPanelBase)value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Control c = (Control)value;
			if (c.Parent != null)
				c.Parent.Controls.Remove(c);
			if (_owner != null && List.Count > 0)
				_place((UIPanelBase)List[List.Count - 1]);
		}

		/// <summary>In a group, panels are stacked top to bottom; the last one fills the space left.</summary>
		internal void _place(UIPanelBase panel)
		{
			if (_owner == null)
				return;
			// GroupStyle is not read here, so Tab and OutlookNavigator groups are stacked the same
			// way, unlike Janus, which shows their panels as tabs or navigator bars.
			foreach (UIPanelBase p in List)
				p.Dock = DockStyle.Top;
			UIPanelBase last = (UIPanelBase)List[List.Count - 1];
			last.Dock = DockStyle.Fill;
			if (panel.Parent != _owner)
				_owner.Controls.Add(panel);
			// The first panel last in z-order, so it is docked first (at the top); the filling
			// panel first in z-order, so it takes the room left
			for (int i = 0; i < List.Count; i++)
				_owner.Controls.SetChildIndex((Control)List[i], 0);
		}
	}

	public class UIPanelBase : Panel, ISupportInitialize
	{
		private Label _caption = new Label();

		public UIPanelBase()
		{
			_caption.Dock = DockStyle.Top;
			_caption.Height = 20;
			_caption.BackColor = SystemColors.ActiveCaption;
			_caption.ForeColor = SystemColors.ActiveCaptionText;
			_caption.TextAlign = ContentAlignment.MiddleLeft;
			Controls.Add(_caption);
		}

		public Guid Id { get; set; }
		public InheritableBoolean BorderCaption { get; set; }
		public InheritableBoolean BorderPanel { get; set; }
		public Color BorderPanelColor { get; set; }
		public InheritableBoolean CloseButtonVisible { get; set; }
		public InheritableBoolean AutoHideButtonVisible { get; set; }
		public InheritableBoolean AllowPanelDrag { get; set; }
		public InheritableBoolean AllowPanelDrop { get; set; }
		public InheritableBoolean AllowResize { get; set; }
		public PanelInnerAreaStyle InnerAreaStyle { get; set; }

		public InheritableBoolean CaptionVisible
		{
			get { return _caption.Visible ? InheritableBoolean.True : InheritableBoolean.False; }
			set { _caption.Visible = value != InheritableBoolean.False; }
		}

		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; _caption.Text = value; }
		}

		public void BeginInit() { }
		public void EndInit() { }
	}

	public class UIPanel : UIPanelBase
	{
		private UIPanelInnerContainer _inner;

		public UIPanelInnerContainer InnerContainer
		{
			get { return _inner; }
			set
			{
				if (_inner != null)
					Controls.Remove(_inner);
				_inner = value;
				if (_inner != null)
				{
					_inner.Dock = DockStyle.Fill;
					Controls.Add(_inner);
					_inner.BringToFront();
				}
			}
		}
	}

	public class UIPanelGroup : UIPanelBase
	{
		private UIPanelCollection _panels;

		public UIPanelGroup()
		{
			_panels = new UIPanelCollection(this);
			CaptionVisible = InheritableBoolean.False;
		}

		public UIPanelCollection Panels { get { return _panels; } }
		public bool StaticGroup { get; set; }
		public PanelGroupStyle GroupStyle { get; set; }
		public bool ShowOutlookNavigatorConfigureMenu { get; set; }
	}

	public class UIPanelManager : Component, ISupportInitialize
	{
		private Control _container;
		private UIPanelCollection _panels = new UIPanelCollection((Control)null);
		private Dictionary<Guid, KeyValuePair<PanelDockStyle, Size>> _dockInfos = new Dictionary<Guid, KeyValuePair<PanelDockStyle, Size>>();

		public UIPanelManager() { PanelPadding = new PanelPaddingInfo(); }
		public UIPanelManager(IContainer container) : this() { container.Add(this); }

		public Control ContainerControl
		{
			get { return _container; }
			set { _container = value; }
		}

		public UIPanelCollection Panels { get { return _panels; } }
		public PanelPaddingInfo PanelPadding { get; private set; }
		/// <summary>
		/// Stored only, so docked panels get no splitter between them and the user cannot drag
		/// their edges to resize them, unlike in Janus.
		/// </summary>
		public int SplitterSize { get; set; }
		public VisualStyleManager VisualStyleManager { get; set; }

		public void BeginPanelInfo() { _dockInfos.Clear(); }

		public void AddDockPanelInfo(Guid id, PanelGroupStyle groupStyle, PanelDockStyle dockStyle, bool visible, Size size, bool b)
		{
			_dockInfos[id] = new KeyValuePair<PanelDockStyle, Size>(dockStyle, size);
		}

		public void AddDockPanelInfo(Guid id, PanelDockStyle dockStyle, Size size, bool visible)
		{
			_dockInfos[id] = new KeyValuePair<PanelDockStyle, Size>(dockStyle, size);
		}

		/// <summary>
		/// This stub ignores infos for panels inside a group and for floating panels, while Janus
		/// uses them to size grouped panels and open floating windows; so EndPanelInfo places only
		/// top panels.
		/// </summary>
		public void AddDockPanelInfo(Guid id, Guid parentId, PanelGroupStyle groupStyle, bool b, int size, bool visible) { }
		public void AddDockPanelInfo(Guid id, Guid parentId, int size, bool visible) { }
		public void AddFloatingPanelInfo(Guid id, PanelGroupStyle groupStyle, bool b, Point location, Size size, bool visible) { }
		public void AddFloatingPanelInfo(Guid id, Point location, Size size, bool visible) { }

		/// <summary>Docks each top panel in the container, as its dock info says (Fill when none).</summary>
		public void EndPanelInfo()
		{
			if (_container == null)
				return;
			foreach (UIPanelBase panel in _panels)
			{
				KeyValuePair<PanelDockStyle, Size> info;
				DockStyle dock = DockStyle.Fill;
				if (_dockInfos.TryGetValue(panel.Id, out info))
				{
					dock = (DockStyle)Enum.Parse(typeof(DockStyle), info.Key.ToString());
					if (dock != DockStyle.Fill)
						panel.Size = info.Value;
				}
				panel.Dock = dock;
				if (panel.Parent != _container)
					_container.Controls.Add(panel);
			}
		}

		public void BeginInit() { }
		public void EndInit() { }
	}

	public class PanelPaddingInfo
	{
		public int Bottom { get; set; }
		public int Left { get; set; }
		public int Right { get; set; }
		public int Top { get; set; }
	}
}
