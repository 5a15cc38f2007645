// Stand-in for Janus.Windows.EditControls.UIButton: a plain WinForms button.
using System.Windows.Forms;
using Janus.Windows.Common;

namespace Janus.Windows.EditControls
{
	public enum ButtonStyle { Button, DropDownButton, SplitButton }

	public class UIButton : Button
	{
		public Janus.Windows.UI.Appearance Appearance { get; set; }
		/// <summary>
		/// Stored only; all styles draw as plain buttons.
		/// </summary>
		public ButtonStyle ButtonStyle { get; set; }
		public bool HighlightActiveButton { get; set; }
		public bool ShowFocusRectangle { get; set; }
		public VisualStyleManager VisualStyleManager { get; set; }
	}
}
