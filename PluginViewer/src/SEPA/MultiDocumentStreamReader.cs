/*
 * Lets XmlSerializer read several XML documents concatenated in one file. After Init, Read returns
 * characters only up to the next "<?" declaration and then reports end of input, so each
 * Deserialize call sees exactly one document. Init must be called before each document.
 */
using System.Text;
using System.IO;

namespace PluginViewer.SEPA
{
    /// <summary>
    /// Bidouille moche pour gérer les fichiers XML à multiples documents
    /// </summary>
    public class MultiDocumentStreamReader : StreamReader
    {
        /// <summary>
        /// _end makes Read report end of input. _save carries the declaration's '&lt;' over to the
        /// next document. _begin, set by Init, drops leading characters and stops "&lt;?" from
        /// ending the document.
        /// </summary>
        bool _begin = false;
        bool _end = false;
        char? _save = null;

        public MultiDocumentStreamReader(string fileName)
            : base(fileName, true)
        {
        }

        public void Init()
        {
            _begin = true;
            _end = false;
        }

        public override int Read(char[] buffer, int index, int count)
        {
            int si = 0;

            if (_end)
                return 0;

            if (_save != null)
            {
                buffer[index] = _save.Value;
                _save = null;
                si = 1;
            }

            while (!this.EndOfStream && si < count)
            {
                // Reads one already decoded character at a time.
                var ch = (char)this.Read();

                if (ch == '<')
                {
                    var ch2 = (char)this.Peek();

                    if (ch2 == '?' && !_begin)
                    {
                        _save = '<';
                        _end = true;
                        break;
                    }

                    _begin = false;
                    buffer[index + si] = ch;
                    si++;
                }
                else
                {
                    // The saved '<' is emitted without clearing _begin, so it is the following '?'
                    // that clears it, and the next document resumes as "<?xml…".
                    if (_begin && ch == '?')
                        _begin = false;

                    if (!_begin)
                    {
                        buffer[index + si] = ch;
                        si++;
                    }
                }
            }

            return si;
        }

    }
}
