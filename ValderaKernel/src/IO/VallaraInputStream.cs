using System.IO;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.IO
{
	/// <summary>
	/// Base class for read-only, non-seekable streams.
	/// </summary>
	public abstract class VallaraInputStream : Stream
  {
    /// <summary>
    /// Subclasses only supply Read. Write, SetLength, Seek, Length and Position throw VallaraException
    /// rather than NotSupportedException, so callers should check CanSeek and CanWrite first.
    /// </summary>
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override void Flush () {}
    public override void SetLength ( long len ) { throw _invalidWriteAttempt(); }
    public override void Write( byte[] bytes, int offset, int len ) { throw _invalidWriteAttempt(); }
    public override long Seek ( long pos, SeekOrigin origin ) { throw _invalidSeekAttempt(); }
    public override long Length { get { throw _invalidSeekAttempt(); } }
    public override long Position { get { throw _invalidSeekAttempt(); } set { throw _invalidSeekAttempt(); } }
    
    private static VallaraException _invalidWriteAttempt() { return new VallaraException("Invalid attempt to write to InputStream"); }
    private static VallaraException _invalidSeekAttempt() { return new VallaraException("Invalid attempt to seek on InputStream"); }
  }
}
