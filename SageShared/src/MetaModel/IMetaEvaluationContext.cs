namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// The context in which an IMetaExpression is evaluated; made by IMetaEntityDomain.CreateEvaluationContext.
    /// </summary>
    public interface IMetaEvaluationContext
    {
    }
}
