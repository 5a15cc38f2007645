// Stand-in for Janus.Windows.UI / Janus.Windows.Common: the tri-state boolean, appearance enums and the
// visual style manager that the controls share (the style manager only keeps the controls it styles).
using System.Collections.Generic;
using System.ComponentModel;

namespace Janus.Windows.UI
{
	public enum InheritableBoolean { Default, True, False }

	public enum Appearance { Normal, Flat, FlatBorderless }
}

namespace Janus.Windows.Common
{
	public class VisualStyleManager : Component
	{
		public VisualStyleManager() { }
		public VisualStyleManager(IContainer container) { container.Add(this); }
	}
}
