/*
 * Declares a rendering output target that takes written text, can be copied, replaced or emptied,
 * saves and restores a context, is flushed to a ValdazaConnector, and has begin and end calls that
 * receive the RenderingContext.
 */
namespace Valdaza.Kernel.Core.Render {
	using System.Web;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.CoreInterface;
    using Valdaza.Kernel.Core.Connector;

	/// <summary>
	/// Output target for rendering.
	/// </summary> 
	public interface Canvas {
		string ToString();
		void Replace(Canvas canvas);
		Canvas Copy();
		void Empty();
		void SaveContext();
		void UndoSaveContext();
		void RestoreContext();
		void Write(string s);
        void Flush(ValdazaConnector connector);
		void BeginRendering(RenderingContext ctx);
		void EndRendering(RenderingContext ctx);
	}
}
