/*
 * Base for devices that render without host controls. Each host-aware render method forwards to a
 * two-argument abstract overload and drops the host control and parent container. Subclasses
 * therefore implement only BeginRender, RenderChild and EndRender on the context and element. Host
 * creation returns null, and attaching, visibility and both refresh hooks do nothing.
 */
using System;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Render
{
	public abstract class DeviceNotHostElement : DeviceElement
	{
		/// <summary>
		/// These are the overloads that subclasses implement; they receive neither the host control
		/// nor the parent container.
		/// </summary>
		public abstract ValdazaRenderResult BeginRender	(	RenderingContext			ctx, 
														ValdazaRenderElement			elm);
		
		public abstract ValdazaRenderResult EndRender (		RenderingContext			ctx, 
														ValdazaRenderElement			elm);
		
		public abstract ValdazaRenderResult	RenderChild (	RenderingContext			ctx,
														ValdazaRenderElement			elm);
		
		/// <summary>
		/// Returns null, so callers get no HostControl for elements of this device.
		/// </summary>
		public override HostControl		InitHostElement (RenderingContext			ctx,
															String						id,
															ValdazaRenderElement			elm,
															HostContainer				parentHostContainer,
															Boolean						contextChange) {return null;}
		
		
		public override void			SetObjVisibility (	HostControl					hostControl,
															Boolean						val) {}
		
		public override void			AttachChildObj (	HostContainer				parentHostContainer,
															HostControl					hostControl) {}

		public override ValdazaRenderResult BeginRender ( RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, Boolean contextChange)
		{
			return BeginRender (ctx, elm);
		}
		public override ValdazaRenderResult	EndRender ( RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer)
		{
			return EndRender (ctx, elm);
		}
		public override ValdazaRenderResult	RenderChild	( RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer) 
		{
			return RenderChild (ctx, elm);
		}

		/// <summary>
		/// A no-op whether or not this is the first refresh; a subclass must override it to react.
		/// </summary>
		public override void BeginRefresh ( RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, Boolean firstRefresh)
		{
		}

		public override void EndRefresh ( RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, Boolean firstRefresh)
		{
		}

	}
}
