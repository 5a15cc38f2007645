using System;
using System.Reflection;

namespace Eai.Shell.Kernel
{
	/// <summary>
	/// Versions of the running product, read from the version of the program's assembly (the entry
	/// assembly; this assembly when there is none).
	/// </summary>
	public static class EaiEnvironment
	{
		private static Version _version
		{
			get
			{
				Assembly assembly = Assembly.GetEntryAssembly();
				if (assembly == null)
					assembly = typeof(EaiEnvironment).Assembly;
				return assembly.GetName().Version;
			}
		}

		/// <summary>Version shown to the user: major.minor</summary>
		public static string ProductVersion
		{
			get { return _version.ToString(2); }
		}

		/// <summary>Internal version identifier sent with the transactions: the full version</summary>
		public static string InternalVersion
		{
			get { return _version.ToString(); }
		}
	}
}
