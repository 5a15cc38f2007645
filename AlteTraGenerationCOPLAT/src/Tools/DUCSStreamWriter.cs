/*
 * Opens a file for writing in ISO-8859-1, overwriting any existing content rather than appending.
 */
using System.Text;
using System.IO;

namespace AlteTra.GenerationCOPLAT.Tools
{
    public class DUCSStreamWriter : StreamWriter
    {
        public DUCSStreamWriter(string path)
            : base(path, false, Encoding.GetEncoding("ISO-8859-1"))
        { }
    }
}
