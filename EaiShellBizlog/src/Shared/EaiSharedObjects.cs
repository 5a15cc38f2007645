/*
 * Defines the record classes behind the shared manager (event, setting, style sheet, login,
 * notification address and category option) and the password cipher the logins use. Each record
 * class has a nested Factory, built by the shared manager's factory, and its NewInstance is the
 * only way to build the record, because the constructors are private. Properties read and write
 * their values through the factory's property descriptors by calls on the base object. Login
 * passwords go through EaiPasswordCipher on the way in and out, and ModifyLogin and Update change
 * a stored record inside their own transaction scope.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Shared;

namespace Eai.Shell.Bizlog.Shared
{
	/// <summary>
	/// Event of the event log (table EaiEventLog).
	/// </summary>
	[Serializable]
	public sealed class EaiEventLogObject : VallaraBaseObject, EaiEventLog
	{
		/// <summary>
		/// Supplies new instances of the record. Its constructor is internal, so it is built by the
		/// shared manager's factory within this assembly.
		/// </summary>
		[Serializable]
		public sealed class Factory : EaiEventLogModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiEventLogObject), "EaiEventLog") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiEventLogObject(this, mainMng); }
		}

		private EaiEventLogObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// Explicit interface member: returns the base MainManager cast to IEaiMainManager, which
		/// throws when the manager is of another type.
		/// </summary>
		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		/// <summary>
		/// SBMId is the text id that the shared manager sets from a GUID and looks the event up by
		/// through the SecondaryKey index.
		/// </summary>
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }
		public EaiEventLogSeverityEnum Severity { get { return (EaiEventLogSeverityEnum)EnumPropertyValue(_f.SeverityProperty); } set { SetEnumPropertyValue(_f.SeverityProperty, value); } }
		public string CodeEvent { get { return StringPropertyValue(_f.CodeEventProperty); } set { SetStringPropertyValue(_f.CodeEventProperty, value); } }
		public string ItemIdentification { get { return StringPropertyValue(_f.ItemIdentificationProperty); } set { SetStringPropertyValue(_f.ItemIdentificationProperty, value); } }
		public string Service { get { return StringPropertyValue(_f.ServiceProperty); } set { SetStringPropertyValue(_f.ServiceProperty, value); } }
		public string Description { get { return StringPropertyValue(_f.DescriptionProperty); } set { SetStringPropertyValue(_f.DescriptionProperty, value); } }
		public VallaraDate CreationDate { get { return DatePropertyValue(_f.CreationDateProperty); } set { SetDatePropertyValue(_f.CreationDateProperty, value); } }
		public VallaraTime CreationTime { get { return TimePropertyValue(_f.CreationTimeProperty); } set { SetTimePropertyValue(_f.CreationTimeProperty, value); } }
		public bool IsArchive { get { return BooleanPropertyValue(_f.IsArchiveProperty); } set { SetBooleanPropertyValue(_f.IsArchiveProperty, value); } }
		public string SaveFolder { get { return StringPropertyValue(_f.SaveFolderProperty); } set { SetStringPropertyValue(_f.SaveFolderProperty, value); } }

		/// <summary>CreationDate and CreationTime joined.</summary>
		public System.DateTime CreationDateTime
		{
			// Joins date and time. A missing date gives DateTime.MinValue, and a missing time
			// gives midnight of the date. E.g. a time of 14:05:09 is added as a span of 14 h 5 min
			// 9 s; no milliseconds are kept.
			get
			{
				VallaraDate d = CreationDate;
				VallaraTime t = CreationTime;
				if (d == null)
					return System.DateTime.MinValue;
				System.DateTime day = new System.DateTime(d.Year, d.Month, d.Day);
				return t == null ? day : day.Add(new TimeSpan(t.Hour, t.Minute, t.Second));
			}
		}
	}

	/// <summary>
	/// Setting, a key and its value (table EaiSetting).
	/// </summary>
	[Serializable]
	public sealed class EaiSettingObject : VallaraBaseObject, EaiSetting
	{
		[Serializable]
		public sealed class Factory : EaiSettingModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiSettingObject), "EaiSetting") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiSettingObject(this, mainMng); }
		}

		private EaiSettingObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		/// <summary>
		/// Key is the value that GetSetting(string) looks up through the SecondaryKey index.
		/// </summary>
		public string Key { get { return StringPropertyValue(_f.KeyProperty); } set { SetStringPropertyValue(_f.KeyProperty, value); } }
		public string SettingValue { get { return StringPropertyValue(_f.SettingValueProperty); } set { SetStringPropertyValue(_f.SettingValueProperty, value); } }
	}

	/// <summary>
	/// Style sheet of a declaration type and its expiry (table EaiXslTransform).
	/// </summary>
	[Serializable]
	public sealed class EaiXslTransformObject : VallaraBaseObject, EaiXslTransform
	{
		[Serializable]
		public sealed class Factory : EaiXslTransformModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiXslTransformObject), "EaiXslTransform") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiXslTransformObject(this, mainMng); }
		}

		private EaiXslTransformObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		/// <summary>
		/// GetXslTransform looks the record up by this type, and the type's name plus .xsl is the
		/// downloaded file name.
		/// </summary>
		public EaiXslTransformTransformTypeEnum TransformType { get { return (EaiXslTransformTransformTypeEnum)EnumPropertyValue(_f.TransformTypeProperty); } set { SetEnumPropertyValue(_f.TransformTypeProperty, value); } }
		/// <summary>
		/// DownloadAllStyleSheet fetches the sheet again when this date is missing or before today.
		/// </summary>
		public VallaraDate ExpirationDate { get { return DatePropertyValue(_f.ExpirationDateProperty); } set { SetDatePropertyValue(_f.ExpirationDateProperty, value); } }
	}

	/// <summary>
	/// Login of a service or portal (table EaiLogin). The password is stored encrypted with its seed;
	/// DecryptPassword gives it back in clear.
	/// </summary>
	[Serializable]
	public sealed class EaiLoginObject : VallaraBaseObject, EaiLogin
	{
		[Serializable]
		public sealed class Factory : EaiLoginModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiLoginObject), "EaiLogin") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiLoginObject(this, mainMng); }
		}

		private EaiLoginObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }
		public string ServiceName { get { return StringPropertyValue(_f.ServiceNameProperty); } set { SetStringPropertyValue(_f.ServiceNameProperty, value); } }
		public string Login { get { return StringPropertyValue(_f.LoginProperty); } set { SetStringPropertyValue(_f.LoginProperty, value); } }
		/// <summary>
		/// Seed that goes with Password; the two must be set together, as DecryptPassword does.
		/// </summary>
		public string Seed { get { return StringPropertyValue(_f.SeedProperty); } set { SetStringPropertyValue(_f.SeedProperty, value); } }
		public VallaraDate ExpirationDate { get { return DatePropertyValue(_f.ExpirationDateProperty); } set { SetDatePropertyValue(_f.ExpirationDateProperty, value); } }
		public bool KeepPassword { get { return BooleanPropertyValue(_f.KeepPasswordProperty); } set { SetBooleanPropertyValue(_f.KeepPasswordProperty, value); } }
		/// <summary>
		/// The encrypted text in base 64, or empty.
		/// </summary>
		public string Password { get { return StringPropertyValue(_f.PasswordProperty); } set { SetStringPropertyValue(_f.PasswordProperty, value); } }
		/// <summary>
		/// CreateLogin sets this to the current user name; ModifyLogin leaves it unchanged.
		/// </summary>
		public string User { get { return StringPropertyValue(_f.UserProperty); } set { SetStringPropertyValue(_f.UserProperty, value); } }

		/// <summary>The password in clear, decrypted from Password and Seed; setting it encrypts it with a new seed, an empty one stays empty.</summary>
		public string DecryptPassword
		{
			// An empty or null Password is returned as it is, without decrypting.
			get { return string.IsNullOrEmpty(Password) ? Password : EaiPasswordCipher.Decrypt(Password, Seed); }
			set
			{
				// An empty password stores an empty Password and Seed. Any other value gets a new
				// seed, so each set rewrites both fields.
				string[] encrypted = string.IsNullOrEmpty(value) ? new string[] { "", "" } : EaiPasswordCipher.Encrypt(value);
				Password = encrypted[0];
				Seed = encrypted[1];
			}
		}

		/// <summary>
		/// Keeps the current service name and changes the rest.
		/// </summary>
		public void ModifyPortalLogin(string loginName, string password, bool keepPassword)
		{
			ModifyLogin(ServiceName, loginName, password, keepPassword);
		}

		/// <summary>
		/// Changes the stored login in its own transaction. The service name is rewritten too, so
		/// passing another name moves the login to that service.
		/// </summary>
		public void ModifyLogin(string serviceName, string login, string pwd, bool keep)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				ServiceName = serviceName;
				Login = login;
				// Goes through DecryptPassword, so the new password is encrypted with a fresh
				// seed.
				DecryptPassword = pwd;
				KeepPassword = keep;
				scope.Commit();
			}
		}
	}

	/// <summary>
	/// Notification e-mail of a service type (table EdiNotificationEMail): persistent, or tied to
	/// one item through IdentifiantRattachement.
	/// </summary>
	[Serializable]
	public sealed class EaiNotificationEMailObject : VallaraBaseObject, EaiNotificationEMail
	{
		[Serializable]
		public sealed class Factory : EaiNotificationEMailModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiNotificationEMailObject), "EaiNotificationEMail") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiNotificationEMailObject(this, mainMng); }
		}

		private EaiNotificationEMailObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }
		public string EMail { get { return StringPropertyValue(_f.EMailProperty); } set { SetStringPropertyValue(_f.EMailProperty, value); } }
		public ServiceTypeEnum Type { get { return (ServiceTypeEnum)EnumPropertyValue(_f.TypeProperty); } set { SetEnumPropertyValue(_f.TypeProperty, value); } }
		/// <summary>
		/// GetNotificationEMails returns a persistent address ahead of any tied one.
		/// </summary>
		public bool Persistent { get { return BooleanPropertyValue(_f.PersistentProperty); } set { SetBooleanPropertyValue(_f.PersistentProperty, value); } }
		/// <summary>
		/// Reference of the item the address is tied to; GetNotificationEMails matches it by exact
		/// equality.
		/// </summary>
		public string IdentifiantRattachement { get { return StringPropertyValue(_f.IdentifiantRattachementProperty); } set { SetStringPropertyValue(_f.IdentifiantRattachementProperty, value); } }
	}

	/// <summary>
	/// Option of a category, a name and its value (table EaiCategoryOption).
	/// </summary>
	[Serializable]
	public sealed class EaiCategoryOptionObject : VallaraBaseObject, EaiCategoryOption
	{
		[Serializable]
		public sealed class Factory : EaiCategoryOptionModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiCategoryOptionObject), "EaiCategoryOption") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EaiCategoryOptionObject(this, mainMng); }
		}

		private EaiCategoryOptionObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEaiMainManager IEaiShellTransactable.MainManager { get { return (IEaiMainManager)MainManager; } }
		public string Name { get { return StringPropertyValue(_f.NameProperty); } set { SetStringPropertyValue(_f.NameProperty, value); } }
		public string StringValue { get { return StringPropertyValue(_f.StringValueProperty); } set { SetStringPropertyValue(_f.StringValueProperty, value); } }

		/// <summary>
		/// Changes only the value, inside its own transaction scope.
		/// </summary>
		public void Update(string Valeur)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				StringValue = Valeur;
				scope.Commit();
			}
		}
	}

	/// <summary>
	/// Password encryption of the logins: AES with a key derived from a random seed.
	/// </summary>
	internal static class EaiPasswordCipher
	{
		/// <summary>
		/// Fixed salt, the same for every password; the random seed is the input of the key
		/// derivation that varies.
		/// </summary>
		private const string Salt = "Eai.Shell.Login";

		/// <summary>Returns { encrypted password (base 64), seed }.</summary>
		public static string[] Encrypt(string password)
		{
			// The seed is the 32 hex digits of a new GUID, so each encryption of the same password
			// uses another key and IV.
			string seed = Guid.NewGuid().ToString("N");
			using (System.Security.Cryptography.Aes aes = _aes(seed))
			using (System.Security.Cryptography.ICryptoTransform t = aes.CreateEncryptor())
			{
				byte[] clear = System.Text.Encoding.UTF8.GetBytes(password);
				// The result holds the encrypted text first and the seed second, the order in
				// which callers store them as Password and Seed.
				return new string[] { Convert.ToBase64String(t.TransformFinalBlock(clear, 0, clear.Length)), seed };
			}
		}

		public static string Decrypt(string encrypted, string seed)
		{
			// The key and IV are derived from the seed as in Encrypt, so only the matching seed
			// gives the text back; a wrong seed normally makes TransformFinalBlock throw on the
			// padding. A null seed is taken as empty.
			using (System.Security.Cryptography.Aes aes = _aes(seed ?? ""))
			using (System.Security.Cryptography.ICryptoTransform t = aes.CreateDecryptor())
			{
				// The encrypted text must be valid base 64, or Convert throws a FormatException.
				byte[] data = Convert.FromBase64String(encrypted);
				return System.Text.Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
			}
		}

		private static System.Security.Cryptography.Aes _aes(string seed)
		{
			// PBKDF2 with 1000 iterations. The first 32 bytes read become the 256-bit key and the
			// next 16 the IV, both taken from the same stream, so swapping the two reads would
			// change both values.
			System.Security.Cryptography.Rfc2898DeriveBytes derive = new System.Security.Cryptography.Rfc2898DeriveBytes(seed, System.Text.Encoding.UTF8.GetBytes(Salt), 1000);
			// Aes.Create defaults to CBC mode with PKCS7 padding.
			System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
			aes.Key = derive.GetBytes(32);
			aes.IV = derive.GetBytes(16);
			return aes;
		}
	}
}
