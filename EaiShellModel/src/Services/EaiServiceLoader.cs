using System.Collections;
using Valdera.Kernel.Core;
using Eai.Shell.Kernel;

namespace Eai.Shell.Model.Services
{
	/// <summary>
	///    The EaiServiceLoader will provide with loading extension
	/// </summary>
	public class EaiServiceLoader : EaiLoader
	{

		#region Private Fields

		/// <summary>
		///    represents the ICollection of service 
		/// </summary>
		private ICollection _services;
		private ICollection _connectors;

		#endregion

		#region Initialize
		/// <summary>
		///    Initializes the EaiServiceLoader
		/// </summary>
		public void Initialize()
		{
			// Both collections are null until Initialize runs, and calling it again replaces them
			// with a new load.
			this._services = base.LoadExtensions( typeof(EaiService) );
			this._connectors = base.LoadExtensions( typeof(EaiConnector) );
		}
		#endregion Initialize

		#region Public Properties
		/// <summary>
		///		Services Property
		/// </summary>
		public ICollection Services
		{
			// Returns the collection as loaded, or null before Initialize.
			get
			{
				return this._services;
			}
		}
		/// <summary>
		///		Connectors Property
		/// </summary>
		public ICollection Connectors
		{
			get
			{
				return this._connectors;
			}
		}
		#endregion Public Properties
	}
}
