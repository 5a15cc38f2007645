/*
 * Computes an MD5-style digest in managed code, with the running state starting from the fixed
 * words set in Md5State. _update feeds bytes into Md5State's 64-byte buffer and runs _transform on
 * each complete block. _final pads and finishes a copy of the state, and _encode turns the four
 * chaining words into 16 digest bytes. Callers use either the one-shot HexEncode or, on an
 * instance, any number of Update calls followed by AsHex. Because padding is applied to a copy,
 * AsHex can be followed by further Update calls.
 */
namespace Valdera.Kernel.Cryptography
{
	using System;
	using System.Text;
	using System.Security.Cryptography;

	using Valdera.Kernel.Core;

	/// <summary>
	/// This class offers an MD5-style hash implementation independent from the framework, using its own initial state.
	/// </summary>
	#pragma warning disable 3009 // CLS compliance
	public sealed class VallaraMD5Internal
	{
		#region Class Md5State
		/// <summary>
		/// Mutable hashing context. _state holds the four chaining words, _count holds the message
		/// length in bits split across two ints (low half first), and _buffer holds the bytes of a
		/// block not yet complete.
		/// </summary>
		class Md5State
		{
			internal int[] _state;
			internal int[] _count;
			internal byte[] _buffer;

			internal Md5State()
			{	
				_buffer = new byte[64];
				_count = new int[2];
				_state = new int[4];
				
				_state[0] = unchecked((int) 0xEF5B4DA5L);
				_state[1] = unchecked((int) 0x903ADCFEL);
				_state[2] = unchecked((int) 0x67892301L);
				_state[3] = unchecked((int) 0x12C8B476L);
				_count[0] = _count[1] = 0;
			}

            /// <summary>
            /// Copies all three arrays so that _final can pad and finish a copy without disturbing
            /// the context that later updates extend.
            /// </summary>
            public Md5State(Md5State from) : this()
            {
                for (int i = 0; i < _buffer.Length; i++)
                    _buffer[i] = from._buffer[i];

                for (int i = 0; i < _state.Length; i++)
                    _state[i] = from._state[i];

                for (int i=0;i<_count.Length;i++)
                    _count[i] = from._count[i];
            }
		
		}
		#endregion Class Md5State
		

		#region Methods
		void _init()
		{
			_state = new Md5State();
			// _finals caches the finished state, and null means it must be recomputed.
			_finals = null;
		}

		VallaraMD5Internal()
		{
			_init();
		}

		static int _rotateLeft(int x, int n)
		{
			// The uint cast makes the right shift logical, so the bits rotated in from the top are
			// not sign-extended.
			return (x << n) | (int) ((uint) x >> (32 - n));
		}

		static int _uadd(int a, int b)
		{
			// Adds in 64 bits and masks to 32, giving addition modulo 2^32 whether or not the code
			// runs in a checked context.
			long aa = a & 0xFFFFFFFFL;
			long bb = b & 0xFFFFFFFFL;
			aa += bb;
			return (int) (aa & 0xFFFFFFFFL);
		}

		static int _uadd(int a, int b, int c)
		{
			return _uadd(_uadd(a, b), c);
		}

		static int _uadd(int a, int b, int c, int d)
		{
			return _uadd(_uadd(a, b, c), d);
		}

		/// <summary>
		/// _ff, _gg, _hh and _ii are the four round steps. Each one adds a boolean mix of b, c and
		/// d, plus the message word and constant, to a. It then rotates the sum left by s and adds
		/// b.
		/// </summary>
		static int _ff (int a, int b, int c, int d, int x, int s, int ac)
		{
			a = _uadd (a, (b & c) | (~b & d), x, ac);
			return _uadd(_rotateLeft(a, s), b);
		}

		static int _gg (int a, int b, int c, int d, int x, int s, int ac)
		{
			a = _uadd(a, ((b & d) | (c & ~d)), x, ac);
			return _uadd(_rotateLeft(a, s), b);
		}

		static int _hh (int a, int b, int c, int d, int x, int s, int ac)
		{
			a = _uadd(a, (b ^ c ^ d), x, ac);
			return _uadd(_rotateLeft(a, s), b);
		}

		static int _ii (int a, int b, int c, int d, int x, int s, int ac)
		{
			a = _uadd(a, (c ^ ( b | ~d)), x, ac);
			return _uadd(_rotateLeft(a, s), b);
		}
			
		/// <summary>
		/// Reads len bytes starting at shift as little-endian 32-bit words. The output always has
		/// 16 slots, so len may be at most 64.
		/// </summary>
		static int[] _decode(byte[] buffer, int len, int shift)
		{
			int[] output = new int[16];
			int i, j;

			i = j = 0;
			for (;j < len;i++, j += 4) 
			{
				output[i] = (buffer[j + shift] & 0xff) | 
							((buffer[j + 1 + shift] & 0xff) << 8) |
							((buffer[j + 2 + shift] & 0xff) << 16) |
							((buffer[j + 3 + shift] & 0xff) << 24);
			}
			return output;
		}

		private static void _transform (Md5State state, byte[] buffer, int shift)
		{
			int a = state._state[0];
			int b = state._state[1];
			int c = state._state[2];
			int d = state._state[3];

			// Mixes the 64-byte block at offset shift into copies of the chaining words through
			// four rounds of 16 steps.
			int[] x = _decode(buffer, 64, shift);
			
			// Round 1.
			a = _ff (a, b, c, d, x[ 0],  7, unchecked((int) 0xd76aa478L)); /* 1 */
			d = _ff (d, a, b, c, x[ 1], 12, unchecked((int) 0xe8c7b756L)); /* 2 */
			c = _ff (c, d, a, b, x[ 2], 17, unchecked((int) 0x242070dbL)); /* 3 */
			b = _ff (b, c, d, a, x[ 3], 22, unchecked((int) 0xc1bdceeeL)); /* 4 */
			a = _ff (a, b, c, d, x[ 4],  7, unchecked((int) 0xf57c0fafL)); /* 5 */
			d = _ff (d, a, b, c, x[ 5], 12, unchecked((int) 0x4787c62aL)); /* 6 */
			c = _ff (c, d, a, b, x[ 6], 17, unchecked((int) 0xa8304613L)); /* 7 */
			b = _ff (b, c, d, a, x[ 7], 22, unchecked((int) 0xfd469501L)); /* 8 */
			a = _ff (a, b, c, d, x[ 8],  7, unchecked((int) 0x698098d8L)); /* 9 */
			d = _ff (d, a, b, c, x[ 9], 12, unchecked((int) 0x8b44f7afL)); /* 10 */
			c = _ff (c, d, a, b, x[10], 17, unchecked((int) 0xffff5bb1L)); /* 11 */
			b = _ff (b, c, d, a, x[11], 22, unchecked((int) 0x895cd7beL)); /* 12 */
			a = _ff (a, b, c, d, x[12],  7, unchecked((int) 0x6b901122L)); /* 13 */
			d = _ff (d, a, b, c, x[13], 12, unchecked((int) 0xfd987193L)); /* 14 */
			c = _ff (c, d, a, b, x[14], 17, unchecked((int) 0xa679438eL)); /* 15 */
			b = _ff (b, c, d, a, x[15], 22, unchecked((int) 0x49b40821L)); /* 16 */
			
			// Round 2.
			a = _gg (a, b, c, d, x[ 1],  5, unchecked((int) 0xf61e2562L)); /* 17 */
			d = _gg (d, a, b, c, x[ 6],  9, unchecked((int) 0xc040b340L)); /* 18 */
			c = _gg (c, d, a, b, x[11], 14, unchecked((int) 0x265e5a51L)); /* 19 */
			b = _gg (b, c, d, a, x[ 0], 20, unchecked((int) 0xe9b6c7aaL)); /* 20 */
			a = _gg (a, b, c, d, x[ 5],  5, unchecked((int) 0xd62f105dL)); /* 21 */
			d = _gg (d, a, b, c, x[10],  9, unchecked((int) 0x02441453L)); /* 22 */
			c = _gg (c, d, a, b, x[15], 14, unchecked((int) 0xd8a1e681L)); /* 23 */
			b = _gg (b, c, d, a, x[ 4], 20, unchecked((int) 0xe7d3fbc8L)); /* 24 */
			a = _gg (a, b, c, d, x[ 9],  5, unchecked((int) 0x21e1cde6L)); /* 25 */
			d = _gg (d, a, b, c, x[14],  9, unchecked((int) 0xc33707d6L)); /* 26 */
			c = _gg (c, d, a, b, x[ 3], 14, unchecked((int) 0xf4d50d87L)); /* 27 */
			b = _gg (b, c, d, a, x[ 8], 20, unchecked((int) 0x455a14edL)); /* 28 */
			a = _gg (a, b, c, d, x[13],  5, unchecked((int) 0xa9e3e905L)); /* 29 */
			d = _gg (d, a, b, c, x[ 2],  9, unchecked((int) 0xfcefa3f8L)); /* 30 */
			c = _gg (c, d, a, b, x[ 7], 14, unchecked((int) 0x676f02d9L)); /* 31 */
			b = _gg (b, c, d, a, x[12], 20, unchecked((int) 0x8d2a4c8aL)); /* 32 */
			
			// Round 3.
			a = _hh (a, b, c, d, x[ 5],  4, unchecked((int) 0xfffa3942L)); /* 33 */
			d = _hh (d, a, b, c, x[ 8], 11, unchecked((int) 0x8771f681L)); /* 34 */
			c = _hh (c, d, a, b, x[11], 16, unchecked((int) 0x6d9d6122L)); /* 35 */
			b = _hh (b, c, d, a, x[14], 23, unchecked((int) 0xfde5380cL)); /* 36 */
			a = _hh (a, b, c, d, x[ 1],  4, unchecked((int) 0xa4beea44L)); /* 37 */
			d = _hh (d, a, b, c, x[ 4], 11, unchecked((int) 0x4bdecfa9L)); /* 38 */
			c = _hh (c, d, a, b, x[ 7], 16, unchecked((int) 0xf6bb4b60L)); /* 39 */
			b = _hh (b, c, d, a, x[10], 23, unchecked((int) 0xbebfbc70L)); /* 40 */
			a = _hh (a, b, c, d, x[13],  4, unchecked((int) 0x289b7ec6L)); /* 41 */
			d = _hh (d, a, b, c, x[ 0], 11, unchecked((int) 0xeaa127faL)); /* 42 */
			c = _hh (c, d, a, b, x[ 3], 16, unchecked((int) 0xd4ef3085L)); /* 43 */
			b = _hh (b, c, d, a, x[ 6], 23, unchecked((int) 0x04881d05L)); /* 44 */
			a = _hh (a, b, c, d, x[ 9],  4, unchecked((int) 0xd9d4d039L)); /* 45 */
			d = _hh (d, a, b, c, x[12], 11, unchecked((int) 0xe6db99e5L)); /* 46 */
			c = _hh (c, d, a, b, x[15], 16, unchecked((int) 0x1fa27cf8L)); /* 47 */
			b = _hh (b, c, d, a, x[ 2], 23, unchecked((int) 0xc4ac5665L)); /* 48 */
			
			// Round 4.
			a = _ii (a, b, c, d, x[ 0],  6, unchecked((int) 0xf4292244L)); /* 49 */
			d = _ii (d, a, b, c, x[ 7], 10, unchecked((int) 0x432aff97L)); /* 50 */
			c = _ii (c, d, a, b, x[14], 15, unchecked((int) 0xab9423a7L)); /* 51 */
			b = _ii (b, c, d, a, x[ 5], 21, unchecked((int) 0xfc93a039L)); /* 52 */
			a = _ii (a, b, c, d, x[12],  6, unchecked((int) 0x655b59c3L)); /* 53 */
			d = _ii (d, a, b, c, x[ 3], 10, unchecked((int) 0x8f0ccc92L)); /* 54 */
			c = _ii (c, d, a, b, x[10], 15, unchecked((int) 0xffeff47dL)); /* 55 */
			b = _ii (b, c, d, a, x[ 1], 21, unchecked((int) 0x85845dd1L)); /* 56 */
			a = _ii (a, b, c, d, x[ 8],  6, unchecked((int) 0x6fa87e4fL)); /* 57 */
			d = _ii (d, a, b, c, x[15], 10, unchecked((int) 0xfe2ce6e0L)); /* 58 */
			c = _ii (c, d, a, b, x[ 6], 15, unchecked((int) 0xa3014314L)); /* 59 */
			b = _ii (b, c, d, a, x[13], 21, unchecked((int) 0x4e0811a1L)); /* 60 */
			a = _ii (a, b, c, d, x[ 4],  6, unchecked((int) 0xf7537e82L)); /* 61 */
			d = _ii (d, a, b, c, x[11], 10, unchecked((int) 0xbd3af235L)); /* 62 */
			c = _ii (c, d, a, b, x[ 2], 15, unchecked((int) 0x2ad7d2bbL)); /* 63 */
			b = _ii (b, c, d, a, x[ 9], 21, unchecked((int) 0xeb86d391L)); /* 64 */

			// The block result is added onto the incoming chaining words rather than replacing
			// them, with int addition wrapping modulo 2^32.
			state._state[0] += a;
			state._state[1] += b;
			state._state[2] += c;
			state._state[3] += d;
		}

		private void _update(Md5State stat, byte[] buffer, int offset, int length)
		{
			_finals = null;
			if (length - offset > buffer.Length)
				length = buffer.Length - offset;

			// index is the number of bytes already pending in the buffer: the bits counted so far
			// divided by 8, modulo 64.
			int index = (stat._count[0] >> 3) & 0x3f;
			if ((stat._count[0] += (length << 3)) < (length << 3))
				stat._count[1]++;
			// Adds length*8 to the low half of the bit count and the bits of length above 29 to
			// the high half, so lengths past 32 bits of bit count carry upward.
			stat._count[1] += length >> 29;

			int partLen = 64 - index;
			int i;
			// When the new data completes the pending block, the block is filled and transformed,
			// and then whole 64-byte blocks are transformed straight from the input. For example,
			// with 60 bytes pending and 10 new: 4 bytes finish the block, no full block follows,
			// and the other 6 start a new buffer.
			if (length >= partLen)
			{
				for (i = 0; i < partLen; i++)
					stat._buffer[i + index] = buffer[i + offset];
				_transform(stat, stat._buffer, 0);
				for (i = partLen; i + 63 < length; i += 64)
					_transform(stat, buffer, i);
				index = 0;
			}
			else
				i = 0;

			// Any leftover tail shorter than a block is stored after the pending bytes, to be
			// completed by a later update or by padding.
			if (i < length)
			{
				int start = i;
				for (; i < length; i++)
					stat._buffer[index + i - start] = buffer[i + offset];
			}
		}

		private void _update(byte[] buffer, int length)
		{
			_update(_state, buffer, 0, length);
		}

		private void _update(string s)
		{
			// Encoding.Default decides the bytes, so the digest of non-ASCII text depends on the
			// runtime's default encoding.
			byte[] bytes = Encoding.Default.GetBytes(s);
			_update(bytes, bytes.Length);
		}
		
		/// <summary>
		/// Writes each int as four little-endian bytes. len must be a multiple of 4 and no more
		/// than four times the input length.
		/// </summary>
		static byte[] _encode(int[] input, int len)
		{
			int i, j;
			byte[] output = new byte[len];

			i = j = 0;
			for (; j < len; i++, j += 4)
			{
				output[j] = (byte) (input[i] & 0xff);
				output[j + 1] = (byte) ((input[i] >> 8) & 0xff);                                                   
				output[j + 2] = (byte) ((input[i] >> 16) & 0xff);
				output[j + 3] = (byte) ((input[i] >> 24) & 0xff);
			}
			return output;
		}

		private byte[] _final()
		{
			if (_finals == null)
			{
				byte[] bits;
				int index, padLen;
				
				Md5State finalState = new Md5State(_state);
				// The length is captured before padding, so the padding bytes themselves are not
				// counted.
				bits = _encode(finalState._count, 8);
				
				index = (finalState._count[0] >> 3) & 0x3f;
				// Pads to 56 bytes modulo 64 so the 8-byte length closes the last block. With 10
				// bytes pending this gives 46 bytes of padding. With 60 pending it gives 60 bytes,
				// which spill into one extra block.
				padLen = (index < 56) ? (56 - index) : (120 - index);
				_update(finalState, _padding, 0, padLen);
				_update(finalState, bits, 0, 8);
				
				// The finished state stays cached until the next _update on this instance clears
				// it, so repeated AsHex calls reuse it.
				_finals = finalState;
			}

			return _encode(_finals._state, 16);
		}

		private static String _asHex(byte[] hash)
		{
			StringBuilder buf = new StringBuilder(hash.Length * 2);	
			for (int i = 0 ; i < hash.Length ; i++)
			{
				// Values below 0x10 get a leading 0 before the ToHexString text.
				if ((hash[i] & 0xff) < 0x10) 
					buf.Append("0");
				buf.Append(VallaraInteger.ToHexString(hash[i] & 0xff));
			}
			return buf.ToString();
        }

        #endregion Methods

		#region Static fields
		static byte[] _padding;
		#endregion
	
		#region Instance fields
		Md5State _state;
		Md5State _finals;
		#endregion Instance fields

		static VallaraMD5Internal ()
		{
			_padding = new byte [64];
			// Padding is a single 0x80 byte followed by zeros, and _final uses between 1 and 64
			// bytes of it.
			_padding [0] = 0x80;
		}

        public void Update(string s)
        {
            _update(s);
        }

        /// <summary>
        /// Finishes a padded copy of the state, so this instance can keep accepting Update calls
        /// afterwards.
        /// </summary>
        public string AsHex()
        {
            string res=_asHex(_final());

            return res;
        }

        public static string HexEncode(string s)
        {
            // A fresh context for each call, so separate calls share no state.
            VallaraMD5Internal ctx = new VallaraMD5Internal();

            ctx._update(s);

            string res=_asHex(ctx._final());

            return res;
        }
	}
	#pragma warning restore 3009
}
