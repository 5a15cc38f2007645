using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Cryptography;
using Valdera.Kernel.Proxy;

namespace Valdera.Proxy.Main
{
	/// <summary>
	/// This is the part of <see cref="PrinoraRelay"/> that deals with object caching
	/// and other meta-repository concerns.
	/// </summary>
	public abstract class VallaraCacheProxy
	{
		/// <summary>
		/// Converts a clear password to its MD5 hash string.
		/// </summary>
		/// <param name="password">String representing the clear password to hash</param>
		/// <returns>String representing the MD5 hash string</returns>
		protected internal static string GetPasswordHash(string password)
		{
			return VallaraMD5.HexEncode(password);
		}
	}
}
