// Stand-in for Syncfusion.Windows.Forms.Tools.FlowLayout (lays its container's controls out left to
// right, in the order they were added, from the top margin) and the Syncfusion.Windows.Forms base namespace.
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
	public enum VisualStyle { Default, Office2007, Metro }
}

namespace Syncfusion.Windows.Forms.Tools
{
	public class FlowLayout : Component, ISupportInitialize
	{
		private Control _container;

		public FlowLayout() { HGap = 5; }
		public FlowLayout(IContainer container) : this() { container.Add(this); }

		public int TopMargin { get; set; }
		public int LeftMargin { get; set; }
		public int HGap { get; set; }

		public Control ContainerControl
		{
			get { return _container; }
			set
			{
				if (_container != null)
					_container.Layout -= _layout;
				_container = value;
				if (_container != null)
					_container.Layout += _layout;
			}
		}

		private void _layout(object sender, LayoutEventArgs e)
		{
			int x = LeftMargin;
			foreach (Control c in _container.Controls)
			{
				if (!c.Visible)
					continue;
				c.Location = new System.Drawing.Point(x, TopMargin);
				x += c.Width + HGap;
			}
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
