/*
 * Stores passwords as a seeded MD5 digest and checks candidates against it. EncryptPassword puts 8
 * seed bytes in front of the 16-byte digest of the seed's Base64 text followed by the password,
 * then Base64-encodes the 24 bytes. Matches reads the seed back out of a stored value and
 * recomputes the result. Domain describes the column as a 32-character string, which is the length
 * of Base64 for 24 bytes.
 */
namespace Valdera.Kernel.Core
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    using Valdera.Kernel.Cryptography;
    using Valdera.Kernel.Meta;
    
    public static class VallaraPassword
    {
		public static bool Matches(String password, String encryptedPassword)
		{
            // Convert.FromBase64String throws on malformed Base64. The first 8 decoded bytes are
            // the seed written by EncryptPassword.
            byte[] cryptoBytes = Convert.FromBase64String(encryptedPassword);
            byte[] seed = new byte[8];
            Array.Copy(cryptoBytes, seed, 8);

            String encrypted = EncryptPassword(seed, password);
            // Compares the full Base64 text, so both seed and digest must match.
            return (encrypted == encryptedPassword);
		}

        public static String EncryptPassword(String clearPassword)
        {
            byte[] seed = CreateRandomSeed();
            return EncryptPassword(seed, clearPassword);
        }

        public static String EncryptPassword(byte[] seed, String clearPassword)
        {
            VallaraCore.Assert(seed.Length == 8);
            byte[] cryptoBytes = new byte[24];
            Array.Copy(seed, cryptoBytes, 8);

            byte[] encryptedBytes = VallaraMD5.ComputeHash(Encoding.UTF8.GetBytes(Convert.ToBase64String(seed) + clearPassword));
            Array.Copy(encryptedBytes, 0, cryptoBytes, 8, 16);

             return Convert.ToBase64String(cryptoBytes);
        }

        public static byte[] CreateRandomSeed()
        {
            byte[] seed = new byte[8];
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
                rand.GetBytes(seed);
            return seed;
        }


        public readonly static Domain DefaultDomain = new Domain(false);
        public readonly static Domain NullableDefaultDomain = new Domain(true);

        #region Class Domain

        public sealed class Domain : VallaraString.Domain
		{
            internal Domain(bool isNullable)
		        : base("Password", 32, CmpEnum.CmpRaw, CharConstraintEnum.None, true, isNullable)
			{
			}
		}
		#endregion Class Domain
	}
}
