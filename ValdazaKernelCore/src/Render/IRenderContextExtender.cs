/*
 * Engine extender contract whose implementations supply Reset, BeginRender and EndRender hooks,
 * none taking arguments or returning values.
 */
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Render
{
	public abstract class IRenderContextExtender : IEngineExtender
	{
		public abstract void Reset ();
		public abstract void BeginRender ();
		public abstract void EndRender ();
	};
}
