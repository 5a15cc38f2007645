// Stand-in for Syncfusion.Windows.Forms.Tools.XPMenus: bar items, parent bar items, popup menus and
// their manager (shown as a WinForms ContextMenuStrip), and the XP tool bar (a ToolStrip).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
	public class BarItem : Component
	{
		private bool _enabled = true;
		private bool _visible = true;

		public string ID { get; set; }
		public string Text { get; set; }
		public bool Checked { get; set; }
		public int ImageIndex { get; set; }
		public ImageList ImageList { get; set; }
		public ImageList LargeImageList { get; set; }
		public int CategoryIndex { get; set; }
		public string Tooltip { get; set; }
		public object Tag { get; set; }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; if (StateChanged != null) StateChanged(this, EventArgs.Empty); }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; if (StateChanged != null) StateChanged(this, EventArgs.Empty); }
		}

		public event EventHandler Click;
		internal event EventHandler StateChanged;

		public void PerformClick()
		{
			if (Click != null && _enabled)
				Click(this, EventArgs.Empty);
		}

		/// <summary>A menu item that shows this bar item and clicks it.</summary>
		internal ToolStripItem _makeItem()
		{
			ToolStripMenuItem item = new ToolStripMenuItem(Text);
			item.Enabled = _enabled;
			item.Visible = _visible;
			item.Checked = Checked;
			if (ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
				item.Image = ImageList.Images[ImageIndex];
			item.Click += delegate { PerformClick(); };
			return item;
		}
	}

	public class BarItems : CollectionBase
	{
		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public int Add(BarItem item) { return List.Add(item); }
		public void AddRange(BarItem[] items) { foreach (BarItem i in items) List.Add(i); }
	}

	public class ParentBarItem : BarItem
	{
		private BarItems _items = new BarItems();
		private List<int> _separators = new List<int>();

		public BarItems Items { get { return _items; } }
		public List<int> SeparatorIndices { get { return _separators; } }

		public event CancelEventHandler BeforePopup;

		public void OnBeforePopup(CancelEventArgs e)
		{
			if (BeforePopup != null)
				BeforePopup(this, e);
		}
	}

	public class PopupMenu : Component
	{
		public PopupMenu() { }
		public PopupMenu(IContainer container) { container.Add(this); }

		public ParentBarItem ParentBarItem { get; set; }

		internal ContextMenuStrip _build()
		{
			ContextMenuStrip strip = new ContextMenuStrip();
			if (ParentBarItem == null)
				return strip;
			for (int i = 0; i < ParentBarItem.Items.Count; i++)
			{
				if (ParentBarItem.SeparatorIndices.Contains(i))
					strip.Items.Add(new ToolStripSeparator());
				strip.Items.Add(ParentBarItem.Items[i]._makeItem());
			}
			return strip;
		}

		public void Show(Control control, System.Drawing.Point point)
		{
			CancelEventArgs e = new CancelEventArgs();
			if (ParentBarItem != null)
				ParentBarItem.OnBeforePopup(e);
			if (!e.Cancel)
				_build().Show(control, point);
		}
	}

	public class PopupMenusManager : Component
	{
		public PopupMenusManager() { }
		public PopupMenusManager(IContainer container) { container.Add(this); }

		public Form ParentForm { get; set; }

		/// <summary>The control shows the popup menu on a right click.</summary>
		public void SetXPContextMenu(Control control, PopupMenu menu)
		{
			control.MouseUp += delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Right)
					menu.Show(control, e.Location);
			};
		}
	}

	public class XPToolBar : ToolStrip
	{
		private BarItems _items = new BarItems();

		public new BarItems Items { get { return _items; } }

		protected override void OnCreateControl()
		{
			base.Items.Clear();
			foreach (BarItem item in _items)
			{
				ToolStripButton b = new ToolStripButton(item.Text);
				BarItem i = item;
				if (i.ImageList != null && i.ImageIndex >= 0 && i.ImageIndex < i.ImageList.Images.Count)
					b.Image = i.ImageList.Images[i.ImageIndex];
				b.Enabled = i.Enabled;
				b.Click += delegate { i.PerformClick(); };
				i.StateChanged += delegate { b.Enabled = i.Enabled; b.Visible = i.Visible; };
				base.Items.Add(b);
			}
			base.OnCreateControl();
		}
	}
}
