/*
 * Carries a login with an MD5 hex hash built from the login, the password, the creation time in
 * UTC milliseconds and a sequence seed. A receiver that knows the password can then check it.
 * Verify first rejects a stamp that is too far from the local clock, then recomputes the hash and
 * compares.
 */
namespace Valdera.Kernel.Security
{
	using System;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Cryptography;

	[Serializable]
	public class VallaraAuthenticationInfo
	{
		// MEMBERS
		private readonly string _login;
		private readonly long _gmtMillis;
		private readonly int _seed;
		private readonly string _hash;

		private static int _lastSeed = 0;

		// CONSTRUCTOR
		public VallaraAuthenticationInfo(string login, string password)
		{
			_login = login;
			// Subtracting the Unix epoch in .NET ticks and dividing by 10000 turns 100 ns ticks
			// into milliseconds since the epoch.
			_gmtMillis = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
			// Takes the next value of a process-wide counter, so successive instances get 1, 2, 3.
			_seed = _lastSeed = _lastSeed + 1;
			_hash = _computeHash(login, password, _gmtMillis, _seed);
		}

		// PUBLIC METHODS
		public string Login
		{
			get
			{
				return _login;
			}
		}

		public void Verify(string password, int slackMillis)
		{
			long diff = Math.Abs(_gmtMillis - ((DateTime.UtcNow.Ticks - 621355968000000000L) / 10000));
			// For example, with slackMillis 30000 a stamp 45000 ms old fails here before the hash
			// is checked.
			if (diff > slackMillis) throw new VallaraException("time verification failed: check time and timezone");

			string hash = _computeHash(_login, password, _gmtMillis, _seed);
			if (!hash.Equals(_hash)) throw new VallaraException("authentication failed");
		}

		// PRIVATE METHODS
		private static string _computeHash(string login, string password, long gmtMillis, int seed)
		{
			string tosign = login + "/" + password + "/" + gmtMillis + "/" + seed;
			return VallaraMD5.HexEncode(tosign);
		}
	}
}
