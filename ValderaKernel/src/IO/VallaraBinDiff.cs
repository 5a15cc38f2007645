/*
 * Computes binary differences between an old and a new file. The old file is cut into fixed
 * 256-byte blocks; each block's weak rolling checksum and CRC-based strong checksum are written to
 * a digest and hashed into a chained table. The new file is then scanned byte by byte: windows
 * whose checksums match a known block become back-references to it, and everything else becomes
 * literal data, both emitted through VallaraGDiff.Writer. ApplyDifferences rebuilds the new file
 * from the old one and the diff. On the same instance, a digest must first be generated with
 * memorize set, or loaded, before GenerateDifferences can run.
 */
using System;
using System.IO;
using Valdera.Kernel.Cryptography;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.IO
{
	public sealed class VallaraBinDiff
	{
		/// <summary>
		/// One digest entry: the block's number in the old file, its two checksums, and the next
		/// entry in the same hash bucket.
		/// </summary>
		class BlockInfo
		{
			internal int _index;
			internal int _rollingChecksum;
			internal int _strongChecksum;
			internal BlockInfo _next;

			internal BlockInfo(int index, int rollingChecksum, int strongChecksum)
			{
				_index = index;
				_rollingChecksum = rollingChecksum;
				_strongChecksum = strongChecksum;
			}
		}

		/// <summary>
		/// Command-line check that digests the first file and diffs the second against it. It
		/// rebuilds the second file under the name with ".test" appended, writes .digest and .gdiff
		/// files next to the inputs, and prints the milliseconds each phase took.
		/// </summary>
		public class Test
		{
			long _ms1, _ms2;
			
			internal void _monitor(string msg)
			{
				_ms2 = System.DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
				Console.WriteLine (msg + ": " + (_ms2-_ms1) + " ms");
				_ms1 = _ms2;
			}

			public static void Main(string[] args)
			{
				try
				{
					if (args.Length != 2)
						throw new VallaraException("bad usage: VallaraBinDiff.Test file1 file2");
					new Test()._run(args[0], args[1]);
				}
				catch (Exception x)
				{
					Console.Error.WriteLine (x.StackTrace);
				}
			}

			static string _digestFilename(string fname)
			{
				return fname + ".digest";
			}

			static string _diffFilename(string fname)
			{
				return fname + ".gdiff";
			}
			
			static string _testFilename(string fname)
			{
				return fname + ".test";
			}

			void _run(string file1, string file2)
			{
				VallaraBinDiff diff = new VallaraBinDiff();

				_ms1 = System.DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
				diff.GenerateDigest(file1, _digestFilename(file1), true);
				_monitor ("processing old file");

				diff.GenerateDifferences(file2, _diffFilename(file2));
				_monitor ("computing difference");

				VallaraBinDiff.ApplyDifferences (file1, _diffFilename(file2), _testFilename(file2));
				_monitor ("re-generating new file");		
			}
		}

		public VallaraBinDiff()
		{}

		void _initBlockInfos()
		{
			_blockInfos = new BlockInfo[TABLE_SIZE];
		}
		
		/// <summary>
		/// Weak checksum of a window: b is the byte sum, and a weights each byte by its distance
		/// from the window end. For bytes 1,2,3, b=6 and a=3*1+2*2+1*3=10, so the result is
		/// (10&lt;&lt;16)|6; only the low 16 bits of each part survive.
		/// </summary>
		private static int _newRollingChecksum (byte[] bytes, int offset, int len)
		{
			int a = 0, b = 0;
			for (int i = offset+len, j = offset; j < i; ++j)
			{
				int l = bytes[j];
				b += l;
				a += (i-j)*l;
			}
			return (a << 16) | (b&0xFFFF);
		}
		
		private static int _updateRollingChecksum (byte[] bytes, int offset, int len, int chk)
		{
			// Slides the window one byte right in constant time, where offset is already the new
			// start, c is the byte leaving and d the byte entering. With bytes 1,2,3,4 and len 3,
			// b=6+4-1=9 and a=10+9-3*1=16, equal to a fresh checksum of 2,3,4.
			int a = (chk >> 16)&0xFFFF, b = chk&0xFFFF;
			int c = bytes[offset-1];
			int d = bytes[offset+len-1];
			b += d - c;
			a += b - len*c;
			return (a << 16) | (b&0xFFFF);
		}

		int _strongChecksum (byte[] bytes, int offset, int len)
		{
			_crc32.Reset();
			_crc32.Update(bytes, offset, len);
			long val = _crc32.Value;
			// The shared _crc32 is reset first so earlier blocks don't carry over; the long value
			// is folded into an int by XORing its two halves.
			return (int)((val >> 32)^val);
		}

		static void _writeInt (Stream os, int val)
		{
			// Big-endian, most significant byte first, the same order _readInt reads back.
			os.WriteByte ((byte)(val >> 24));
			os.WriteByte ((byte)(val >> 16));
			os.WriteByte ((byte)(val >> 8));
			os.WriteByte ((byte)(val));
		}
		
		static int _readInt (Stream inStream)
		{
			int b1 = inStream.ReadByte()&0xFF;
			int b2 = inStream.ReadByte()&0xFF;
			int b3 = inStream.ReadByte()&0xFF;
			int b4 = inStream.ReadByte()&0xFF;
			
			return ((b1 << 24) | (b2 << 16) | (b3<< 8) | b4);
		}

		static int _tableIndex (int chk)
		{
			// Never negative: bit 31 of chk XOR its own sign extension is zero, so the modulo
			// always lands in 0..TABLE_SIZE-1.
			return ((chk >> 16)^chk) % TABLE_SIZE;
		}

		void _memorizeDigest (int blockIndex, int chk1, int chk2)
		{
			BlockInfo binfo = new BlockInfo(blockIndex, chk1, chk2);
			int index = _tableIndex (chk1);
			BlockInfo chain = _blockInfos[index];
			// New entries go to the head of the bucket, so later blocks with equal checksums are
			// found before earlier ones.
			_blockInfos[index] = binfo;
			if (chain != null)	binfo._next = chain;
		}

		public void GenerateDigest (Stream dataInput, Stream digestOutput, bool memorize)
		{
			if (memorize)
				_initBlockInfos();
			
			// Digest layout is the magic int followed by one (rolling, strong) pair per block, so
			// block n's pair starts at byte 4+8n.
			_writeInt (digestOutput, DIGEST_MAGIC);
			
			byte[] block = new byte[BLOCK_SIZE];
			int blockIndex = 0;
			// The loop stops at the first read that doesn't fill a whole block, so a trailing
			// partial block gets no digest entry.
			while (dataInput.Read (block, 0, block.Length) == block.Length)
			{
				int chk1 = _newRollingChecksum (block, 0, BLOCK_SIZE);
				int chk2 = _strongChecksum (block, 0, BLOCK_SIZE);
				_writeInt (digestOutput, chk1);
				_writeInt (digestOutput, chk2);
				
				if (memorize)
					_memorizeDigest (blockIndex, chk1, chk2);
				blockIndex++;
			}
		}
		
		public void GenerateDigest (string dataFilename, string digestFilename, bool memorize)
		{
			using (Stream dataInput = File.OpenRead(dataFilename))
				using (Stream digestOutput = File.Create(digestFilename))
				GenerateDigest (dataInput, digestOutput, memorize);
		}
		
		public void LoadDigest (Stream digestInput)
		{
			_initBlockInfos();

			int magic = _readInt (digestInput);
			if (magic != DIGEST_MAGIC)
				throw new VallaraException ("input is not a digest for binary diff");
			
			int blockIndex = 0;
			long maxpos = digestInput.Length;
			// Pairs are read until the stream's length, so the stream must support Length and
			// Position; block numbers follow the pair order.
			while (digestInput.Position < maxpos)
			{
				int chk1 = _readInt (digestInput);
				int chk2 = _readInt (digestInput);

				_memorizeDigest (blockIndex, chk1, chk2);
				blockIndex++;
			}
		}

		public void LoadDigest (string digestFilename)
		{
			using (Stream digestInput = File.OpenRead(digestFilename))
				LoadDigest (digestInput);
		}

		public void GenerateDifferences (Stream dataInput, Stream diffOutput)
		{
			if (_blockInfos == null)
				throw new VallaraException ("cannot generate diff: digest has not been loaded");
			
			VallaraGDiff.Writer gdiff = new VallaraGDiff.Writer (diffOutput);
			
			byte[] bytes = new byte[READ_SIZE];
			int max = 0, n;
			// The buffer is filled up to READ_SIZE before scanning begins.
			while (max < bytes.Length && (n = dataInput.Read(bytes, max, bytes.Length-max)) > 0)
				max += n;

			int checksum = _newRollingChecksum (bytes, 0, BLOCK_SIZE);
			int offset = 0;
			int writePos = 0;
			int writeLen = 0;
			int blockIndex = 0;
			int blockLen = 0;
			// Scanning continues while more than 512 bytes lie beyond offset, so the window and
			// the byte it slides onto stay inside the filled part of the buffer.
			while (offset+512 < max)
			{
				// COMPUTE BLOCK MATCH ////////////////////////////
				int matchBlock = -1;
				BlockInfo blocks = _blockInfos[_tableIndex(checksum)];
				if (blocks != null)
				{
					// COMPUTE STRONG CHECKSUM /////////////////////
					int chk2 = 0;
					while (blocks != null)
					{
						if (blocks._rollingChecksum == checksum)
						{
							// The strong checksum is computed lazily, at most once per position,
							// and only after a rolling checksum in the bucket matches.
							if (chk2 == 0)
								chk2 = _strongChecksum (bytes, offset, BLOCK_SIZE);
							
							if (blocks._strongChecksum == chk2)
								{ matchBlock = blocks._index; break; }
						}
						blocks = blocks._next;
					}
				}

				if (matchBlock == -1)
				{
					// NO MATCH ALONG CURRENT BLOCK
					// CLOSE CURRENT BLOCK BACK REFERENCE
					if (blockLen > 0)
					{
						// A block run is written as a byte offset and length: blockIndex 3 with
						// blockLen 2 gives offset 768 and length 512, and 1L makes the offset a
						// long.
						gdiff.WriteBlock (blockIndex*1L*BLOCK_SIZE, blockLen*BLOCK_SIZE);
						blockLen = 0;
					}
					
					// START COLLECTING NEW DATA FOR DATA RUN
					if (writeLen == 0)
					{
						writePos = offset;
					}
					writeLen++;
					offset++;
					// This byte joins the literal run, and the window slides by one.
					checksum = _updateRollingChecksum (bytes, offset, BLOCK_SIZE, checksum);
		
				}
				else
				{
					// MATCH : APPEND ACCUMULATED DATA RUN
					if (writeLen > 0)
					{
						gdiff.WriteData (bytes, writePos, writeLen);
						writeLen = 0;
					}

					// CLOSE CURRENT BLOCK RUN IF DISCONTIGUOUS OFFSET
					if (blockLen > 0 && matchBlock != blockIndex+blockLen)
					{
						gdiff.WriteBlock (blockIndex*1L*BLOCK_SIZE, blockLen*BLOCK_SIZE);
						blockLen = 0;
					}

					// START NEW BLOCK RUN
					if (blockLen == 0)
					{
						blockIndex = matchBlock;
					}
					blockLen++;

					offset += BLOCK_SIZE;
					checksum = _newRollingChecksum (bytes, offset, BLOCK_SIZE);					
				}

				// Pending literal bytes are written before the shift because writePos points into
				// the region about to be overwritten. The rolling checksum stays valid because the
				// bytes it covers move with the window.
				if (offset+512 >= READ_SIZE)
				{
					if (writeLen > 0)
					{
						gdiff.WriteData (bytes, writePos, writeLen);
						writeLen = 0;
					}

					// SHIFT BUFFER
					Buffer.BlockCopy (bytes, offset, bytes, 0, max-offset);
					max -= offset;
					int rlen;
					while (max < READ_SIZE && (rlen = dataInput.Read (bytes, max, READ_SIZE-max)) > 0)
						max += rlen;
					offset = 0;
				}
			}

			// CLOSE BLOCK RUN IF ANY
			if (blockLen > 0)
			{
				gdiff.WriteBlock (blockIndex*1L*BLOCK_SIZE, blockLen*BLOCK_SIZE);
				blockLen = 0;
			}
			
			// CLOSE DATA RUN IF ANY
			if (writeLen == 0)
				writePos = offset;
			// Whatever remains after offset is appended to the literal run, and WriteData is
			// called even when this leaves nothing pending.
			writeLen += max-offset;
			gdiff.WriteData (bytes, writePos, writeLen);
			gdiff.WriteEndOfFile ();
		}
		
		public void GenerateDifferences (string dataFilename, string diffFilename)
		{
			using (Stream dataInput = File.OpenRead(dataFilename))
				using (Stream diffOutput = File.Create(diffFilename))
				GenerateDifferences (dataInput, diffOutput);
		}
		
		public static void ApplyDifferences (string sourceFilename, Stream diffInput, Stream dataOutput)
		{
			using (FileStream sourceInput = File.OpenRead (sourceFilename))
				new VallaraGDiff.Reader (sourceInput, diffInput, dataOutput).Process();
		}
		
		public static void ApplyDifferences (string sourceFilename, string diffFilename, string outFilename)
		{
			using (Stream diffInput = File.OpenRead(diffFilename))
				using (Stream dataOutput = File.Create(outFilename))
				ApplyDifferences (sourceFilename, diffInput, dataOutput);
			}

		private const int TABLE_SIZE = 1 << 16;
		private const int BLOCK_SIZE = 256;
		private const int READ_SIZE = 8*1024;
		/// <summary>
		/// Header written first in every digest and checked by LoadDigest.
		/// </summary>
		private const int DIGEST_MAGIC = unchecked((int)0xDADA1916);
		/// <summary>
		/// Null until a digest is generated with memorize set or loaded; its buckets are indexed
		/// through _tableIndex.
		/// </summary>
		private BlockInfo[] _blockInfos;
		private VallaraCrc32 _crc32 = new VallaraCrc32();



	}
}
