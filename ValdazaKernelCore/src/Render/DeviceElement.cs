/*
 * Abstract contract that a rendering device implements for render elements. Rendering goes through
 * BeginRender, RenderChild and EndRender, each returning a ValdazaRenderResult. Refreshing goes
 * through BeginRefresh and EndRefresh with a first-refresh flag. InitHostElement produces the
 * HostControl for an element under a parent HostContainer, and AttachChildObj and SetObjVisibility
 * act on host controls directly.
 */
using System;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Render
{
	public abstract class DeviceElement
	{
		public abstract ValdazaRenderResult BeginRender (		RenderingContext			ctx, 
															ValdazaRenderElement			elm,
															HostControl					hostControl,
															HostContainer				parentHostContainer,
															Boolean						contextChange);

		public abstract ValdazaRenderResult EndRender (			RenderingContext			ctx, 
															ValdazaRenderElement			elm,
															HostControl					hostControl,
															HostContainer				parentHostContainer);

		public abstract ValdazaRenderResult	RenderChild (		RenderingContext			ctx,
															ValdazaRenderElement			elm,
															HostControl					hostControl,
															HostContainer				parentHostContainer);

		public abstract void			BeginRefresh (		RenderingContext			ctx, 
															ValdazaRenderElement			elm,
															HostControl					hostControl,
															HostContainer				parentHostContainer,
															Boolean						firstRefresh);
		
		public abstract void			EndRefresh (		RenderingContext			ctx, 
															ValdazaRenderElement			elm,
															HostControl					hostControl,
															HostContainer				parentHostContainer,
															Boolean						firstRefresh);
		
		/// <summary>
		/// May return null, as DeviceNotHostElement does for devices without host controls.
		/// </summary>
		public abstract HostControl InitHostElement (		RenderingContext			ctx,
															String						id,
															ValdazaRenderElement			elm,
															HostContainer				parentHostContainer,
															Boolean						contextChange);

		public abstract void			AttachChildObj (	HostContainer				parentHostContainer,
															HostControl					hostControl);


		public abstract void			SetObjVisibility (	HostControl					hostControl,
															Boolean						val);
	}
}
