using Valdera.Kernel.Core;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.RenderPkgs.Common
{
	/// <summary>
	/// Base class for most HTML elements. Take care of most actions and anchors
	/// </summary>
	public abstract class DeviceCommonElement : DeviceNotHostElement
	{
		/// <summary>
		/// constructor
		/// </summary>
		public DeviceCommonElement()
			: base()
		{
	
		}


		#region public
		/// <summary>
		/// Encode a url into http (used before anchor)
		/// </summary>
		protected static string EncodeUrl(string source)
		{
			return VallaraString.UrlEncode(source);
		}


		/// <summary>
		/// true when this element has something that will be used by HtmlLink 
		/// </summary>
		public static bool IsNeedLink(RenderingContext ctx, ValdazaRenderActionElement elm)
		{
			// The context is read before the null check, so a null ctx fails even when elm is
			// null.
			ProgEvalContext c = ctx.EvalContext;
			if (elm == null)
				return false;
			// Any one non-null result means a link is needed. Evaluation short-circuits, so later
			// getters run only while the earlier ones return null.
			return elm.GetActionResult(c) != null
				|| elm.GetOnClick(c) != null
				|| elm.GetDestination(c) != null;
		}
		#endregion
	}
}
