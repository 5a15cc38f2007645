using System;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Eai.Services.Declarations.Model.Main
{
	/// <summary>
	/// Summary description for EdiMainManagerModel.
	/// </summary>
	[Serializable]
	public abstract class EdiMainManagerModel : PrinoraBaseMainManager.Factory
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		protected EdiMainManagerModel (VallaraBaseWorld world, Type type, string name) : base(world, type, name)
		{
		}
	}
}
