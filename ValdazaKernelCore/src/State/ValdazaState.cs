namespace Valdaza.Kernel.Core.State {
	using System.Web;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Xml;
	using Valdera.Kernel.Expressions;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;

	/// <summary>
	/// Interface can be implemented by state that should be
	/// managed by the security service state.
	/// </summary>
	public interface ValdazaState {
		/// <summary>
		/// Initialize the state with the current value.
		/// Return 0 if everything went well. 1 if the queue is empty, so
		/// we can stop calling updateState.
		/// </summary>
		int Init(ValdazaSession session, string widget_name);

		/// <summary>
		/// Identifies the state so it can be told apart from other states of the same session.
		/// </summary>
		string Key{get;}

		/// <summary>
		/// Lets the caller skip states that have not changed.
		/// </summary>
		bool HasChange();
	}
}
