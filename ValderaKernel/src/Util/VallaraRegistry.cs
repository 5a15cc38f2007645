/*
 * Reads and writes Windows registry values addressed by one path string, where the last backslash
 * separates the subkey from the value name, and exposes system, proxy and application information
 * built on those reads. GetObjectValue is the base lookup. The string, int and boolean readers
 * convert its result, and the property getters pass fixed machine or user paths to them. The ODBC
 * helpers register or remove a data source by writing its own key under ODBC.INI plus an entry in
 * the ODBC Data Sources list. They rewrap any failure in a VallaraException that names the data
 * source. Application name and path come from the running executable's file name, obtained through
 * a native call.
 */
using System;
using Microsoft.Win32;

using Valdera.Kernel.Threading;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Classe utilitaire permettant de manipuler les informations du
	/// Registre Windows.
	/// </summary>
	public static class VallaraRegistry
	{

		#region import
		/// <summary>
		/// Used by ApplicationFileName and ApplicationPath; passing 0 as the module handle asks for
		/// the path of the current process's executable.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("KERNEL32", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern int GetModuleFileName(
			int hInst, System.Text.StringBuilder sbuf, int capacity);
		#endregion




		#region Constantes
		private const string _ECOMMERCE_EXE_KEY = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
		private const string _SERVER_ZIP_KEY = @"Software\Microsoft\Windows\CurrentVersion\App Paths\Sage E-Commerce Server.zip";

		public const string MsSqlOdbcDriverName = "SQL Server";
		public const string MsAccessOdbcDriverName = "Microsoft Access Driver (*.mdb)";
		public const string JdbcOdbcDriverName = "com.ms.jdbc.odbc.JdbcOdbcDriver";
		#endregion


		#region Repertoires de base
		public static RegistryKey RootKey
		{
			get
			{
				return Registry.ClassesRoot;
			}
		}


		public static RegistryKey RegistryTimeZoneKey
		{
			get
			{
				// The NT path is tried first and the other path is the fallback; the result is
				// still null when neither exists, so callers must check it.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Time Zones");
				if (key == null)
					key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Time Zones");
				return key;
			}
		}


		#endregion


		#region Requêtes clés/valeurs


		public static object GetObjectValue(RegistryKey key, string valuePath, object def)
		{
			// For Software\Foo\Bar the subkey is Software\Foo and the value name is Bar; valuePath
			// must contain a backslash, since -1 here makes Substring throw.
			int iLastIndex = valuePath.LastIndexOf('\\');
			key = key.OpenSubKey(valuePath.Substring(0, iLastIndex));
			// A missing subkey returns def here, and a missing value returns def through
			// GetValue's default argument.
			if (key == null)
				return def;
			return key.GetValue(valuePath.Substring(iLastIndex + 1), def);
		}


		public static string GetStringValue(RegistryKey key, string valuePath, string def)
		{
			object val = GetObjectValue(key, valuePath, def);
			// The cast throws InvalidCastException when the stored value is not a string, for
			// example a DWORD.
			return (string)val;
		}

		public static void SetStringValue(RegistryKey key, string valuePath, string val)
		{
			int iLastIndex = valuePath.LastIndexOf('\\');
			// Opened writable; the subkey must already exist, because a null result makes the next
			// line throw NullReferenceException.
			RegistryKey subkey = key.OpenSubKey(valuePath.Substring(0, iLastIndex), true);
			subkey.SetValue(valuePath.Substring(iLastIndex + 1), val);
		}

		public static RegistryKey CreateKey(RegistryKey key, string valuePath)
		{
			return key.CreateSubKey(valuePath);
		}

		public static void RemoveSubTree(RegistryKey key, string subKey)
		{
			key.DeleteSubKeyTree(subKey);
		}

		public static string GetStringValue(RegistryKey key, string valuePath)
		{
			// Passing null as the default lets a missing subkey or value be detected and reported
			// with the key and path; a stored empty string is still returned.
			string str = GetStringValue(key, valuePath, null);
			if (str == null)
				throw new VallaraException("Registry key missing: " + key + @"\" + valuePath);
			return str;
		}


		public static int GetIntValue(RegistryKey key, string valuePath, int def)
		{
			// def is boxed as an int, so a missing value takes the int branch and returns def
			// unchanged.
			object oVal = GetObjectValue(key, valuePath, def);
			// A numeric string is parsed by VallaraInteger.Parse and a DWORD comes back as int;
			// any other type, such as a QWORD or binary value, reaches the throw below.
			if (oVal is string)
				return VallaraInteger.Parse((string)oVal);
			else if (oVal is int)
				return (Int32)oVal;
			throw new VallaraException("NIY");
		}

		/// <summary>
		/// Retourne une information de la base de registre de type booléen
		/// à l'endroit donné.
		/// </summary>
		/// <param name="def">Valeur par défaut.</param>
		public static bool GetBooleanValue(RegistryKey key, string valuePath, bool def)
		{
			// Any non-zero number counts as true, so a stored 2 or the string "1" both give true;
			// a missing value yields def through the 1/0 default.
			return (GetIntValue(key, valuePath, (def) ? 1 : 0) == 0) ? false : true;
		}
		#endregion


		#region Applications

		/// <summary>
		/// Retourne le nom physique du fichier de l'application en cours d'exécution.
		/// </summary>
		public static string ApplicationFileName
		{
			get
			{
				// The builder is sized to 1024 characters and its capacity is passed to the native
				// call, which fills it with the executable path.
				System.Text.StringBuilder sbuf = new System.Text.StringBuilder(1024);
				GetModuleFileName(0, sbuf, sbuf.Capacity);
				return sbuf.ToString();
			}
		}

		/// <summary>
		/// Retourne le nom de l'application (nom du fichier sans extension)
		/// de l'application en cours d'exécution.
		/// </summary>
		public static string ApplicationName
		{
			get
			{
				string path = ApplicationFileName;
				// For C:\App\shop.exe the last backslash leaves shop.exe, then the final four
				// characters are dropped, giving shop; this assumes a dot plus a three-letter
				// extension.
				int pos = path.LastIndexOf('\\');
				path = path.Substring(pos + 1); // on supprime le nom du répertoire
				path = path.Substring(0, path.Length - 4); // on supprime l'extension
				return path;
			}
		}

		/// <summary>
		/// Retourne le chemin physique de l'application en cours d'exécution.
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				System.Text.StringBuilder sbuf = new System.Text.StringBuilder(1024);
				GetModuleFileName(0, sbuf, sbuf.Capacity);
				string path = sbuf.ToString();
				// Rebuilds the file name as ApplicationName plus .exe and cuts that many
				// characters from the end, so C:\App\shop.exe yields C:\App\ with its trailing
				// backslash kept.
				string appName = ApplicationName + ".exe";
				path = path.Substring(0, path.Length - appName.Length);
				return path;
			}
		}



		#endregion



		#region Divers
		public static string CommonProgramsFolder
		{
			get
			{
				// Uses the overload without a default, so a missing value raises VallaraException
				// rather than returning an empty string.
				return GetStringValue(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\Common Programs");
			}
		}




		/// <summary>
		/// Retourne le répertoire racine du serveur WEB.
		/// </summary>
		public static string ServerWwwRootDir
		{
			get
			{
				// Also throws VallaraException when the PathWWWRoot value is absent.
				return GetStringValue(Registry.LocalMachine, @"Software\Microsoft\INetStp\PathWWWRoot");
			}
		}
		#endregion


		#region Système

		public static string OSName
		{
			get
			{
				// Only the two Windows platform IDs are mapped; every other platform throws.
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32NT:
						return "Windows NT";
					case PlatformID.Win32Windows:
						return "Windows";
					default:
						throw new VallaraException("unsupported OS: " + Environment.OSVersion.Platform);
				}
			}
		}

		public static string OSVersion
		{
			get
			{
				Version version = Environment.OSVersion.Version;
				// Only major and minor are kept, so 6.1.7601 gives "6.1".
				return version.Major + "." + version.Minor;
			}
		}


		/// <summary>
		/// Returns the names of the values stored directly under path, or VallaraString.EmptyArray
		/// when the key does not exist.
		/// </summary>
		private static string[] _subKeyNames(RegistryKey rootKey, string path)
		{
			RegistryKey key = rootKey.OpenSubKey(path);
			if (key == null)
				return VallaraString.EmptyArray;
			return key.GetValueNames();
		}

		/// <summary>
		/// Values come back in GetValueNames order, so index i matches the name that _subKeyNames
		/// returns at i if the key is unchanged between the two calls.
		/// </summary>
		private static string[] _subKeyValues(RegistryKey rootKey, string path)
		{
			RegistryKey key = rootKey.OpenSubKey(path);
			if (key == null)
				return VallaraString.EmptyArray;
			string[] names = key.GetValueNames();
			string[] values = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
				values[i] = "" + key.GetValue(names[i]);
			return values;
		}
		#endregion



		#region Windows uniquement

		private static string _osKeyName()
		{
			// OSName throws on non-Windows platforms, so every property built on this helper
			// throws there too.
			return (OSName.Equals("Windows NT") ? "Windows NT" : "Windows");
		}


		public static string OrganizationName
		{
			get
			{
				// Reads the value under the NT or the older Windows CurrentVersion key, depending
				// on the platform, and returns "" when it is absent.
				return GetStringValue(Registry.LocalMachine, @"Software\Microsoft\" + _osKeyName() + @"\CurrentVersion\RegisteredOrganization", "");
			}
		}

		public static string UserName
		{
			get
			{
				return GetStringValue(Registry.LocalMachine, @"Software\Microsoft\" + _osKeyName() + @"\CurrentVersion\RegisteredOwner", "");
			}
		}

		public static string ComputerName
		{
			get
			{
				return GetStringValue(Registry.LocalMachine, @"System\CurrentControlSet\Control\ComputerName\ComputerName\ComputerName", "");
			}
		}


		/// <summary>
		/// Retourne le répertoire principal de Windows.
		/// </summary>
		public static string SystemRoot
		{
			get
			{
				return GetStringValue(Registry.LocalMachine, @"Software\Microsoft\" + _osKeyName() + @"\CurrentVersion\SystemRoot", "");
			}
		}

		public static string[] OdbcDriverNames
		{
			get
			{
				return _subKeyNames(Registry.LocalMachine, @"Software\ODBC\ODBCINST.INI\ODBC Drivers");
			}
		}

		/// <summary>
		/// Reads the same key as OdbcDriverNames, so entries at the same index describe the same
		/// driver.
		/// </summary>
		public static string[] OdbcDriverValues
		{
			get
			{
				return _subKeyValues(Registry.LocalMachine, @"Software\ODBC\ODBCINST.INI\ODBC Drivers");
			}
		}


		public static string[] GetOdbcDataSourceNames(bool isSystemDataSource)
		{
			// The flag picks machine-wide sources under LocalMachine or per-user sources under
			// CurrentUser; the names are the value names in the ODBC Data Sources list.
			if (isSystemDataSource)
				return _subKeyNames(Registry.LocalMachine, @"Software\ODBC\ODBC.INI\ODBC Data Sources");
			return _subKeyNames(Registry.CurrentUser, @"Software\ODBC\ODBC.INI\ODBC Data Sources");
		}


		public static string[] GetOdbcDataSourceTypes(bool isSystemDataSource)
		{
			// Each value is the driver name recorded for a source, which is what the Create
			// methods write into that list.
			if (isSystemDataSource)
				return _subKeyValues(Registry.LocalMachine, @"Software\ODBC\ODBC.INI\ODBC Data Sources");
			return _subKeyValues(Registry.CurrentUser, @"Software\ODBC\ODBC.INI\ODBC Data Sources");
		}



		public static bool ProxyEnabled
		{
			get
			{
				// Read through GetIntValue, so either a DWORD or a numeric string works, and a
				// missing value means false.
				return GetBooleanValue(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ProxyEnable", false);
			}
		}

		public static string Proxy
		{
			get
			{
				return GetStringValue(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ProxyServer", "");
			}
		}


		public static bool MsAccessDataSourceExists(string dsName, bool isSystemDataSource)
		{
			string[] names = VallaraOdbc.GetDataSourceNames(dsName, MsAccessOdbcDriverName, isSystemDataSource);
			// Exactly one name returned by VallaraOdbc.GetDataSourceNames counts as existing; zero
			// or several matches both return false.
			return (names.Length == 1);
		}


		public static void CreateMsAccessDataSource(
			string dsName, string fileName, string uid, string pwd, bool isSystemDataSource)
		{
			try
			{
				// If the Access driver has no ODBCINST.INI entry, msInstKey is null and copying
				// its Driver value throws, which the catch rewraps.
				RegistryKey msInstKey = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\" + MsAccessOdbcDriverName);

				RegistryKey odbcKey = null;
				// CreateSubKey opens ODBC.INI for writing and creates it if needed, in the hive
				// chosen by isSystemDataSource.
				if (isSystemDataSource)
					odbcKey = Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI");
				else
					odbcKey = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI");
				RegistryKey dsKey = odbcKey.CreateSubKey(dsName);
				dsKey.SetValue("DBQ", fileName);
				dsKey.SetValue("Driver", msInstKey.GetValue("Driver"));
				dsKey.SetValue("DriverId", VallaraInteger.Box(25));
				dsKey.SetValue("FIL", "MS Access;");
				dsKey.SetValue("SafeTransactions", VallaraInteger.Box(0));
				dsKey.SetValue("UID", Sage.Common.Tools.Base.StringHelper.EmptyIfNull(uid));
				// UID is always written, as "" when uid is null, while PWD is written only when a
				// password is given.
				if (pwd != null)
					dsKey.SetValue("PWD", pwd);
				// The Jet engine settings go under the source's Engines\Jet subkey, which
				// DeleteMsAccessDataSource removes again.
				RegistryKey engKey = dsKey.CreateSubKey("Engines");
				RegistryKey jetKey = engKey.CreateSubKey("Jet");
				jetKey.SetValue("ImplicitCommitSync", "Yes");
				jetKey.SetValue("MaxBufferSize", VallaraInteger.Box(512));
				jetKey.SetValue("PageTimeout", VallaraInteger.Box(5));
				jetKey.SetValue("Threads", VallaraInteger.Box(3));
				jetKey.SetValue("UserCommitSync", "Yes");
				// Ferme les clés
				jetKey.Close();
				engKey.Close();
				dsKey.Close();
				// Listing the name here, with the driver name as its value, is what makes the
				// source appear in GetOdbcDataSourceNames and GetOdbcDataSourceTypes.
				RegistryKey cspKey = odbcKey.CreateSubKey("ODBC Data Sources");
				cspKey.SetValue(dsName, MsAccessOdbcDriverName);
				cspKey.Close();
				odbcKey.Close();
				msInstKey.Close();
			}
			catch (Exception e)
			{
				// Any registry error, such as lacking rights to write under LocalMachine, is
				// rewrapped with the inner exception and the data source name.
				throw new VallaraException(e, string.Format(VallaraSystemStrings.DataSourceCreateError, dsName));
			}
		}



		public static void DeleteMsAccessDataSource(string dsName, bool isSystemDataSource)
		{
			try
			{
				RegistryKey odbcKey = null;
				if (isSystemDataSource)
					odbcKey = Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI");
				else
					odbcKey = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI");
				// Keys are removed innermost first, Jet then Engines then the source key, because
				// DeleteSubKey fails on a key that still has subkeys.
				RegistryKey dsKey = odbcKey.CreateSubKey(dsName);
				RegistryKey engKey = dsKey.CreateSubKey("Engines");
				engKey.DeleteSubKey("Jet");
				engKey.Close();
				dsKey.DeleteSubKey("Engines");
				dsKey.Close();
				odbcKey.DeleteSubKey(dsName);
				RegistryKey cspKey = odbcKey.CreateSubKey("ODBC Data Sources");
				// DeleteValue throws when the name is not listed, and the catch turns that into
				// the delete error.
				cspKey.DeleteValue(dsName);
				cspKey.Close();
				odbcKey.Close();
			}
			catch (Exception e)
			{
				throw new VallaraException(e, string.Format(VallaraSystemStrings.DataSourceDeleteError, dsName));
			}
		}


		public static void CreateMsSqlDataSource(
			string dsName, string dbServer, string dbName,
			string uid, string pwd, bool isSystemDataSource)
		{
			try
			{
				RegistryKey msInstKey = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\" + MsSqlOdbcDriverName);
				RegistryKey odbcKey = null;
				if (isSystemDataSource)
					odbcKey = Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI");
				else
					odbcKey = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI");
				RegistryKey dsKey = odbcKey.CreateSubKey(dsName);
				// The SQL Server source stores the driver path, database, server and uid as
				// LastUser, with no Engines subkey.
				dsKey.SetValue("Driver", msInstKey.GetValue("Driver"));
				dsKey.SetValue("Database", dbName);
				dsKey.SetValue("Server", dbServer);
				dsKey.SetValue("LastUser", uid);
				dsKey.Close();
				RegistryKey cspKey = odbcKey.CreateSubKey("ODBC Data Sources");
				cspKey.SetValue(dsName, MsSqlOdbcDriverName);
				cspKey.Close();
				odbcKey.Close();
				msInstKey.Close();
			}
			catch (Exception e)
			{
				throw new VallaraException(e, string.Format(VallaraSystemStrings.DataSourceCreateError, dsName));
			}
		}


		public static void DeleteMsSqlDataSource(string dsName, bool isSystemDataSource)
		{
			try
			{
				RegistryKey odbcKey = null;
				if (isSystemDataSource)
					odbcKey = Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI");
				else
					odbcKey = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI");
				// This source has no subkeys, so its key is deleted directly before its list entry
				// is removed.
				odbcKey.DeleteSubKey(dsName);
				RegistryKey cspKey = odbcKey.CreateSubKey("ODBC Data Sources");
				cspKey.DeleteValue(dsName);
				cspKey.Close();
				odbcKey.Close();
			}
			catch (Exception e)
			{
				throw new VallaraException(e, string.Format(VallaraSystemStrings.DataSourceDeleteError, dsName));
			}
		}
		#endregion


		#region Quelques traitement adhoc

		/// <summary>
		/// Retourne la version maximale de l'acrobat reader installé sur la machine.
		/// S'il y en a plusieurs installés, on prend le plus haut numéro de version installé.
		/// </summary>
		public static Version GetAcroVersionSilent()
		{
			// Starting at 7.0 means the result never has a major below 7 when the registry key
			// exists; an entry replaces it only with a higher VersionMax, or an equal one with a
			// higher VersionMin.
			int maxMajor = 7;
			int minor = 0;

			// consulter la base de registre:
			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Adobe\Acrobat Reader");
			if (key != null)
			{
				string[] names = key.GetSubKeyNames();
				foreach (string keyName in names)
				{
					RegistryKey instKey = key.OpenSubKey(keyName + @"\Installer");
					if (instKey == null)
						continue;
					// The casts need DWORD values; a missing value reads as -1 and so can never
					// beat the starting 7.
					int versionMax = (int)instKey.GetValue("VersionMax", -1);
					int versionMin = (int)instKey.GetValue("VersionMin", -1);
					if (versionMax > maxMajor || (versionMax == maxMajor && versionMin > minor))
					{
						maxMajor = versionMax;
						minor = versionMin;
					}
				}

				// The minor number goes in the Build position, so VersionMax 9 and VersionMin 3
				// give 9.0.3, whose Minor is 0.
				return new Version(maxMajor, 0, minor);
			}
			else
			{
				return new Version(0, 0, 0);
			}
		}
		#endregion


	}
}
