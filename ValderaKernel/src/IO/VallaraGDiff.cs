using System;
using System.Collections;
using System.IO;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

using ICSharpCode.SharpZipLib.Zip;

/*
 * References:
 *  - "Generic Diff Format Specification" Randal C. Burns & Darrell D.E. Long
 *     IEEE TCSS Starfield Technical Conference, March 1997
 *  - http://www.w3.org/TR/NOTE-gdiff-19970901 (predecessor to the above paper)
 *  - "File System Support for Delta Compression" by Randal Burns
 *  - "Efficient Distributed Backup and Restore with Delta Compression"
 *     by Randal Burns & Darrell D.E. Long
 */

namespace Valdera.Kernel.IO
{
  /** Utilities for generic .diff ("Generic Diff Format" or GDIFF) file manipulation */
  public sealed class VallaraGDiff
  {
    public VallaraGDiff() {}
    
    /** Writer for generic .diff files ("Generic Diff Format" or GDIFF) */
    public class Writer
    {
      /// <summary>
      /// The header is the 4-byte magic in big-endian order followed by the version byte, 5 bytes
      /// in all. GetMergeEntries starts counting at 5 for this reason.
      /// </summary>
      public Writer( Stream os ) { _os = os; _writeInt( MAGIC ); _writeByte( VERSION ); }
      
      /** Close the diff file */
      public void Close() { _writeByte( EOF ); _os.Close(); _os = null; }
      
      /** Write end-of-file marker. For memory-output writers */
      public void WriteEndOfFile() { _writeByte( EOF ); _os.Flush(); _os = null; }
      
      /** Write bytes to the diff file (as data instruction) */
      public void WriteData( byte[] data, int offset, int len ) {
        // Lengths 1 to 246 are written as the opcode itself, with no length field. DATA_S and
        // DATA_I carry 2-byte and 4-byte lengths; for example, 300 bytes are written as 247, 0x01,
        // 0x2C.
        if ( len <= 246 ) _writeByte( len );
        else if ( len <= 65535 ) { _writeByte( DATA_S ); _writeShort( len ); }
        else { _writeByte( DATA_I ); _writeInt( len ); }
        // A null array writes only the instruction header. The caller must then write exactly len
        // bytes itself, as WriteMergeEntry does.
        if ( data != null ) _os.Write( data, offset, len );
      }

      /** Write a block instruction to the diff file (for "copy from src file" operations) */
      public void WriteBlock( long offset, int len ) {
        // The narrowest opcode is chosen: offsets up to 65535 take 2 bytes, up to 4294967295 take
        // 4, and larger ones take 8. Lengths take 1, 2 or 4 bytes by the same rule. Offsets above
        // int.MaxValue keep their low 32 bits through the int cast, and _writeInt emits those bits
        // unchanged.
        if ( offset <= 65535 ) {
          if ( len <= 255 ) { _writeByte( COPY_S_B ); _writeShort( (int)offset ); _writeByte( len ); }
          else if ( len <= 65535 ) { _writeByte( COPY_S_S ); _writeShort( (int)offset ); _writeShort( len ); }
          else { _writeByte( COPY_S_I ); _writeShort( (int)offset ); _writeInt( len ); }
        } else if ( offset <= 4294967295L ) {
          if ( len <= 255 ) { _writeByte( COPY_I_B ); _writeInt( (int)offset ); _writeByte( len ); }
          else if ( len <= 65535 ) { _writeByte( COPY_I_S ); _writeInt( (int)offset ); _writeShort( len ); }
          else { _writeByte( COPY_I_I ); _writeInt( (int)offset ); _writeInt( len ); }
        } else {
          // Eight-byte offsets only have a 4-byte length form.
          _writeByte( COPY_L_I ); _writeLong( offset ); _writeInt( len );
        }
      }
      
      /** Handle a "merge entry" to be written to a "merged diff" output file */
      public void WriteMergeEntry( MergeEntry entry, FileStream[] files ) {
        long offset = entry._srcOffset;
        int len     = entry._length;
        int fileNum = entry._srcFileNum;
        // File number -1 stands for the original source, so the merged diff keeps it as a copy
        // instruction. Any other number names a diff file whose bytes are inlined.
        if ( fileNum == -1 ) WriteBlock( offset, len ); // copy from the source file
        else {
          if ( _mergeBuf == null ) _mergeBuf = new byte[32000];
          // The header goes first; the payload is then streamed from files[fileNum] in chunks of
          // up to 32000 bytes.
          WriteData( null, 0, len );
          FileStream fis = files[fileNum];
          fis.Seek( offset, SeekOrigin.Begin );
          int remain = len;
          while ( remain > 0 ) {
            int n = Math.Min( _mergeBuf.Length, remain );
            int r = fis.Read( _mergeBuf, 0, n );
            // If the diff file ends early, the rest of the chunk is written as zeros. The payload
            // therefore always matches the length just declared, and the loop always ends.
            if ( r <= 0 ) { Array.Clear( _mergeBuf, 0, n ); r = n; }
            _os.Write( _mergeBuf, 0, r );
            remain -= r;
          }
        }
      }

      /** Write byte */
      private void _writeByte( int val ) { _os.WriteByte( (byte)val ); }
      
      /** Write unsigned short */
      private void _writeShort( int val ) { _writeByte( (val >> 8) & 255 ); _writeByte( val & 255 ); }
      
      /** Write integer */
      private void _writeInt( int val ) {
        _writeByte( (val >> 24) & 255 ); _writeByte( (val >> 16) & 255 );
        _writeByte( (val >> 8) & 255 ); _writeByte( val & 255 );
      }
      
      /** Write long */
      private void _writeLong( long val ) {
        _writeByte( (int)(val >> 56) & 255 ); _writeByte( (int)(val >> 48) & 255 );
        _writeByte( (int)(val >> 40) & 255 ); _writeByte( (int)(val >> 32) & 255 );
        _writeByte( (int)(val >> 24) & 255 ); _writeByte( (int)(val >> 16) & 255 );
        _writeByte( (int)(val >> 8) & 255 ); _writeByte( (int)val & 255 );
      }
      
      private Stream _os;
      private byte[] _mergeBuf;
    }
    
    /** Reader for generic .diff files ("Generic Diff Format" or GDIFF) */
    public class Reader
    {
      /// <summary>
      /// Process uses all three streams. GetMergeEntries only reads diffs, seeking within it, so it
      /// is built with null src and dst.
      /// </summary>
      public Reader( FileStream src, Stream diffs, Stream dst ) { _src = src; _diffs = diffs; _dst = dst; }
      
      public void Process() { // run through instruction stream, copying
        if ( _readInt() != MAGIC ) throw new VallaraException( "bad GDIFF file: magic number mismatch" );
        if ( _readByte() != VERSION ) throw new VallaraException( "bad GDIFF file: version mismatch" );
        _dataBuf = new byte[BUF_SIZE];
        int b;
        // The loop stops on the EOF opcode 0, or when ReadByte returns -1 at end of stream.
        while ( (b=_diffs.ReadByte()) > EOF ) {
          long offset;
          switch ( b ) {
            case DATA_S: _processData( _readShort() ); break;
            case DATA_I: _processData( _readInt() ); break;
            case COPY_S_B: offset = _readShort(); _processBlock( offset, _readByte() ); break;
            case COPY_S_S: offset = _readShort(); _processBlock( offset, _readShort() ); break;
            case COPY_S_I: offset = _readShort(); _processBlock( offset, _readInt() ); break;
            case COPY_I_B: offset = (uint)_readInt(); _processBlock( offset, _readByte() ); break;
            case COPY_I_S: offset = (uint)_readInt(); _processBlock( offset, _readShort() ); break;
            case COPY_I_I: offset = (uint)_readInt(); _processBlock( offset, _readInt() ); break;
            case COPY_L_I: offset = _readLong(); _processBlock( offset, _readInt()); break;
            // Opcodes 1 to 246 are themselves the data length.
            default: _processData( b ); break;
          }
        }
      }

      /** Build a list of merge entries representing the differences between this diff file
        * and the file that preceeds it in the sequence of diffs */
      internal VallaraArrayList GetMergeEntries( int prevFileNum ) {
        // Each entry maps a range of this diff's output to one of two places. Inline data maps to
        // bytes inside this diff file, as file prevFileNum+1 at that file offset. A copy maps to a
        // range of the previous stage's output, as file prevFileNum. Output ranges run
        // consecutively from 0.
        VallaraArrayList v = new VallaraArrayList();
        if ( _readInt() != MAGIC ) throw new VallaraException( "bad GDIFF file: magic number mismatch" );
        if ( _readByte() != VERSION ) throw new VallaraException( "bad GDIFF file: version mismatch" );
        int cmd;
        long srcOffset = 5;           // file position in the src file (after magic + version)
        long dstOffset = 0;           // file position in the dst file
        while ( (cmd=_diffs.ReadByte()) > EOF ) {
          // srcOffset always points just past the field last read. Each case adds its field sizes;
          // for example, COPY_I_S adds 4+2=6.
          srcOffset++; // 'cmd' byte
          long off;
          int len;
          switch ( cmd ) {
            case DATA_S: // data, copy inline
              len = _readShort();
              srcOffset += 2;
              v.Add( new MergeEntry( dstOffset, prevFileNum+1, srcOffset, len ) );
              // Skipping leaves the stream on the next opcode. The payload is read later through
              // the entry's offset.
              _diffs.Seek ( len, SeekOrigin.Current ); // seek past the 'data' bytes
              srcOffset += len;
              break;
            case DATA_I: // data, copy inline
              len = _readInt();
              srcOffset += 4;
              v.Add( new MergeEntry( dstOffset, prevFileNum+1, srcOffset, len ) );
              _diffs.Seek ( len, SeekOrigin.Current ); // seek past the 'data' bytes
              srcOffset += len;
              break;
            case COPY_S_B: off = _readShort(); len = _readByte(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 3; break;
            case COPY_S_S: off = _readShort(); len = _readShort(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 4; break;
            case COPY_S_I: off = _readShort(); len = _readInt(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 6; break;
            case COPY_I_B: off = (uint)_readInt(); len = _readByte(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 5; break;
            case COPY_I_S: off = (uint)_readInt(); len = _readShort(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 6; break;
            case COPY_I_I: off = (uint)_readInt(); len = _readInt(); // block, copy
              v.Add( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 8; break;
            case COPY_L_I: off = _readLong(); len = _readInt(); // block, copy
              v.Add ( new MergeEntry( dstOffset, prevFileNum, off, len ) ); srcOffset += 12; break;
            default: // data, copy inline
              len = cmd;
              v.Add( new MergeEntry( dstOffset, prevFileNum+1, srcOffset, len ) );
              _diffs.Seek( cmd, SeekOrigin.Current ); // seek past the 'data' bytes
              srcOffset += cmd;
              break;
          }
          // Output ranges are contiguous; _verifyMergeEntries checks this.
          dstOffset += len;
        }
        VallaraGDiff._verifyMergeEntries( v );
        return v;
      }
      
      /** Read an unsigned byte */
      private int _readByte() { return _diffs.ReadByte(); }

      /** Read an unsigned short */
      private int _readShort() { int r = _diffs.ReadByte() << 8; r |= _diffs.ReadByte(); return r; }
      
      /** Read an integer (we don't check the sign) */
      private int _readInt() {
        // Bytes are read big-endian. A value with the top bit set comes back negative.
        int r = _diffs.ReadByte() << 24; r |= _diffs.ReadByte() << 16;
        r |= _diffs.ReadByte() << 8; r |= _diffs.ReadByte(); return r;
      }

      /** Read a long (we don't check the sign) */
      private long _readLong() {
        long r = ((long)_diffs.ReadByte() << 56) |
          ((long)_diffs.ReadByte() << 48);
        r |= ((long)_diffs.ReadByte() << 40) |
          ((long)_diffs.ReadByte() << 32);
        r |= ((long)_diffs.ReadByte() << 24) |
          ((long)_diffs.ReadByte() << 16);
        r |= ((long)_diffs.ReadByte() << 8) | 
          ((uint)_diffs.ReadByte()); return r;
      }
      
      /** Copy 'len' bytes from the instruction stream into the destination */
      private void _processData( int len ) { 
        int remain = len;
        // The test is strictly greater, so the final chunk of 1 to BUF_SIZE bytes is handled after
        // the loop. A zero length writes nothing.
        while ( remain > BUF_SIZE ) {
          _readDiffs( BUF_SIZE );
          _dst.Write( _dataBuf, 0, BUF_SIZE );
          remain -= BUF_SIZE;
        }
        _readDiffs( remain );
        _dst.Write( _dataBuf, 0, remain );
      }

      /** Read 'len' bytes from the instruction stream into the data buffer, until filled or at end of stream */
      private void _readDiffs( int len ) {
        int got = 0;
        while ( got < len ) {
          int r = _diffs.Read( _dataBuf, got, len - got );
          if ( r <= 0 ) break;
          got += r;
        }
      }
      
      /** Copy 'len' bytes from the source file into the destination, beginning at 'offset' in the src */
      private void _processBlock( long offset, int len ) {
        _src.Seek( offset, SeekOrigin.Begin );
        int remain = len;
        while ( remain > BUF_SIZE ) {
          _src.Read( _dataBuf, 0, BUF_SIZE );
          _dst.Write( _dataBuf, 0, BUF_SIZE );
          remain -= BUF_SIZE;
        }
        // The buffer is cleared before the final read. Bytes a short source does not supply are
        // then written as zeros, not as leftovers from the previous chunk.
        Array.Clear( _dataBuf, 0, _dataBuf.Length );
        _src.Read( _dataBuf, 0, remain );
        _dst.Write( _dataBuf, 0, remain );
      }
      
      private const int BUF_SIZE = 32768;
      
      private FileStream _src;
      private Stream _diffs;
      private Stream _dst;
      
      private byte[] _dataBuf;
    }
    
    /** Merge a set of .diff files into a single .diff file
      * Start all instruction streams at 0! simplifies matters greatly. */
    public static void Merge( string[] diffFilenames, string outFilename ) {
      using ( Stream os = File.Create( outFilename ) ) {
        Merge( diffFilenames, os );
      }
    }
    
    /// <summary>
    /// The output refers only to the original source (as copies) and to inline bytes. The first
    /// diff applies to that source, and each later one to the previous result.
    /// </summary>
    public static void Merge( string[] diffFilenames, Stream diffOutput ) {
      VallaraCore.Assert( diffFilenames.Length >= 2 ); // no sense otherwise!

      // build initial "merge pile"
      VallaraArrayList v = _getMergeEntries( diffFilenames[0], 0 );
      
      // combine each diff
      int i;
      for ( i=1; i<diffFilenames.Length; i++ ) {
        // After each step, v describes the output of diff i in terms of the original source and
        // diff files 0..i.
        v = CombineEntries( v, _getMergeEntries( diffFilenames[i], i ), i );
      }
      
      // create input file streams
      FileStream[] files = new FileStream[diffFilenames.Length];
      // The writer is created before the inputs are opened, so the header comes first. Its Close
      // in the finally block writes EOF and closes diffOutput, even on failure, so the caller's
      // stream is closed on return.
      Writer gdiff = new Writer( diffOutput );
      try {
        for ( i=0; i<files.Length; i++ ) files[i] = File.OpenRead( diffFilenames[i] );
        
        for ( i=0; i<v.Count; i++ ) {
          MergeEntry entry = (MergeEntry)v[i];
          gdiff.WriteMergeEntry( entry, files );
        }
      } finally {
        for ( i=0; i<files.Length; i++ ) {
          if ( files[i] != null ) files[i].Close();
        }
        gdiff.Close();
      }
    }

    /** Apply a sequence of .diff files to the source file, writing the result to the given file */
    public static void ApplyDiffs( string srcFilename, string[] diffFilenames, string outFilename ) {
      using ( FileStream os = File.Create( outFilename ) ) {
        ApplyDiffs( srcFilename, diffFilenames, os);
      }
    }

    /** Apply a sequence of .diff files to the source file, writing the result to the given stream */
    public static void ApplyDiffs( string srcFilename, string[] diffFilenames, Stream dstOutput ) {
      VallaraCore.Assert( diffFilenames.Length >= 1 );

      // build the merged entries; file 0 is the source, file i+1 is the i-th diff
      VallaraArrayList v = _getMergeEntries( diffFilenames[0], 1 );
      int i;
      for ( i=1; i<diffFilenames.Length; i++ ) {
        v = CombineEntries( v, _getMergeEntries( diffFilenames[i], i+1 ), i+1 );
      }

      byte[] buf = new byte[32000];
      FileStream[] files = new FileStream[1+diffFilenames.Length];
      try {
        files[0] = File.OpenRead( srcFilename );
        for ( i=0; i<diffFilenames.Length; i++ ) files[i+1] = File.OpenRead( diffFilenames[i] );

        for ( i=0; i<v.Count; i++ ) {
          MergeEntry entry = (MergeEntry)v[i];
          FileStream fis = files[entry._srcFileNum];
          fis.Seek( entry._srcOffset, SeekOrigin.Begin );
          int remain = entry._length;
          while ( remain > 0 ) {
            int n = fis.Read( buf, 0, Math.Min( remain, buf.Length ) );
            if ( n < 0 ) n = 0;
            // Any shortfall of the read is filled with zeros. Each pass therefore writes
            // min(remain, 32000) bytes, and the output length equals the sum of entry lengths.
            for ( ; n < Math.Min( remain, buf.Length ); n++ ) buf[n] = 0; // pad missing bytes
            dstOutput.Write( buf, 0, n );
            remain -= n;
          }
        }
      } finally {
        for ( i=0; i<files.Length; i++ ) {
          if ( files[i] != null ) files[i].Close();
        }
      }
    }
    
    /// <summary>
    /// This finds the v1 entry whose output range contains offset. CombineEntries treats a negative
    /// result as lying past the last entry.
    /// </summary>
    static int _findEntry( VallaraArrayList v, long offset ) {
      return v.LookupSorted( VallaraInteger.BoxLong( offset ), _entryComparator );
    }

    static readonly IComparer _entryComparator = new AnonymousClassIComparer();
    internal class AnonymousClassIComparer : System.Collections.IComparer
    {
      public int Compare( object key, object elt ) {
        long offset = VallaraInteger.UnboxLong( key );
        MergeEntry e = (MergeEntry)elt;
        // CompareDstOffset gives the element's position relative to offset. It is negated because
        // IComparer expects the key's position relative to the element.
        return -e.CompareDstOffset( offset );
      }
    }

    /// <summary>
    /// v1 describes the output of file fileNum2-1, and v2 the output of file fileNum2. Inline
    /// entries of v2 are kept as they are. Each copy entry is replaced by the pieces of v1 that
    /// cover the copied range, so the result no longer refers to the output of fileNum2-1.
    /// </summary>
    internal static VallaraArrayList CombineEntries( VallaraArrayList v1, VallaraArrayList v2, int fileNum2 ) {
      VallaraArrayList rslt = new VallaraArrayList();
      for ( int i=0; i<v2.Count; i++ ) {
        MergeEntry e2 = (MergeEntry)v2[i];
        if ( e2._srcFileNum == fileNum2 ) {
          // copy directly from the diff
          rslt.Add( e2 );
        } else {
          // Copy entries may only read the immediately preceding stage.
          VallaraCore.Assert( e2._srcFileNum == (fileNum2-1) );
          
          // copy a successive lines from the previous diff that intersect this block
          int used2 = 0;
          int j;
          int k = _findEntry( v1, e2._srcOffset );
          for ( j=k; j<v1.Count; j++ ) {
            MergeEntry e1;
            if ( j < 0 ) {
              // last entry
              e1 = (MergeEntry)v1[v1.Count-1];
              MergeEntry e = new MergeEntry( e2._dstOffset + used2, fileNum2-1,
                e1._srcOffset+e1._length, e2._length );
              rslt.Add( e );
              used2 += e._length;
              break;
            } else {
              // merge with an existing entry
              e1 = (MergeEntry)v1[j];
              MergeEntry e = e1.Merge( e2, used2, j==v1.Count-1 );
              // A null result means v1 has moved past the copied range, so e2 is fully covered.
              if ( e == null ) break; // no more links
              rslt.Add( e );
              used2 += e._length;
            }
          }
        }
      }
      _verifyMergeEntries( rslt );
      return rslt;
    }
    
    /// <summary>
    /// Entries must tile the output from 0 with no gap or overlap; any mismatch throws.
    /// </summary>
    static void _verifyMergeEntries( VallaraArrayList v ) {
      int off = 0;
      for ( int i=0; i<v.Count; i++ ) {
        MergeEntry m = (MergeEntry)v[i];
        if ( m._dstOffset != off ) throw new VallaraException(
          "bad merge entry: i="+i+", expected dstOffset="+off+", got "+m._dstOffset );
        off += m._length;
      }
    }

    /** Extract Merge entries from the given "diff" file */
    static VallaraArrayList _getMergeEntries( string fileName, int i ) {
      using ( FileStream fis = File.OpenRead( fileName ) ) {
        Reader reader = new Reader( null, fis, null );
        return reader.GetMergeEntries( i-1 ); // prev merge number is the "file num" for the previous '.diff' file
      }
    }
    
    public class MergeEntry : VallaraObject
    {
      internal MergeEntry( long dstOffset, int srcFileNum, long srcOffset, int length ) {
        _dstOffset = dstOffset; _srcFileNum = srcFileNum; _srcOffset = srcOffset; _length = length;
      }
      /// <summary>
      /// The result is 0 when offset lies in [_dstOffset, _dstOffset+_length), 1 when the entry
      /// starts after offset, and -1 when it ends at or before offset.
      /// </summary>
      public int CompareDstOffset( long offset ) {
        if ( _dstOffset > offset ) return 1;
        else if ( (_dstOffset + _length) <= offset ) return -1;
        return 0;
      }
      /// <summary>
      /// This entry covers output [ostart1,oend1) of the previous stage. entry2 asks for
      /// [ostart2,oend2) of that output, after skipping used2 bytes. The result is the overlap,
      /// placed at entry2's output position plus used2.
      /// </summary>
      public MergeEntry Merge( MergeEntry entry2, int used2, bool atEnd ) {
        long ostart1 = _dstOffset;
        long oend1 = _dstOffset + _length;
        long ostart2 = entry2._srcOffset + used2;
        long oend2 = entry2._srcOffset + entry2._length;
        
        if ( oend1 <= ostart2 || oend2 <= ostart1 ) return null; // no intersection
        
        // rel1 trims the front and rel2 the back. For example, this entry covers 100..150 taken
        // from source offset 500, and entry2 copies 120..130 with used2 0. Then rel1 is 20 and
        // rel2 is 20, giving 10 bytes from offset 520.
        long rel1 = (ostart1 < ostart2) ? (ostart2 - ostart1) : 0;
        long rel2 = (oend1 > oend2) ? (oend1-oend2) : 0;
        
        long destOffset = entry2._dstOffset + used2;
        int fileNum = _srcFileNum;
        long srcOffset = _srcOffset + rel1;
        // For the last entry of v1, the length is whatever remains of entry2, even beyond this
        // entry's end.
        int length = (int)(atEnd ? (entry2._length - used2) : (_length - (rel1+rel2)));
        VallaraCore.Assert( length > 0 );
        return new MergeEntry( destOffset, fileNum, srcOffset, length );
      }

      internal long _dstOffset;
      internal int _srcFileNum; // which .diff file
      internal long _srcOffset;
      internal int _length;
    }
    
    // These commands mimic the layout of the GDIFF "Generic Diff" file format.
    // (see 'Generic Diff Format Specification' Randal C. Burns & Darrell D.E. Long
    // IEEE TCSS Starfield Technical conference, Mar 1997)
    
    private const int MAGIC = unchecked((int)0xD1FFD1FF);
    private const byte VERSION = 4; // GDIFF version 4
    /// <summary>
    /// The Reader loops also stop at end of stream if this opcode is absent.
    /// </summary>
    private const int EOF = 0; // end-of-file instruction

    private const int DATA_DIRECT_MAX = 246; // operation 1 - 246 is followed by that number of bytes of data (from 1 to 246 bytes)
    private const int DATA_S = 247;  // data with a 2-byte length
    private const int DATA_I = 248; // data with 4-byte length
    private const int COPY_S_B = 249; // copy block, src far, small offset, 1-byte length
    private const int COPY_S_S = 250; // copy block, src far, small offset, 2-byte length
    private const int COPY_S_I = 251; // copy block, src far, small offset, 4-byte length
    private const int COPY_I_B = 252; // copy block, src far, int offset, 1-byte length
    private const int COPY_I_S = 253; // copy block, src far, int offset, 2-byte length
    private const int COPY_I_I = 254; // copy block, src far, int offset, 4-byte length
    private const int COPY_L_I = 255; // copy block, src far, long offset, 4-byte length
  }
}
