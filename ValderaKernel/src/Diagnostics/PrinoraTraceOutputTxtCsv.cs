/*
 * Builds a trace report, either as a padded text table or as semicolon-separated CSV, and saves it
 * to FilePath. Set CsvMode first, since it picks the separator and whether cells are padded; then
 * call WriteHeader once and FlushData for each node in tree order with the same maxLevel, and
 * finally Flush. The buffer and the last level seen persist across calls.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;

namespace Valdera.Kernel.Diagnostics {

    public class PrinoraTraceOutputTxtCsv : PrinoraTraceOutput {

        private const string CSV_SEP = ";";
        private const string TXT_SEP = "    ";

        private bool _csvMode;

        private System.Text.StringBuilder _outputBuilder = new System.Text.StringBuilder();
        private string _sep = "\t";
        private int _lastLevel = 0;

        private string _filePath = null;

        /// <summary>
        /// Text-mode widths: the first column holds the indented name text, the rest the numbers;
        /// CSV mode ignores them.
        /// </summary>
        private int[] _colSize = new[] { 70, 14, 14, 14, 14, 14, 14 };


        public PrinoraTraceOutputTxtCsv() {
            CsvMode = false;
        }

        public void WriteHeader(int maxLevel) {
            if (!_csvMode)
                _outputBuilder.Append ('\n');

            _outputBuilder.Append (string.Format(_format(_colSize[0]), "Category.Name(parameters) = Result(n)"));
            if (_csvMode) {
                // In CSV each nesting level is its own column, so the header adds maxLevel empty
                // cells to match data rows. With maxLevel 2 the header is "name;;;NbCall" and a
                // level-1 row ";name;;NbCall", both with three separators before NbCall.
                for (int i = 0; i < maxLevel; i++) {
                    _outputBuilder.Append(_sep);
                }
            }

            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[1]), "NbCall"));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[2]), "Ellapse"));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[3]), "CPU"));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[4]), "Thread"));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[5]), "Memory"));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[5]), "ThreadId"));
            _outputBuilder.Append ("\n");

            if (!_csvMode) {
                _outputBuilder.Append(string.Format("{0,200}", "==================================================================================================================================================================================================================================================================================="));
                _outputBuilder.Append ("\n");
            }
        }

        private string _format(int size) {
            // CSV cells are unpadded; text cells are left-aligned and padded, e.g. size 14 gives
            // "{0,-14}".
            if(_csvMode)
                return "{0}";

            return "{0,-"+size+"}";
        }

        public bool CsvMode {
            set {
                // The constructor sets text mode, so the tab initial value is always replaced
                // before use.
                _csvMode = value;
                if (value) {
                    _sep = CSV_SEP;
                } else {
                    _sep = TXT_SEP;
                }
            }
        }

        public void Flush() {
            // Writes everything buffered so far as UTF-8; FilePath must be set first, and since
            // the buffer is not cleared a second call writes earlier rows again.
            VallaraFile.SaveText(_filePath, _outputBuilder.ToString(), System.Text.Encoding.GetEncoding("UTF-8"));
        }

        public void Push() {
        }

        public void Pop() {
        }

        public void FlushData(int maxLevel, PrinoraTraceMonitorInfo info) {
            // In text mode a blank line is added when the level goes back up, e.g. a level-1 row
            // after a level-2 row, which assumes rows arrive in tree order.
            if (info.Level < _lastLevel && !_csvMode)
                _outputBuilder.Append("\n");

            _lastLevel = info.Level;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int i;
            // One separator per level; in text mode this indent counts toward the 70-character
            // name field.
            for (i = 0; i < info.Level; i++) {
                builder.Append(_sep);
            }

            builder.Append(info.SectionCategory + "." + info.SectionName + "(");

            if (info.SectionArgs != null) {
                for (i = 0; i < info.SectionArgs.Length; i++) {
                    if (i > 0)
                        builder.Append(", " + info.SectionArgs[i]);
                    else
                        builder.Append(info.SectionArgs[i]);
                }
            }
            builder.Append(") = Résultat(");
            builder.Append(info.SectionResult);
            builder.Append(")");

            _outputBuilder.Append(string.Format(_format(_colSize[0]), builder.ToString()));

            if (_csvMode) {
                // Levels at or above maxLevel add no padding here.
                for (i = info.Level; i < maxLevel; i++) {
                    _outputBuilder.Append(_sep);
                }
            }

            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[1]), info.NbCall));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[1]), VallaraDouble.Round(info.EllapseTime, 2)));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[2]), VallaraDouble.Round(info.CpuTime, 2)));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[3]), VallaraDouble.Round(info.ThreadTime, 2)));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append(string.Format(_format(_colSize[4]), VallaraDouble.Round(info.Memory, 2)));
            _outputBuilder.Append(_sep);
            // The thread id comes from VallaraCurrentThread at write time, not from the node.
            _outputBuilder.Append(string.Format(_format(_colSize[5]), VallaraCurrentThread.ThreadId));
            _outputBuilder.Append(_sep);
            _outputBuilder.Append("\n");
        }

        public string FilePath {
            get { return _filePath; }
            set { _filePath = value; }
        }
    }
}
