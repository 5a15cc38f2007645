namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The binary operator codes of VallaraOperator.Code (same values as its int constants).
    /// </summary>
    public enum OperatorCode
    {
        Equal = VallaraOperator.Equal,
        NotEqual = VallaraOperator.NotEqual,
        LessThan = VallaraOperator.LessThan,
        LessEqual = VallaraOperator.LessOrEqual,
        GreaterThan = VallaraOperator.GreaterThan,
        GreaterEqual = VallaraOperator.GreaterOrEqual,
        LogicalAnd = VallaraOperator.And,
        LogicalOr = VallaraOperator.Or,
        Plus = VallaraOperator.Plus,
        Minus = VallaraOperator.Minus,
        Times = VallaraOperator.Multiply,
        Div = VallaraOperator.Divide,
        Concat = VallaraOperator.Concat,
    }
}
