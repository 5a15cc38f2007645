/*
 * Wraps a Mail.dll MimeData part behind properties that take plain strings and System.Net.Mime
 * transfer encodings. Each constructor first fills a static two-way lookup table between
 * TransferEncoding and MimeEncoding, then creates a PrinoraContentDisposition view bound to the
 * instance. The public constructors default the part to Base64 transfer and an attachment
 * disposition named after the file. Properties read and write the wrapped MimeData directly, and
 * the internal MimeData property exposes it.
 */
using System.Timers;
using System.IO;
using System.Web;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Valdera.Kernel.Web.Mail
{
    /// <summary>
    /// Pairs a Mail.dll type and subtype, as produced by VallaraMailHelper.GetMimeType from a
    /// "type/subtype" string.
    /// </summary>
    public class MimeFormat
    {
        public MimeType MimeType;
        public MimeSubtype MimeSubtype;
    }
    
    /// <summary>
    /// View over an attachment's Content-Disposition. It holds no state of its own: every get and
    /// set goes through the owning VallaraMailAttachment.
    /// </summary>
    public class PrinoraContentDisposition
    {
        public PrinoraContentDisposition(VallaraMailAttachment attachment)
        {
            _attachment = attachment;
        }
        
        private VallaraMailAttachment _attachment;
        /// <summary>
        /// Any disposition other than Attachment reads as "inline"; setting a value other than
        /// exactly "attachment" or "inline" is ignored.
        /// </summary>
        public string DispositionType
        {
            get
            {
                if (_attachment.ContentDispositionType == MimeDisposition.Attachment)
                    return "attachment";
                else
                    return "inline";
            }
            set
            {
                if(value == "attachment")
                {
                    _attachment.ContentDispositionType = MimeDisposition.Attachment;
                }
                else if(value == "inline")
                {
                    _attachment.ContentDispositionType = MimeDisposition.Inline;
                }
            }
        }
        
        public string FileName
        {
            get
            {
                return _attachment.ContentDispositionName;
            }
            set
            {
                _attachment.ContentDispositionName = value;
            }
        }
        public bool Inline
        {
            get
            {
                return _attachment.ContentDispositionType == MimeDisposition.Inline;
            }
            set
            {
                // Setting false stores Attachment, so Inline and DispositionType always describe
                // the same header value.
                if(value)
                    _attachment.ContentDispositionType = MimeDisposition.Inline;
                else
                    _attachment.ContentDispositionType = MimeDisposition.Attachment;
            }
        }
    }

    public class VallaraMailAttachment
    {
        MimeData _attachment;
        PrinoraContentDisposition _contentDisposition;
        /// <summary>
        /// Shared by all instances and filled once by _initEncondingConvertTable; it holds both
        /// directions in one table, keyed by values of either enum type.
        /// </summary>
        static Valdera.Kernel.Collections.VallaraHashtable _encodingConvertTable = null;
        public System.Net.Mime.TransferEncoding TransferEncoding
        {
            get
            {
                if (_attachment.ContentTransferEncoding == null)
                    return System.Net.Mime.TransferEncoding.Unknown;
                // Uses the MimeEncoding-keyed half of the table, e.g. Bit7 gives SevenBit, while
                // Bit8 and XUUE both give Unknown.
                return (System.Net.Mime.TransferEncoding)_encodingConvertTable[_attachment.ContentTransferEncoding];
            }
            set
            {
                // Uses the TransferEncoding-keyed half, e.g. SevenBit becomes Bit7 and Unknown
                // becomes XUUE.
                _attachment.ContentTransferEncoding = (MimeEncoding)_encodingConvertTable[value];
            }
        }

        public string ContentId
        {
            get
            {
                return _attachment.ContentId;
            }
            set
            {
                _attachment.ContentId = value;
            }
        }
        public string Name
        {
            get
            {
                return _attachment.FileName;
            }
            set
            {
                _attachment.FileName = value;
            }
        }
        public MimeEncoding TransferEncodingAttachment
        {
            get
            {
                return _attachment.ContentTransferEncoding;
            }
            set
            {
                _attachment.ContentTransferEncoding = value;
            }
        }
        public string ContentType
        {
            get
            {
                return _attachment.ContentType.MimeType + "/" + _attachment.ContentType.MimeSubtype;
            }
            set
            {
                // Parses the "type/subtype" string and replaces the whole ContentType object, so
                // only the type and subtype are set on the new one.
                MimeFormat format = VallaraMailHelper.GetMimeType(value);
                _attachment.ContentType = new ContentType(format.MimeType, format.MimeSubtype);
            }
        }
        public byte[] Data
        {
            get
            {
                return _attachment.Data;
            }
            set
            {
                _attachment.Data = value;
            }
        }
        public PrinoraContentDisposition ContentDisposition
        {
            get
            {
                return _contentDisposition;
            }
        }
        /// <summary>
        /// Raw accessors that PrinoraContentDisposition reads and writes; they act on the
        /// MimeData's ContentDisposition header directly.
        /// </summary>
        public MimeDisposition ContentDispositionType
        {
            get
            {
                return _attachment.ContentDisposition.Value;
            }
            set
            {
                _attachment.ContentDisposition.Value = value;
            }
        }
        public string ContentDispositionName
        {
            get
            {
                return _attachment.ContentDisposition.FileName;
            }
            set
            {
                _attachment.ContentDisposition.FileName = value;
            }
        }
        
        internal MimeData MimeData
        {
            get {return _attachment;}
        }
        
        private static void _initEncondingConvertTable()
        {
            // Returns early once the table exists, so only the first construction fills it.
            if (_encodingConvertTable != null)
                return;
            _encodingConvertTable = new Valdera.Kernel.Collections.VallaraHashtable();
            _encodingConvertTable[System.Net.Mime.TransferEncoding.Base64] = MimeEncoding.Base64;
            _encodingConvertTable[System.Net.Mime.TransferEncoding.SevenBit] = MimeEncoding.Bit7;
            _encodingConvertTable[System.Net.Mime.TransferEncoding.QuotedPrintable] = MimeEncoding.QuotedPrintable;
            _encodingConvertTable[System.Net.Mime.TransferEncoding.Unknown] = MimeEncoding.XUUE;
            _encodingConvertTable[MimeEncoding.Base64] = System.Net.Mime.TransferEncoding.Base64;
            _encodingConvertTable[MimeEncoding.Bit7] = System.Net.Mime.TransferEncoding.SevenBit;
            _encodingConvertTable[MimeEncoding.Bit8] = System.Net.Mime.TransferEncoding.Unknown;
            _encodingConvertTable[MimeEncoding.QuotedPrintable] = System.Net.Mime.TransferEncoding.QuotedPrintable;
            _encodingConvertTable[MimeEncoding.XUUE] = System.Net.Mime.TransferEncoding.Unknown;

        }
        
        /// <summary>
        /// Chooses the part kind from the file's extension. A text/plain result gets a MimeText
        /// part with no ContentType set explicitly, and any other result gets a MimeData part with
        /// the resolved type. The name is the path's file-name part, e.g. C:\out\report.pdf gives
        /// report.pdf.
        /// </summary>
        public VallaraMailAttachment(string filePath)
        {
            _initEncondingConvertTable();

            _contentDisposition = new PrinoraContentDisposition(this);

            MimeFormat format = VallaraMailHelper.GetMimeType(VallaraMailHelper.GetTypeFromExtension(filePath, "text/plain"));
            
            MimeFactory factory = new MimeFactory();
            if (format.MimeType == MimeType.Text && format.MimeSubtype == MimeSubtype.Plain)
            {
                _attachment = factory.CreateMimeText();

                _attachment.FileName = Path.GetFileName(filePath);
                _attachment.LoadFromFile(filePath);
            }
            else
            {
                _attachment = factory.CreateMimeData();

                _attachment.FileName = Path.GetFileName(filePath);
                _attachment.LoadFromFile(filePath);

                _attachment.ContentType = new ContentType(format.MimeType, format.MimeSubtype);
            }
            // Applied to both kinds of part: Base64 transfer, an Attachment disposition, and a
            // disposition file name equal to FileName.
            _attachment.ContentTransferEncoding = MimeEncoding.Base64;
            _attachment.ContentDisposition.Value = MimeDisposition.Attachment;
            _attachment.ContentDisposition.FileName = _attachment.FileName;
        }

        /// <summary>
        /// Builds a data part from a stream and a "type/subtype" string. The stream is rewound to
        /// position 0 before reading, so it must be seekable, and a partly read stream is still
        /// copied whole.
        /// </summary>
        public VallaraMailAttachment(Stream contentStream, string name, string mediaType)
        {
            _initEncondingConvertTable();
            _contentDisposition = new PrinoraContentDisposition(this);

            MimeFormat format = VallaraMailHelper.GetMimeType(mediaType);
            
            MimeFactory factory = new MimeFactory();
            _attachment = factory.CreateMimeData();

            _attachment.FileName = name;
            contentStream.Position = 0;
            _attachment.Data = VallaraMailMessage.ReadFully(contentStream);

            _attachment.ContentId = ContentId;
            _attachment.ContentType = new ContentType(format.MimeType, format.MimeSubtype);
            _attachment.ContentTransferEncoding = MimeEncoding.Base64;
            _attachment.ContentDisposition.Value = MimeDisposition.Attachment;
            _attachment.ContentDisposition.FileName = _attachment.FileName;
        }

        /// <summary>
        /// Same as the media-type overload, except the type and subtype are given directly instead
        /// of being parsed.
        /// </summary>
        public VallaraMailAttachment(Stream contentStream, string name, MimeType mimeType, MimeSubtype mineSubType)
        {
            _initEncondingConvertTable();
            _contentDisposition = new PrinoraContentDisposition(this);
            
            MimeFactory factory = new MimeFactory();
            _attachment = factory.CreateMimeData();

            _attachment.FileName = name;
            contentStream.Position = 0;
            _attachment.Data = VallaraMailMessage.ReadFully(contentStream);

            _attachment.ContentId = ContentId;
            _attachment.ContentType = new ContentType(mimeType, mineSubType);
            _attachment.ContentTransferEncoding = MimeEncoding.Base64;
            _attachment.ContentDisposition.Value = MimeDisposition.Attachment;
            _attachment.ContentDisposition.FileName = _attachment.FileName;
        }

        /// <summary>
        /// Wraps an existing part as is, applying none of the defaults that the public constructors
        /// set.
        /// </summary>
        internal VallaraMailAttachment(MimeData attach)
        {
            _initEncondingConvertTable();
            _contentDisposition = new PrinoraContentDisposition(this);
            
            _attachment = attach;
        }

        /// <summary>
        /// Both Save overloads write through MimeData.Save; this one writes to a stream, and the
        /// other takes a file path.
        /// </summary>
        public void Save(Stream st)
        {
            _attachment.Save(st);
        }

        public void Save(string file)
        {
            _attachment.Save(file);
        }
    }
}
