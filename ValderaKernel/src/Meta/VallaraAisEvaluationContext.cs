using Sage.Shared.MetaModel;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A kernel evaluation context handed out through the shared meta model.
	/// </summary>
	internal class VallaraAisEvaluationContext : IMetaEvaluationContext
	{
		private readonly VallaraEvaluationContext _evaluationContext;

		internal VallaraAisEvaluationContext(VallaraEvaluationContext evaluationContext)
		{
			_evaluationContext = evaluationContext;
		}

		internal VallaraEvaluationContext EvaluationContext
		{
			get { return _evaluationContext; }
		}
	}
}
