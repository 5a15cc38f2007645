namespace Valdera.Kernel.Cryptography
{
	using System.Security.Cryptography;

	/// <summary>
	/// Rijndael (AES, 256-bit key, CBC, PKCS7 padding) with the key and IV derived from a pass
	/// phrase and a seed (PBKDF2). The same pass phrase and seed give the same encryptor, so the
	/// seed is stored beside the data. A null pass phrase stands for the empty one.
	/// </summary>
	public sealed class VallaraRijndael
	{
		private const int SeedLength = 16;
		private const int Iterations = 1000;

		private readonly byte[] _seed;
		private readonly byte[] _key;
		private readonly byte[] _iv;

		/// <param name="seed">null makes a new random seed</param>
		public VallaraRijndael(byte[] seed, string key)
		{
			if (seed == null)
			{
				seed = new byte[SeedLength];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
					rng.GetBytes(seed);
			}
			_seed = seed;
			using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key ?? "", seed, Iterations))
			{
				_key = derive.GetBytes(32);
				_iv = derive.GetBytes(16);
			}
		}

		public byte[] Seed
		{
			get { return _seed; }
		}

		public byte[] Encrypt(byte[] data)
		{
			using (Rijndael alg = Rijndael.Create())
			using (ICryptoTransform t = alg.CreateEncryptor(_key, _iv))
				return t.TransformFinalBlock(data, 0, data.Length);
		}

		public byte[] Decrypt(byte[] data)
		{
			using (Rijndael alg = Rijndael.Create())
			using (ICryptoTransform t = alg.CreateDecryptor(_key, _iv))
				return t.TransformFinalBlock(data, 0, data.Length);
		}
	}
}
