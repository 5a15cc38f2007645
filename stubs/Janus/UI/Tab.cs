// Stand-in for Janus.Windows.UI.Tab: the tab control, a plain WinForms TabControl.
using System.Windows.Forms;

namespace Janus.Windows.UI.Tab
{
	public class UITab : TabControl
	{
	}
}
