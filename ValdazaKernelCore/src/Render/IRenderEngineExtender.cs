/*
 * Engine extender contract requiring two hooks without return values: clearing a host control's
 * children and invalidating a given host container.
 */
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Render
{
	public abstract class IRenderEngineExtender : IEngineExtender
	{
		public abstract void ClearHostControlChilds(HostControl hostControl);
		public abstract void InvalidateTopHostContainer (HostContainer hostContainer);
	}
}
