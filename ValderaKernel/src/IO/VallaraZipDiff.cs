/*
 * Converts a zip archive into one flat, tagged byte stream and back again. InputStream walks the
 * ZipFile entries and emits a header made of a magic int and a version short. For each entry it
 * then emits a Begin tag, the tagged metadata fields, a Data tag and the entry's decompressed
 * bytes. In those bytes every 0x9f is doubled, and a 0x9f 0x00 pair ends the entry. OutputStream
 * parses the same layout, field by field in the same order, and recreates each entry on a
 * ZipOutputStream. Both sides share the tag values, the buffer size and a comment marker that
 * carries the compression method of empty entries through the round trip.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Collections;

namespace Valdera.Kernel.IO {
public
static class VallaraZipDiff {
    /// <summary>
    /// Tag bytes that prefix each field of a serialized entry. Reader and writer must agree on
    /// these values and on their order.
    /// </summary>
    [Serializable]
    public abstract class TagEnum : VallaraEnum {
        protected TagEnum() {}
        public static readonly byte
            Begin  = 1,
            Name   = 2,
            Method = 3,
            Size   = 4,
            Time   = 5,
            Crc    = 6,
            Comment= 7,
            Extra  = 8,
            Data   = 9,
            EndOfFile = 10
        ;
    }

    /// <summary>
    /// Readable stream that serializes a ZipFile on demand. It fills _buf with one piece at a time
    /// (the header, one entry's metadata, or one escaped data chunk), and Read drains that piece
    /// before asking for the next.
    /// </summary>
    public
    class InputStream: VallaraInputStream {
        private ZipFile    _zipFile;
        private IEnumerator _entries;
        private Stream      _zipStream;
        private byte[]      _buf          = new byte[BufferSize];
        private int         _beg;
        private int         _end;
        /// <summary>
        /// Sized so that a fully escaped chunk always fits in _buf. 16383 bytes that are all 0x9f
        /// become 32766 bytes, and the 2-byte end marker brings the total to exactly BufferSize
        /// (32768).
        /// </summary>
        private byte[]      _unescapedBuf = new byte[BufferSize/2-1];
        private ZipEntry    _entry;
        private bool        _insideData;
        /// <summary>
        /// Count of unescaped bytes read from the current entry, checked against the entry size
        /// once its data ends.
        /// </summary>
        private long        _dataProcessed;
        private long        _progressTotal;
        private long        _progressCurrent;
        /// <summary>
        /// The header goes into the buffer only when the archive has at least one entry. An empty
        /// archive therefore produces no bytes at all.
        /// </summary>
        public InputStream(ZipFile zipFile) {
            _zipFile = zipFile;
            _initProgress();
            _entries = _zipFile.GetEnumerator();
            if (_entries.MoveNext()) {
                _entry     = (ZipEntry)_entries.Current;
                _zipStream = _zipFile.GetInputStream(_entry);
                _fillBufferFromHeader();
            }
        }
        /// <summary>
        /// Progress starts at 1/1 so the percentage never divides by zero. Unknown sizes of -1
        /// count as 1 through Math.Abs. For example, entries of 100 and 300 bytes give a total of
        /// 401.
        /// </summary>
        private void _initProgress() {
            _progressTotal = 1;
            _progressCurrent = 1;
            IEnumerator files = _zipFile.GetEnumerator();
            // The enumerator of a readable archive is expected to be non-null, so null is reported
            // as corruption.
            if (files == null) {
                String s = "Corrupted zip file:" + _zipFile.Name;
                VallaraLog.Debug(s);
                throw new VallaraException(s);
            }
            while (files.MoveNext()) {
                ZipEntry file = (ZipEntry)files.Current;
                _progressTotal += Math.Abs(file.Size);
            }
        }
        /// <summary>
        /// Copies at most what is still unread in _buf. It returns 0 when the buffer is drained,
        /// and Read then refills it.
        /// </summary>
        private int _readFromBuffer(byte[] bytes, int offset, int len) {
            int r = Math.Min(len, _end-_beg);
            if (r > 0) {
                Buffer.BlockCopy(_buf, _beg, bytes, offset, r);
                _beg += r;
            }
            return r;
        }
        /// <summary>
        /// Writes the tag and a 2-byte signed length. A null value is written as length -1 with no
        /// payload, which OutputStream._getInfoLen reads back as null.
        /// </summary>
        private void _putBytesInfo(byte tag, byte[] bytes) {
            int len = bytes == null ? -1 : bytes.Length;
            _buf[_end++] = tag;
            VallaraInteger.WriteShort((short)len, _buf, _end);
            _end += 2;
            if (bytes == null) {
                return;
            }
            // Payloads longer than a short can hold, or too long for the remaining buffer, are
            // rejected rather than truncated.
            if (len > Int16.MaxValue || _end+3+len > BufferSize) {
                throw new VallaraException("cannot write zip entry tag #"+tag+": len="+bytes.Length);
            }
            Buffer.BlockCopy(bytes, 0, _buf, _end, len);
            _end += len;
        }
        private void _putStringInfo(byte tag, string str) {
            _putBytesInfo(tag, str == null ? null : VallaraString.ToUtfBytes(str));
        }
        private void _putIntInfo(byte tag, int val) {
            _buf[_end++] = tag;
            VallaraInteger.WriteInt(val, _buf, _end);
            _end += 4;
        }
        private void _putLongInfo(byte tag, long val) {
            _buf[_end++] = tag;
            VallaraInteger.WriteLong(val, _buf, _end);
            _end += 8;
        }
        /// <summary>
        /// Restarts the buffer with the next escaped chunk of entry data. It returns true once the
        /// entry's stream is exhausted, after writing the end marker and closing that stream.
        /// </summary>
        private bool _readFromZipStream() {
            _beg = _end = 0;
            int len = _zipStream.Read(_unescapedBuf, 0, _unescapedBuf.Length);
            if (len > 0) {
                _dataProcessed += len;
                for (int i = 0; i < len; i++) {
                    byte b = _unescapedBuf[i];
                    _buf[_end++] = b;
                    // Doubling 0x9f lets OutputStream tell a literal 0x9f (0x9f 0x9f) apart from
                    // the end-of-data pair (0x9f 0x00).
                    if (b == EndOfData) {
                        _buf[_end++] = b;
                    }
                }
                return false;
            } else { // end of data
                // The end marker is followed by a size check. An entry of unknown size (negative)
                // takes the counted size, and a known size that differs from the count is treated
                // as corruption.
                _buf[_end++] = EndOfData;
                _buf[_end++] = 0;
                // fix header info
                if (_entry.Size < 0) {
                    _entry.Size = _dataProcessed;
                } else if (_dataProcessed != _entry.Size) {
                	String s = "Entry corrupted: expected "+_entry.Size+" bytes, got "+_dataProcessed+" bytes.";
                	VallaraLog.Debug(s);
                    throw new VallaraException(s);
                }
                // Progress advances by a whole entry only after its data is fully read.
                _progressCurrent += Math.Abs(_entry.Size);
                _zipStream.Close();
                _zipStream = null;
                return true;
            }
        }
        /// <summary>
        /// Writes at the current _end, which is 0 when the constructor calls this, so the header is
        /// the first thing Read returns.
        /// </summary>
        private void _fillBufferFromHeader() {
            VallaraInteger.WriteInt(VallaraZipDiff.Magic, _buf, _end);
            _end += 4;
            VallaraInteger.WriteShort(VallaraZipDiff.Version, _buf, _end);
            _end += 2;
        }
        /// <summary>
        /// Called only after Read has drained the previous chunk, so the chunk can restart at
        /// offset 0. Once the entry's data ends, it moves to the next entry, and a null _entry
        /// marks the end of the archive.
        /// </summary>
        private void _fillBufferFromData() {
            VallaraCore.Assert(_beg == _end);
            _beg = 0;
            if (_readFromZipStream()) {
                _entry = _entries.MoveNext() ? (ZipEntry)_entries.Current : null;
                _zipStream = _entry == null ? null : _zipFile.GetInputStream(_entry);
                _insideData = false;
                _dataProcessed = 0;
            }
        }
        /// <summary>
        /// Writes the fields in the exact order that OutputStream._processEntry reads them. Any
        /// reordering on one side breaks the other.
        /// </summary>
        private void _fillBufferFromEntry() {
            _beg = _end = 0;
            _buf[_end++] = TagEnum.Begin;
            if (_traceEnabled) {
                VallaraLog.Debug("reading entry:\t"
                    +_entry.Name+", size="+_entry.Size+", time="+_entry.DateTime);
            }
            int method = (int)_entry.CompressionMethod;
            string comment = _entry.Comment;
            // Undoes what OutputStream does for empty Deflated entries. The marker comment is
            // removed again and the Deflated method is restored in the stream.
            if (comment == VallaraZipDiff.EmptyDeflatedComment) {
                method = (int)CompressionMethod.Deflated;
                comment = null;
            }
            _putStringInfo(TagEnum.Name, _entry.Name);
            _putIntInfo   (TagEnum.Method, method);
            _putLongInfo  (TagEnum.Size, _entry.Size);
            // The time is stored as milliseconds of the local time, and _processEntry converts it
            // back with ToDateTime.
            _putLongInfo  (TagEnum.Time, new VallaraTimestamp(_entry.DateTime.ToLocalTime()).Millis);
            _putLongInfo  (TagEnum.Crc, _entry.Crc);
            _putStringInfo(TagEnum.Comment, comment);
            _putBytesInfo (TagEnum.Extra, _entry.ExtraData);
            _buf[_end++]   = TagEnum.Data;
            _insideData = true;
        }
        /// <summary>
        /// Small state machine behind Read. It emits data chunks while inside an entry, otherwise
        /// the next entry's metadata, and returns false when no entry is left.
        /// </summary>
        private bool _fillBuffer() {
            VallaraIO.RefreshProgressWatcher(
                100.0 * _progressCurrent / _progressTotal,
                _entry == null ? null : _entry.Name
            );
            if (_insideData) {
                _fillBufferFromData();
                return true;
            } else if (_entry != null) {
                _fillBufferFromEntry();
                return true;
            } else {
                return false;
            }
        }
        public override int ReadByte() {
            throw new VallaraException("single byte read not supported");
        }
        public override void Close() {
            if (_zipStream != null) _zipStream.Close();
            _zipFile.Close();
        }
        /// <summary>
        /// Fills the caller's array across as many pieces as needed. It stops early only when
        /// _fillBuffer reports the end of the archive.
        /// </summary>
        public override int Read(byte[] bytes, int offset, int len) {
            int off = offset;
            int rem = len; // remaining
            bool more = true;
            while(rem > 0 && more) {
                if (_beg == _end) more = _fillBuffer();
                int r = _readFromBuffer(bytes, off, rem);
                off += r;
                rem -= r;
            }
            // -1 signals end of stream when nothing at all was copied. Otherwise it returns the
            // number of bytes copied.
            return rem == len ? -1 : len - rem;
        }
    }

    /// <summary>
    /// Writable stream that parses the serialized form and rebuilds the archive. Bytes collect in
    /// _buf and are parsed only when the buffer is full or on Close.
    /// </summary>
    public
    class OutputStream: VallaraOutputStream {
        private ZipOutputStream _zipStream;
        private byte[]          _buf = new byte[BufferSize];
        private int              _beg;
        private int              _end;
        /// <summary>
        /// Unescaping never lengthens data, so a buffer of the same size as _buf is enough.
        /// </summary>
        private byte[]           _unescapedBuf = new byte[BufferSize];
        private ZipEntry         _entry;
        private long             _dataProcessed;
        /// <summary>
        /// Stays 0 until the header has been checked. Version 0 is how _processBuffer knows the
        /// header still has to be parsed.
        /// </summary>
        private short            _version;
        public OutputStream(ZipOutputStream zipStream) {
            _zipStream = zipStream;
        }
        /// <summary>
        /// Moves the unconsumed bytes to the front so later writes can append the rest of a partial
        /// record.
        /// </summary>
        private void _shiftBuffer() {
            if (_beg < _end) Buffer.BlockCopy(_buf, _beg, _buf, 0, _end-_beg);
            _end -= _beg;
            _beg = 0;
        }
        private void _checkTag(byte tag) {
            byte x = _buf[_beg++];
            if (x != tag) {
                String s = "Corrupted stream: expected tag "+tag+", got "+x;
                VallaraLog.Debug(s);
                throw new VallaraException(s);
            }
        }
        /// <summary>
        /// Reads a signed 2-byte length. -1 means null, and a length that runs past the buffered
        /// bytes is rejected.
        /// </summary>
        private int _getInfoLen(byte tag) {
            _checkTag(tag);
            int len = VallaraInteger.ReadShort(_buf, _beg);
            _beg += 2;
            if (_beg+len > _end) throw new VallaraException("cannot get info: len="+len);
            return len;
        }
        private string _getStringInfo(byte tag) {
            int len = _getInfoLen(tag);
            if (len < 0) return null;
            string str = VallaraString.FromUtfBytes(_buf, _beg, len);
            _beg += len;
            return str;
        }
        private byte[] _getBytesInfo(byte tag) {
            int len = _getInfoLen(tag);
            if (len < 0) return null;
            byte[] bytes = new byte[len];
            Buffer.BlockCopy(_buf, _beg, bytes, 0, len);
            _beg += len;
            return bytes;
        }
        private int _getIntInfo(byte tag) {
            _checkTag(tag);
            int val = VallaraInteger.ReadInt(_buf, _beg);
            _beg += 4;
            return val;
        }
        private long _getLongInfo(byte tag) {
            _checkTag(tag);
            long val = VallaraInteger.ReadLong(_buf, _beg);
            _beg += 8;
            return val;
        }
        private void _processHeader() {
            int magic = VallaraInteger.ReadInt(_buf, _beg);
            _beg += 4;
            if (magic != VallaraZipDiff.Magic) {
                throw new VallaraException("Input is not a serialized zip");
            }
            _version = VallaraInteger.ReadShort(_buf, _beg);
            _beg += 2;
            if (_version != VallaraZipDiff.Version) {
                throw new VallaraException("Version mismatch: got "+_version+", expected "+VallaraZipDiff.Version);
            }
        }
        /// <summary>
        /// Reads the entry's metadata in the same order that InputStream._fillBufferFromEntry wrote
        /// it. It then opens the entry on the zip stream and consumes the Data tag.
        /// </summary>
        private void _processEntry() {
            _checkTag(TagEnum.Begin);
            string name      = _getStringInfo(TagEnum.Name);
            int    method    = _getIntInfo(TagEnum.Method);
            long   size      = _getLongInfo(TagEnum.Size);
            long   time      = _getLongInfo(TagEnum.Time);
            long   crc       = _getLongInfo(TagEnum.Crc);
            string comment   = _getStringInfo(TagEnum.Comment);
            byte[] extra     = _getBytesInfo(TagEnum.Extra);
            if (_traceEnabled) VallaraLog.Debug("writing entry:\t"
                +name+", size="+size+", time="+new VallaraTimestamp(time));
            _entry = new ZipEntry(name);
            _entry.CompressionMethod = (CompressionMethod)method;
            // -1 for the size or the CRC leaves that property unset on the new entry.
            if (size != -1) _entry.Size = size;
            _entry.DateTime = new VallaraTimestamp(time).ToDateTime(true);
            if (crc != -1) _entry.Crc = crc;
            if (comment != null) _entry.Comment = comment;
            // Empty Deflated entries without a comment get a marker comment. InputStream
            // recognises that marker and restores the Deflated method when the archive is read
            // back.
            if (comment == null && size == 0 && method == (int)CompressionMethod.Deflated) {
                _entry.Comment = VallaraZipDiff.EmptyDeflatedComment;
            }
            if (extra != null) _entry.ExtraData = extra;
            _zipStream.PutNextEntry(_entry);
            _checkTag(TagEnum.Data);
            _dataProcessed = 0;
        }
        /// <summary>
        /// Unescapes data bytes until the end marker or until fewer than two bytes remain. Escape
        /// pairs are read together, so a trailing single byte waits for the next buffer. For
        /// example, 41 9f 9f 9f 00 yields 41 9f and ends the entry.
        /// </summary>
        private void _processData() {
            int len = 0;
            bool eod = false;
            while(_beg < _end-1 && !eod) {
                byte b = _buf[_beg++];
                if (b == EndOfData) {
                    b = _buf[_beg++];
                    if (b == 0) { // end of data
                        eod = true;
                    } else if (b == EndOfData) {
                        _unescapedBuf[len++] = b;
                    } else {
                      String s = "Data corrupted: got "+b+" after end-of-data marker";
                      VallaraLog.Debug(s);
	                  throw new VallaraException(s);
                    }
                } else {
                    _unescapedBuf[len++] = b;
                }
            }
            // Each chunk is written to the zip stream straight away. The size check and CloseEntry
            // run only after the end marker.
            _zipStream.Write(_unescapedBuf, 0, len);
            _dataProcessed += len;
            if (eod) { // end of data
                if (_entry.Size >= 0 && _entry.Size != _dataProcessed) {
                    String s = "Stream corrupted: expected "+_entry.Size+" + bytes in entry, got "+_dataProcessed+" bytes";
                    VallaraLog.Debug(s);
                    throw new VallaraException(s);
                }
                _zipStream.CloseEntry();
                _entry = null;
            }
        }
        /// <summary>
        /// Dispatches on the parse state: the header first, then entry metadata or data. It loops
        /// while at least two unconsumed bytes remain.
        /// </summary>
        private void _processBuffer() {
            while(_beg < _end - 1) {
                if (_version == 0) {
                    _processHeader();
                } else if (_entry == null) {
                    // An entry's metadata is parsed only when it starts at offset 0, so it can use
                    // the whole buffer. Otherwise the remainder is shifted down and parsing waits
                    // for more input.
                    if (_beg == 0) { // the complete prefix was read; the rest is for processing next time
                        _processEntry();
                    } else {
                        _shiftBuffer();
                        return;
                    }
                } else {
                    _processData();
                }
            }
            // A single leftover byte is kept at the front, because it may be the first half of an
            // escape pair.
            if (_beg == _end-1) {
                _buf[0] = _buf[_beg];
                _beg = 0;
                _end = 1;
            } else {
                _beg = _end = 0;
            }
        }
        /// <summary>
        /// Parsing is triggered only when the buffer is full. Each call copies as much as fits and
        /// returns that count.
        /// </summary>
        private int _writeToBuffer(byte[] bytes, int offset, int len) {
            if (_end == _buf.Length) _processBuffer();
            int r = Math.Min(len, _buf.Length-_end);
            Buffer.BlockCopy(bytes, offset, _buf, _end, r);
            _end += r;
            return r;
        }
        byte[] _singleByteBuf = new byte[1];
        public override void WriteByte(byte b) {
            _singleByteBuf[0] = b;
            Write(_singleByteBuf, 0, 1);
        }
        /// <summary>
        /// Keeps copying until all len bytes are in the buffer. Any full buffer gets parsed between
        /// copies.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int len) {
            int ofs = 0;
            while (ofs < len) {
                int written = _writeToBuffer(bytes, offset+ofs, len-ofs);
                ofs += written;
            }
        }
        public override void Flush() {
            _zipStream.Flush();
        }
        /// <summary>
        /// Parses whatever is still buffered before closing, so the last entry gets its end marker
        /// and CloseEntry.
        /// </summary>
        public override void Close() {
            while (_beg < _end - 1) _processBuffer();
            _zipStream.Close();
        }
    }
    /// <summary>
    /// Shared by both streams. The InputStream chunk sizing depends on this value.
    /// </summary>
    private const int    BufferSize = 1024*32;
    private const int    Magic      = 0x10DECA10;
    private const short  Version    = 1;
    private static bool _traceEnabled = false;
    public static bool TraceEnabled {
        set { _traceEnabled = value; }
    }
    /// <summary>
    /// Comment marker that carries the Deflated method of empty entries through the round trip.
    /// </summary>
    private const string EmptyDeflatedComment = "@@@EmptyDeflated";
    /// <summary>
    /// Escape byte: doubled inside data, and followed by 0x00 to mark the end of an entry.
    /// </summary>
    private const byte EndOfData = 0x9f;

    /// <summary>
    /// Computes a CRC over the serialized stream of the archive rather than over the zip file's raw
    /// bytes.
    /// </summary>
    public static int GetCrc(String zipFileName) {
        ZipFile zipFile = new ZipFile(zipFileName);
        try {
            using(InputStream inputStream = new InputStream(zipFile)) {
                return VallaraFile.GetCrc(inputStream);
            }
        } finally {
            zipFile.Close();
        }
    }

    static VallaraZipDiff() {
        InitializeEncoding();
    }

    /// <summary>
    /// Sets the SharpZipLib code page used to encode entry names and comments. The static
    /// constructor calls it before either stream is used.
    /// </summary>
    internal static void InitializeEncoding() {
        ZipStrings.CodePage = 850;
    }
}
}
