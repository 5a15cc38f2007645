namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// The context in which IMetaEntityDomain.CompileExpression compiles an expression string.
    /// </summary>
    public interface IMetaCompilationContext
    {
    }
}
