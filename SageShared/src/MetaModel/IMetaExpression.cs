/*
 * A compiled expression typed by a domain, read or written against an instance within an
 * evaluation context.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaExpression
    {
        IMetaDomain Domain { get; }
        void SetValue(IMetaEvaluationContext evaluationContext, IMetaInstance instance, object val);
        object GetValue(IMetaEvaluationContext evaluationContext, IMetaInstance instance);
        bool IsReadOnly { get; }
    }
}
