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
	#region EaiService
	/// <summary>
	/// EaiService.
	/// </summary>
	public abstract class EaiService : EaiExtension
	{
		#region Abstract Properties
		/// <summary>
		/// Name of the service
		/// </summary>
		public abstract string Name
		{
			// Abstract with no setter: each concrete service reports its own name, fixed by the
			// subclass.
			get;
		}

		/// <summary>
		/// Version of the service
		/// </summary>
		public abstract string Version
		{
			// Version and Description are free strings; this class neither parses nor checks them.
			get;
		}

		/// <summary>
		/// Description of the service
		/// </summary>
		public abstract string Description
		{
			get;
		}
		#endregion Abstract Properties

		#region Constructors & Destructor
		/// <summary>
		/// Constructor for EaiService
		/// </summary>
		/// <param name="loader">The EaiServiceLoader</param>
		protected EaiService( EaiServiceLoader loader ) : base( loader )
		{
		}
		#endregion Constructors & Destructor	
	}
	#endregion EaiService
}
