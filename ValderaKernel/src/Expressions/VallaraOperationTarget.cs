namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Marks what a VallaraOperation may be applied to (expressions, page elements).
    /// </summary>
    public interface VallaraOperationTarget
    {
    }
}
