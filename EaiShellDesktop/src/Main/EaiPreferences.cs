/*
 * Exposes the user's preferences and the application's window settings as static properties backed
 * by string key/value settings of the cache main manager's shared manager. Each getter hands its
 * key and default to EaiSettings, which returns the stored text or the default turned into text,
 * and the getter then parses the result. Each setter turns its value into invariant text and
 * stores it inside a transaction scope, creating the setting when the key is new. Nothing is kept
 * in memory, so every read calls GetSetting again.
 */
using System;
using System.Drawing;
using System.Globalization;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>
	/// The user's preferences, kept as settings (table EaiSetting) of the cache database.
	/// </summary>
	public static class EaiPreferences
	{
		public static string CommonFolder
		{
			get { return VallaraApplicationData.CommonFolder; }
		}

		/// <summary>True when this process holds the data layer itself (not through a proxy server).</summary>
		public static bool IsBizlog
		{
			get { return PrinoraCacheConfigContainer.DataAccessLayer == VallaraBaseObject.LayerEnum.Bizlog; }
		}

		/// <summary>
		/// For each boolean preference below, the default given to GetBool applies only while its
		/// key has never been stored; after any set, the stored text wins.
		/// </summary>
		public static bool ShowFormulaireTVAPDF { get { return EaiSettings.GetBool("ShowFormulaireTVAPDF", false); } set { EaiSettings.Set("ShowFormulaireTVAPDF", value); } }
		public static bool ManualySendDeclaration { get { return EaiSettings.GetBool("ManualySendDeclaration", false); } set { EaiSettings.Set("ManualySendDeclaration", value); } }
		public static bool ContratDsij { get { return EaiSettings.GetBool("ContratDsij", false); } set { EaiSettings.Set("ContratDsij", value); } }
		public static bool ConfirmDeleteRecord { get { return EaiSettings.GetBool("ConfirmDeleteRecord", true); } set { EaiSettings.Set("ConfirmDeleteRecord", value); } }
		public static bool WaitDeclarationFinalStatus { get { return EaiSettings.GetBool("WaitDeclarationFinalStatus", true); } set { EaiSettings.Set("WaitDeclarationFinalStatus", value); } }
		public static bool UpdateDeclarationOnBegin { get { return EaiSettings.GetBool("UpdateDeclarationOnBegin", true); } set { EaiSettings.Set("UpdateDeclarationOnBegin", value); } }
		public static bool StopVignette { get { return EaiSettings.GetBool("StopVignette", false); } set { EaiSettings.Set("StopVignette", value); } }
		public static bool DeclarationPagePurgerAuto { get { return EaiSettings.GetBool("DeclarationPagePurgerAuto", false); } set { EaiSettings.Set("DeclarationPagePurgerAuto", value); } }
		public static bool DeclarationPageDelAllElt { get { return EaiSettings.GetBool("DeclarationPageDelAllElt", false); } set { EaiSettings.Set("DeclarationPageDelAllElt", value); } }

		/// <summary>Interval of the declaration status polling, in milliseconds.</summary>
		public static int TimerDeclarationStatusRefresh { get { return EaiSettings.GetInt("TimerDeclarationStatusRefresh", 30000); } set { EaiSettings.Set("TimerDeclarationStatusRefresh", value); } }
	}

	/// <summary>
	/// Window and dialog settings of the application, kept like the preferences.
	/// </summary>
	public static class EaiApplicationSettings
	{
		public static Size AddresseeStatusSize
		{
			get
			{
				// The size is stored as "width;height" in invariant digits, so the default
				// "800;500" parses to Size(800, 500); a stored text without a semicolon makes
				// wh[1] throw.
				string[] wh = EaiSettings.Get("AddresseeStatusSize", "800;500").Split(';');
				return new Size(int.Parse(wh[0], CultureInfo.InvariantCulture), int.Parse(wh[1], CultureInfo.InvariantCulture));
			}
			set { EaiSettings.Set("AddresseeStatusSize", value.Width.ToString(CultureInfo.InvariantCulture) + ";" + value.Height.ToString(CultureInfo.InvariantCulture)); }
		}

		/// <summary>Whether the notification e-mail dialog keeps the address for all declarations by default.</summary>
		public static bool PersistentEmails { get { return EaiSettings.GetBool("PersistentEmails", false); } set { EaiSettings.Set("PersistentEmails", value); } }
	}

	/// <summary>
	/// Reads and writes the settings of the shared manager (key and value, table EaiSetting).
	/// </summary>
	internal static class EaiSettings
	{
		public static string Get(string key, string def)
		{
			EaiSetting setting = EaiCacheContainer.MainManager.SharedManager.GetSetting(key);
			return setting == null ? def : setting.SettingValue;
		}

		public static bool GetBool(string key, bool def)
		{
			// The default goes in as bool.ToString ("True" or "False"), which bool.Parse reads
			// back, so default and stored values share one path.
			return bool.Parse(Get(key, def.ToString()));
		}

		public static int GetInt(string key, int def)
		{
			// With the polling default, 30000 becomes "30000" and parses back to 30000 under the
			// invariant culture.
			return int.Parse(Get(key, def.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		}

		public static void Set(string key, object value)
		{
			IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(EaiCacheContainer.MainManager))
			{
				EaiSetting setting = shared.GetSetting(key);
				// The first write of a key creates and keys a new setting; later writes find it
				// and only replace its value.
				if (setting == null)
				{
					setting = shared.CreateSetting();
					setting.Key = key;
				}
				// Invariant conversion gives "True"/"False" for booleans and plain digits for
				// integers, the forms that GetBool and GetInt parse.
				setting.SettingValue = Convert.ToString(value, CultureInfo.InvariantCulture);
				scope.Commit();
			}
		}
	}
}
