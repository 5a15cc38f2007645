namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// What a VallaraOperation carries along while it walks expressions and elements; subclasses
    /// add their own state (for example a result flag).
    /// </summary>
    public class VallaraOperationParameter
    {
        public VallaraOperationParameter()
        {
        }
    }
}
