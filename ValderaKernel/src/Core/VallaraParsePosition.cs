namespace Valdera.Kernel.Core
{
    /// <summary>
    /// The current index of a parse in its text, with the line and column it stands on. The
    /// parse helpers (VallaraString.ParseWord …) read from Index and move it past what they
    /// consumed; the parser calls StartNewLine at each newline it steps over.
    /// </summary>
    public class VallaraParsePosition
    {
        private int _line = 1;
        private int _lineStart;

        public VallaraParsePosition(int index)
        {
            Index = index;
        }

        /// <summary>A copy, so the original may move on while this one keeps the start.</summary>
        public VallaraParsePosition(VallaraParsePosition pos)
        {
            Index = pos.Index;
            _line = pos._line;
            _lineStart = pos._lineStart;
        }

        public int Index { get; set; }

        /// <summary>Line number, from 1.</summary>
        public int Line
        {
            get { return _line; }
        }

        /// <summary>Column within the line, from 1.</summary>
        public int Column
        {
            get { return Index - _lineStart + 1; }
        }

        /// <summary>Called with Index on a newline character: the next line starts after it.</summary>
        public void StartNewLine()
        {
            _line++;
            _lineStart = Index + 1;
        }
    }
}
