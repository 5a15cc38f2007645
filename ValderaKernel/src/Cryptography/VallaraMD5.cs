namespace Valdera.Kernel.Cryptography
{
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// The standard MD5 digest (unlike VallaraMD5Internal, which starts from its own state).
	/// Strings are hashed as their UTF-8 bytes.
	/// </summary>
	public static class VallaraMD5
	{
		public static byte[] ComputeHash(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return md5.ComputeHash(data);
		}

		/// <summary>
		/// The digest as 32 lowercase hexadecimal digits.
		/// </summary>
		public static string HexEncode(string s)
		{
			// Each byte is written as two lowercase hex digits, so a 16-byte digest gives 32
			// characters.
			byte[] hash = ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder buf = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				buf.Append(b.ToString("x2"));
			return buf.ToString();
		}
	}
}
