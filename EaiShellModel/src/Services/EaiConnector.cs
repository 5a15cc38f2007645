using System;
using Valdera.Kernel;
using Eai.Shell.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Shared;
using Valdera.Kernel.Expressions;

namespace Eai.Shell.Model.Services
{
	#region EaiConnector
	/// <summary>
	/// EaiConnector.
	/// </summary>
	public abstract class EaiConnector : EaiExtension
	{
		#region Abstract Properties
		/// <summary>
		/// Name of the connector
		/// </summary>
		public abstract string Name
		{
			// Abstract with no setter: every concrete connector must return its own name, and
			// callers cannot change it.
			get;
		}

		/// <summary>
		/// Version of the connector
		/// </summary>
		public abstract string Version
		{
			// Version is a free string; nothing here parses or compares it.
			get;
		}

		/// <summary>
		/// Description of the connector
		/// </summary>
		public abstract string Description
		{
			get;
		}
		#endregion Abstract Properties

		#region Constructors & Destructor
		/// <summary>
		/// Constructor for EaiConnector
		/// </summary>
		/// <param name="loader">The EaiServiceLoader</param>
		protected EaiConnector(EaiServiceLoader loader):base(loader)
		{
		}
		#endregion Constructors & Destructor	
	}
	#endregion EaiConnector
}
