namespace Valdera.Kernel.Cryptography
{
	/// <summary>
	/// The CRC-32 of zip and PNG (polynomial 0xEDB88320, reflected, initial and final value
	/// 0xFFFFFFFF), computed in steps: Reset, then Update over successive blocks, then Value.
	/// </summary>
	public sealed class VallaraCrc32
	{
		private static readonly uint[] _table = _makeTable();
		private uint _crc;

		private static uint[] _makeTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		/// <summary>
		/// The checksum of the bytes given since the last Reset, between 0 and 0xFFFFFFFF.
		/// </summary>
		public long Value
		{
			get { return _crc; }
		}

		public void Reset()
		{
			_crc = 0;
		}

		public void Update(byte[] buffer, int offset, int count)
		{
			uint c = _crc ^ 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++)
				c = _table[(c ^ buffer[i]) & 0xFF] ^ (c >> 8);
			_crc = c ^ 0xFFFFFFFF;
		}
	}
}
