/*
 * Declares a layout manager called around each rendered element and each container section. Each
 * Begin method has an End counterpart with the same parameters, the host control, the parent host
 * container and the contextChange and mayRender flags, so an implementation can match calls in
 * pairs.
 */
namespace Valdaza.Kernel.Core.Render {
	using System.Web;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Xml;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;
	using Valdera.Kernel.Meta;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.CoreInterface;

	/// <summary>
	/// Lays out elements and sections while they are rendered.
	/// </summary>
	public interface ILayoutManager {
		/// <summary>
		/// This is the only member here that returns a value, an int; the section and end calls
		/// return nothing.
		/// </summary>
		int BeginElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl
			hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

		void EndElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl
			hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

		void BeginSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl
			hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

		void EndSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer
			parentHostContainer, bool contextChange, bool mayRender); 
	}
}
