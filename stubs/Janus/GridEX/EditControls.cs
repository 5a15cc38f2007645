// Stand-in for Janus.Windows.GridEX.EditControls: the edit box, a plain WinForms text box.
using System.Windows.Forms;

namespace Janus.Windows.GridEX.EditControls
{
	public class EditBox : TextBox
	{
	}
}
