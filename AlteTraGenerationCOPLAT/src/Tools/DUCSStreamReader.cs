using System.Text;
using System.IO;

namespace AlteTra.GenerationCOPLAT.Tools
{
    public class DUCSStreamReader : StreamReader
    {
        /// <summary>
        /// Decodes as ISO-8859-1 to match what DUCSStreamWriter writes.
        /// </summary>
        public DUCSStreamReader(string path)
            : base(path, Encoding.GetEncoding("ISO-8859-1"))
        { }
    }
}
