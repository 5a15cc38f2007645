using System;
using System.Data.Odbc;
using Microsoft.Win32;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Sql
{
	public static class VallaraOdbc
	{
		public static OdbcConnection OpenConnection(string dsn, string login, string password)
		{
			System.Text.StringBuilder cnx = new System.Text.StringBuilder();
			// Login and password are appended only when non-empty, so the DSN's stored credentials
			// apply otherwise.
			cnx.Append("Dsn=" + dsn);
			if(!string.IsNullOrEmpty(login))
				cnx.Append(";Uid=" + login);
			if(!string.IsNullOrEmpty(password))
				cnx.Append(";Pwd=" + password);
			OdbcConnection connection = new OdbcConnection();
			connection.ConnectionString = cnx.ToString();
			connection.Open();
			return connection;
		}

		public static bool DnsNameExist(string dnsName)
		{
			return DnsNameExist(dnsName, false);
		}

		public static bool DnsNameExist(string dnsName, bool systemDatasource)
		{
			try
			{
				// User DSNs are read from HKCU; when systemDatasource is true HKLM is used
				// instead.
				RegistryKey reg = Registry.CurrentUser.OpenSubKey("Software\\ODBC\\ODBC.INI");

				if (systemDatasource)
					reg = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBC.INI");

				// esc-5513
				if (reg == null)
					return false;

				RegistryKey dns = reg.OpenSubKey(dnsName);
				if (dns == null)
					return false;

				// The keys are closed only on success; on the false returns they are left to
				// finalization.
				dns.Close();
				reg.Close();
				return true;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>Return all datasource with a specific type.
		/// </summary>
		/// <param name="type">is the type of the datasource</param>
		/// <param name="isSystemDataSource">is the datasource is a system datasource</param>
		public static string[] GetDataSourceNames(string type, bool isSystemDataSource)
		{
			string[] sources = VallaraRegistry.GetOdbcDataSourceNames(isSystemDataSource);
			string[] types = VallaraRegistry.GetOdbcDataSourceTypes(isSystemDataSource);

			VallaraArrayList list = new VallaraArrayList();

			// Names and types are matched by index, so both registry lists must have the same
			// order and length; a null type or name matches everything.
			for (int i = 0; i < sources.Length; i++)
				if (type == null || types[i].Equals(type))
					list.Add(sources[i]);

			return VallaraString.Array(list);
		}

		/// <summary>Return all datasource with a specific name and type.
		/// </summary>
		/// <param name="type"> is the type of the datasource></param>
		/// <param name="isSystemDataSource"> is the datasource is a system datasource</param>
		public static string[] GetDataSourceNames(string name, string type, bool isSystemDataSource)
		{
			string[] sources = VallaraRegistry.GetOdbcDataSourceNames(isSystemDataSource);
			string[] types = VallaraRegistry.GetOdbcDataSourceTypes(isSystemDataSource);

			VallaraArrayList list = new VallaraArrayList();

			for (int i = 0; i < sources.Length; i++)
				if (name == null || sources[i].Equals(name))
					if (type == null || types[i].Equals(type))
						list.Add(sources[i]);

			return VallaraString.Array(list);
		}
    }
}
