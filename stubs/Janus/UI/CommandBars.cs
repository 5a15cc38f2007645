// Stand-in for Janus.Windows.UI.CommandBars: commands (key, text, enabled/visible states, Click), their
// collections, the command manager and the context menu, shown as a WinForms ContextMenuStrip.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.UI;

namespace Janus.Windows.UI.CommandBars
{
	public enum CommandType { Command, Separator, ToggleButton, ControlContainer }

	public class CommandEventArgs : EventArgs
	{
		private UICommand _command;
		public CommandEventArgs(UICommand command) { _command = command; }
		public UICommand Command { get { return _command; } }
	}

	public delegate void CommandEventHandler(object sender, CommandEventArgs e);

	public class UICommand : Component
	{
		private InheritableBoolean _enabled = InheritableBoolean.Default;
		private InheritableBoolean _visible = InheritableBoolean.Default;
		private UICommandCollection _commands;

		public UICommand() : this("", "") { }
		public UICommand(string key, string text) : this(key, text, CommandType.Command) { }
		public UICommand(string key, string text, int imageIndex) : this(key, text) { ImageIndex = imageIndex; }
		public UICommand(string key, string text, CommandType commandType)
		{
			Key = key;
			Text = text;
			CommandType = commandType;
			ImageIndex = -1;
		}

		public string Key { get; set; }
		public string Text { get; set; }
		public CommandType CommandType { get; set; }
		public int ImageIndex { get; set; }
		public Image Image { get; set; }
		public object Tag { get; set; }
		public Shortcut Shortcut { get; set; }
		public InheritableBoolean Checked { get; set; }

		/// <summary>Enabled unless set to False.</summary>
		public InheritableBoolean Enabled
		{
			get { return _enabled; }
			set { _enabled = value; if (StateChanged != null) StateChanged(this, EventArgs.Empty); }
		}

		/// <summary>Visible unless set to False.</summary>
		public InheritableBoolean Visible
		{
			get { return _visible; }
			set { _visible = value; if (StateChanged != null) StateChanged(this, EventArgs.Empty); }
		}

		public bool IsEnabled { get { return _enabled != InheritableBoolean.False; } }
		public bool IsVisible { get { return _visible != InheritableBoolean.False; } }

		public UICommandCollection Commands
		{
			get { if (_commands == null) _commands = new UICommandCollection(); return _commands; }
		}

		public event CommandEventHandler Click;

		/// <summary>Raised when Enabled or Visible changes, so the item that shows the command follows it.</summary>
		public event EventHandler StateChanged;

		public void PerformClick()
		{
			if (Click != null && IsEnabled)
				Click(this, new CommandEventArgs(this));
		}
	}

	public class UICommandCollection : CollectionBase
	{
		public UICommand this[int index] { get { return (UICommand)List[index]; } }

		public UICommand this[string key]
		{
			get
			{
				foreach (UICommand command in List)
					if (command.Key == key)
						return command;
				return null;
			}
		}

		public int Add(UICommand command) { return List.Add(command); }

		public void AddRange(UICommand[] commands)
		{
			foreach (UICommand command in commands)
				List.Add(command);
		}

		public bool Contains(UICommand command) { return List.Contains(command); }
		public void Remove(UICommand command) { List.Remove(command); }
	}

	public class UICommandManager : Component
	{
		private UICommandCollection _commands = new UICommandCollection();
		public UICommandManager() { }
		public UICommandManager(IContainer container) { container.Add(this); }
		public UICommandCollection Commands { get { return _commands; } }
		public Form ContainerControl { get; set; }
	}

	/// <summary>
	/// Context menu of commands, built into a ContextMenuStrip each time it is shown.
	/// </summary>
	public class UIContextMenu : Component
	{
		private UICommandCollection _commands = new UICommandCollection();
		private ContextMenuStrip _strip = new ContextMenuStrip();

		public UIContextMenu()
		{
			_strip.Closed += delegate { if (Closed != null) Closed(this, EventArgs.Empty); };
		}

		public UIContextMenu(IContainer container) : this() { container.Add(this); }

		public UICommandCollection Commands { get { return _commands; } }
		public UICommandManager CommandManager { get; set; }
		public string Key { get; set; }

		public event CancelEventHandler Popup;
		public event EventHandler Closed;

		public void Show(Control control, Point point)
		{
			CancelEventArgs e = new CancelEventArgs();
			if (Popup != null)
				Popup(this, e);
			if (e.Cancel)
				return;
			_strip.Items.Clear();
			foreach (UICommand command in _commands)
			{
				if (!command.IsVisible)
					continue;
				if (command.CommandType == CommandType.Separator)
				{
					_strip.Items.Add(new ToolStripSeparator());
					continue;
				}
				UICommand c = command;
				// Each visible command becomes a flat item that shows only Text and the enabled
				// and checked states; unlike the Janus context menu, a command's own Commands give
				// no submenu, and its Image or ImageIndex is not drawn.
				ToolStripMenuItem item = new ToolStripMenuItem(c.Text);
				item.Enabled = c.IsEnabled;
				item.Checked = c.Checked == InheritableBoolean.True;
				item.Click += delegate { c.PerformClick(); };
				_strip.Items.Add(item);
			}
			_strip.Show(control, point);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_strip.Dispose();
			base.Dispose(disposing);
		}
	}
}
