/*
 * Gives write-only, non-seekable streams a common base: subclasses must still supply
 * Write(byte[],int,int) and Flush, which Stream leaves abstract, while Read, Seek, SetLength,
 * Length and Position throw VallaraException rather than NotSupportedException.
 */
using System.IO;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.IO
{
	/// <summary>
	/// Base class for write-only, non-seekable streams.
	/// </summary>
	public abstract class VallaraOutputStream : Stream
	{
    public VallaraOutputStream() {}
    public override bool CanRead { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override void SetLength ( long len ) { throw _invalidSeekAttempt(); }
    public override int Read( byte[] bytes, int offset, int len ) { throw _invalidReadAttempt(); }
    public override long Seek ( long pos, SeekOrigin origin ) { throw _invalidSeekAttempt(); }
    public override long Length { get { throw _invalidSeekAttempt(); } }
    public override long Position { get { throw _invalidSeekAttempt(); } set { throw _invalidSeekAttempt(); } }
    /// <summary>
    /// Copies the byte into the per-instance one-byte buffer and hands it to the subclass's array
    /// Write, so subclasses need implement only that overload.
    /// </summary>
    public void Write( byte bval ) { _singleByte[0] = bval; Write ( _singleByte, 0, 1 ); }
    
    private static VallaraException _invalidReadAttempt() { return new VallaraException("Invalid attempt to read to OutputStream"); }
    private static VallaraException _invalidSeekAttempt() { return new VallaraException("Invalid attempt to seek on OutputStream"); }
    
    readonly byte[] _singleByte = new byte[1];
  }
}
