using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A compile error recorded by a lenient VallaraCompilationContext: the message, the
    /// exception behind it (or null) and where in the text it was found (or null).
    /// </summary>
    public sealed class VallaraCompilationError
    {
        private readonly Exception _exception;
        private readonly string _message;
        private readonly VallaraParsePosition _position;

        public VallaraCompilationError(Exception exception, string message, VallaraParsePosition position)
        {
            _exception = exception;
            _message = message;
            // Copied, since the parser keeps moving the position it passes.
            _position = position == null ? null : new VallaraParsePosition(position);
        }

        public Exception Exception { get { return _exception; } }
        public string Message { get { return _message; } }
        public VallaraParsePosition Position { get { return _position; } }

        public override string ToString()
        {
            return _position == null ? _message : _message + VallaraExpressionsStrings.PositionSuffix(_position.Column, _position.Line);
        }
    }
}
