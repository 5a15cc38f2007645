/*
 * Opens a file for reading and decodes its bytes as ISO-8859-1 (Latin-1) text.
 */
using System.Text;
using System.IO;

namespace AlteTra.CalculsDADSU.Tools
{
    public class DADSUStreamReader : StreamReader
    {
        public DADSUStreamReader(string path)
            : base(path, Encoding.GetEncoding("ISO-8859-1"))
        { }
    }
}
