/*
 * Reads and writes named string settings in the appSettings section of the running program's own
 * configuration file. The constructor opens that file once and keeps its settings collection. Each
 * property is a get or set on one fixed key. Setters change only the in-memory configuration, and
 * nothing reaches disk until Write is called, so callers set the values they need and then call
 * Write once.
 */
#region

using System;
using System.Configuration;

#endregion

namespace DeclarationClient
{
	/// <summary>
	/// Summary description for EnvironnementConstantes.
	/// </summary>
	public class EnvironnementConstantes
	{	
		/// <summary>
		/// Kept for the object's lifetime because Write must save through this same instance for
		/// setter changes to be persisted.
		/// </summary>
		private Configuration _config;
		/// <summary>
		/// Live collection inside _config, so adding or updating an entry here changes what
		/// _config.Save writes.
		/// </summary>
		private KeyValueConfigurationCollection _appSettings;
		public EnvironnementConstantes()
		{
		    // ConfigurationUserLevel.None opens the executable's own .config file rather than any
		    // per-user file.
		    _config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			_appSettings = _config.AppSettings.Settings;

		}
		/// <summary>
		/// Every getter has the same shape: a missing key makes the indexer return null and reading
		/// .Value throws NullReferenceException, so a key must exist in the file or be set before
		/// it is read.
		/// </summary>
		public String NomProduit
		{
			get { return _appSettings["NomProduit"].Value; }
			set 
			{
				// The indexer cannot create entries, so an absent key is added, while an existing
				// one is overwritten in place to avoid a duplicate key.
				if(_appSettings["NomProduit"] == null)
					_appSettings.Add("NomProduit",value);
				else
					_appSettings["NomProduit"].Value = value;
			}
		}
		public String Login
		{
			get { return _appSettings["Login"].Value; }
			set 
			{
				if(_appSettings["Login"] == null)
					_appSettings.Add("Login",value);
				else
					_appSettings["Login"].Value = value;
			}
		}
		public String Pwd
		{
			get { return _appSettings["Pwd"].Value; }
			set 
			{
				if(_appSettings["Pwd"] == null)
					_appSettings.Add("Pwd",value);
				else
					_appSettings["Pwd"].Value = value;
			}
		}
		public String NumeroSerie
		{
			get { return _appSettings["NumeroSerie"].Value; }
			set 
			{
				if(_appSettings["NumeroSerie"] == null)
					_appSettings.Add("NumeroSerie",value);
				else
					_appSettings["NumeroSerie"].Value = value;
			}
		}
		public String CodeProduit
		{
			get { return _appSettings["CodeProduit"].Value; }
			set 
			{
				if(_appSettings["CodeProduit"] == null)
					_appSettings.Add("CodeProduit",value);
				else
					_appSettings["CodeProduit"].Value = value;
			}
		}
		public String VersionProduit
		{
			get { return _appSettings["VersionProduit"].Value; }
			set 
			{
				if(_appSettings["VersionProduit"] == null)
					_appSettings.Add("VersionProduit",value);
				else
					_appSettings["VersionProduit"].Value = value;
			}
		}
		public String Siret
		{
			get { return _appSettings["Siret"].Value; }
			set 
			{
				if(_appSettings["Siret"] == null)
					_appSettings.Add("Siret",value);
				else
					_appSettings["Siret"].Value = value;
			}
		}
		public String PeriodeDu
		{
			get { return _appSettings["PeriodeDu"].Value; }
			set 
			{
				if(_appSettings["PeriodeDu"] == null)
					_appSettings.Add("PeriodeDu",value);
				else
					_appSettings["PeriodeDu"].Value = value;
			}
		}
		public String PeriodeAu
		{
			get { return _appSettings["PeriodeAu"].Value; }
			set 
			{
				if(_appSettings["PeriodeAu"] == null)
					_appSettings.Add("PeriodeAu",value);
				else
					_appSettings["PeriodeAu"].Value = value;
			}
		}
		public String Societe
		{
			get { return _appSettings["Societe"].Value; }
			set 
			{
				if(_appSettings["Societe"] == null)
					_appSettings.Add("Societe",value);
				else
					_appSettings["Societe"].Value = value;
			}
		}
		/// <summary>
		/// Held as one raw string, and no splitting or format check is done here.
		/// </summary>
		public String Emails
		{
			get { return _appSettings["Emails"].Value; }
			set 
			{
				if(_appSettings["Emails"] == null)
					_appSettings.Add("Emails",value);
				else
					_appSettings["Emails"].Value = value;
			}
		}
		public String FactureIdentifSociete
		{
			get { return _appSettings["FactureIdentifSociete"].Value; }
			set 
			{
				if(_appSettings["FactureIdentifSociete"] == null)
					_appSettings.Add("FactureIdentifSociete",value);
				else
					_appSettings["FactureIdentifSociete"].Value = value;
			}
		}
		public String FactureNumero
		{
			get { return _appSettings["FactureNumero"].Value; }
			set 
			{
				if(_appSettings["FactureNumero"] == null)
					_appSettings.Add("FactureNumero",value);
				else
					_appSettings["FactureNumero"].Value = value;
			}
		}
		public String TypeFacture
		{
			get { return _appSettings["TypeFacture"].Value; }
			set 
			{
				if(_appSettings["TypeFacture"] == null)
					_appSettings.Add("TypeFacture",value);
				else
					_appSettings["TypeFacture"].Value = value;
			}
		}
		public String FactureLogin
		{
			get { return _appSettings["FactureLogin"].Value; }
			set 
			{
				if(_appSettings["FactureLogin"] == null)
					_appSettings.Add("FactureLogin",value);
				else
					_appSettings["FactureLogin"].Value = value;
			}
		}
		/// <summary>
		/// Stored as a single string like every other setting, with no parsing or validation in
		/// this class.
		/// </summary>
		public String GuidsFacture
		{
			get { return _appSettings["GuidsFacture"].Value; }
			set 
			{
				if(_appSettings["GuidsFacture"] == null)
					_appSettings.Add("GuidsFacture",value);
				else
					_appSettings["GuidsFacture"].Value = value;
			}
		}

		/// <summary>
		/// ConfigurationSaveMode.Minimal writes only values that differ from inherited
		/// configuration, and forceSaveAll true saves even if nothing is flagged as modified.
		/// </summary>
		public void Write()
		{
			_config.Save(ConfigurationSaveMode.Minimal, true);
		}
	}
}
