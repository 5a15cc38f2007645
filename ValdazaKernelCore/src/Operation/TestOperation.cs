/*
 * Operation that records each non-null target it is applied to in Result, in call order, and then
 * runs the base propagation.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Operation
{
	public class TestOperation : ValdazaBaseOperation
	{
	#region Attributs
		VallaraArrayList _array;
	#endregion

	#region Constructor
		public TestOperation(ProgCompileContext ctx) : base(ctx)
		{
			_array = new VallaraArrayList();
		}
	#endregion

	#region Functions
		public override bool ApplyTo(	VallaraOperationTarget target,
										VallaraOperationParameter parameter)
		{
			bool res = true;

			// A null target is neither recorded nor propagated, and the method returns true.
			if (target == null)
			{
				return res;
			}

			_array.Add(target);
			res = res && base.ApplyTo(target, parameter);
			
			return res;
		}
		#endregion

		#region Results Accessors
		public VallaraArrayList Result
		{
			get
			{
				return _array;
			}
		}
		#endregion
	}
}
