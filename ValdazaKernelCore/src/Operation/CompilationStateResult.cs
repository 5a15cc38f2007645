using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Operation
{
	/// <summary>
	/// Operation parameter that carries whether a walk found something requiring recompilation.
	/// </summary>
	public class CompilationStateResult : VallaraOperationParameter
	{
		
	#region Attributs
		bool _needCompilation;
	#endregion

	#region Constructor
		public CompilationStateResult() : base()
		{		
			
		}
	#endregion

	#region Properties
		/// <summary>
		/// Returns true is the propagation encountered an <code>ValdazaElement</code>
		/// whose resource type is for Add, Move or Remove operation.
		/// </summary>
		public bool NeedCompilation
		{
			set
			{
				_needCompilation = value;
			}

			get
			{
				return _needCompilation;
			}
		}
	#endregion
	}
}
