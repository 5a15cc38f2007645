using System;
using System.Text;

using Valdera.Kernel.Core;

using Valdaza.Kernel.Core.FileManager;
using System.Web;

namespace Valdaza.Kernel.Core.Resource
{
	/// <summary>
	/// Represents a resource descriptor.
	/// A resource descriptor is used as a map key: equality and hash code rely on its full key.
	/// </summary>
	public sealed class ValdazaResourceDescriptor
	{
		private string _versionSecKey;
		private string _siteName;
		private string _resourceName, _resourceType, _resourceLoc;
		private string _locale;
		private string _language, _languageCountry, _languageVariant;
		private string _device;
		private string _version;
		private string _themeName;
		private string _themeColor;
		/// <summary>
		/// Derived keys. Every setter and UpdateFromFile rebuilds them through _fixKey, so they
		/// always match the fields above; never assign them anywhere else.
		/// </summary>
		private string _key;
		private string _variantKey;
		private string _shortVariantKey;
		private string _fullKey;
		private string _shortFullKey;


		/// <summary>
		/// All fields start null, but _fixKey still runs, so the keys are non-null strings and
		/// Equals and GetHashCode work at once.
		/// </summary>
		public ValdazaResourceDescriptor()
		{
			_fixKey();
		}


		/// <summary>
		/// Instantiate a resource descriptor.
		/// </summary>
		/// <param name="id">The resource name (starting with a location prefix)</param>
		public ValdazaResourceDescriptor(string id)
		{
			_resourceName = id;
			// Strips any location prefix from the name before the key is built, so the key holds
			// the bare name.
			_updateResourceLocation();
			_fixKey();
		}


		/// <summary>
		/// Instantiate a resource descriptor.
		/// </summary>
		/// <param name="type">The resource type</param>
		/// <param name="id">The resource name</param>
		public ValdazaResourceDescriptor(string type, string id)
		{
			_resourceName = id;
			_resourceType = type;
			_updateResourceLocation();
			_fixKey();
		}


		/// <summary>
		/// Has equals implementation
		/// </summary>
		public override bool Equals(object obj)
		{
			// Only _fullKey is compared. Location and Locale are not part of any key, so
			// descriptors that differ only in those compare equal.
			if (!(obj is ValdazaResourceDescriptor))
			{
				return false;
			}
			ValdazaResourceDescriptor r = (ValdazaResourceDescriptor)obj;
			if (_fullKey.Equals(r._fullKey))
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Has hashcode implementation. See <c>Hashtable</c> for more info.
		/// </summary>
		/// <returns>The hashscode of the ful key.</returns>
		public override int GetHashCode()
		{
			// Uses the same string as Equals, which keeps the Equals and GetHashCode contract for
			// map use.
			return _fullKey.GetHashCode();
		}


		private void _updateResourceLocation()
		{
			ValdazaResourceLocator resourceInfo = new ValdazaResourceLocator(_resourceName);
			_resourceName = resourceInfo.Name;
			_resourceLoc = resourceInfo.Location;
		}


		/// <summary>
		/// Sets the resource name.
		/// </summary>
		/// <value>The resource name.</value>
		public string ResourceName
		{
			set
			{
				// The name must go through the locator here too; otherwise a prefixed name would
				// end up in the key.
				_resourceName = value;
				_updateResourceLocation();
				_fixKey();
			}
		}


		/// <summary>
		/// Sets the resource type.
		/// </summary>
		/// <value>The resource type.</value>
		public string ResourceType
		{
			set
			{
				_resourceType = value;
				_fixKey();
			}
		}


		/// <summary>
		/// Gets or sets the resource location.
		/// </summary>
		/// <value>The resource location.</value>
		public string Location
		{
			get { return _resourceLoc; }

			set
			{
				_resourceLoc = value;
				_fixKey();
			}
		}


		/// <summary>
		/// <para>Updates values from a file entry.</para>
		/// </summary>
		/// <param name="fe">The file entry to update from.</param>
		public void UpdateFromFile(FileEntry fe)
		{
			// Every field is copied, null included. _locale is copied as is and not split again,
			// so the language parts come from fe on their own.
			_versionSecKey = fe.VersionSecondaryKey;
			_siteName = fe.SiteName;
			_locale = fe.Locale;
			_language = fe.Language;
			_languageCountry = fe.LanguageCountry;
			_languageVariant = fe.LanguageVariant;
			_device = fe.Device;
			_version = fe.Version;
			_themeName = fe.ThemeName;
			_themeColor = fe.ThemeColor;
			_fixKey();
		}


		/// <summary>
		/// Gets the resource name.
		/// </summary>
		/// <value>The resource name.</value>
		public string Name => _resourceName;


		/// <summary>
		/// Gets the resource type.
		/// </summary>
		/// <value>The resource type.</value>
		public string Type => _resourceType;


		/// <summary>
		/// Gets or sets the site name.
		/// </summary>
		/// <value>The site name.</value>
		public string SiteName
		{
			get { return _siteName; }
			set
			{
				_siteName = value;
				_fixKey();
			}
		}


		/// <summary>
		/// Gets or sets the locale.
		/// </summary>
		/// <value>The locale.</value>
		public string Locale
		{
			get { return _locale; }

			set
			{
				// A locale is split at underscores: "fr_CA_x" gives "fr", "CA" and "x"; "fr_CA"
				// leaves the variant null; "fr" leaves the country and variant null. The variant
				// keeps any further underscores.
				_locale = value;
				_language = value;
				_languageCountry = null;
				_languageVariant = null;
				// A null locale clears all three language parts.
				if (value == null)
				{
					_fixKey();
					return;
				}
				int index = _language.IndexOf("_");
				if (index >= 0)
				{
					_languageCountry = VallaraString.SubString(_language, index + 1);
					_language = VallaraString.SubString(_language, 0, index);
				}
				if (_languageCountry == null)
				{
					_fixKey();
					return;
				}
				index = _languageCountry.IndexOf("_");
				if (index >= 0)
				{
					_languageVariant = VallaraString.SubString(_languageCountry, index + 1);
					_languageCountry = VallaraString.SubString(_languageCountry, 0, index);
				}
				_fixKey();
			}
		}

		/// <summary>
		/// Gets the language.
		/// </summary>
		/// <value>The language.</value>
		public string Language => _language;


		/// <summary>
		/// Gets the language country.
		/// </summary>
		/// <value>The language country.</value>
		public string LanguageCountry => _languageCountry;


		/// <summary>
		/// Gets the language variant.
		/// </summary>
		/// <value>The language variant.</value>
		public string LanguageVariant => _languageVariant;


		/// <summary>
		/// Gets or sets the device kind.
		/// <b><c>generic</c> : </b> The page render device kind is a web browser<br/>
		/// <b><c>xml</c> : </b> The page render device kind is pure xml (data transfer over http POST from one Application server to another)
		/// </summary>
		public string Device
		{
			get { return _device; }
			set { _device = value; _fixKey(); }
		}


		/// <summary>
		/// Gets or sets the version.
		/// Currently used : "1.0"
		/// </summary>
		/// <value>The version.</value>
		public string Version
		{
			get { return _version; }
			set { _version = value; _fixKey(); }
		}


		/// <summary>
		/// Gets or sets the name of the theme.
		/// </summary>
		/// <value>The name of the theme.</value>
		public string ThemeName
		{
			get { return _themeName; }
			set { _themeName = value; _fixKey(); }
		}


		/// <summary>
		/// Gets or sets the theme color.
		/// </summary>
		/// <value>The color of the theme.</value>
		public string ThemeColor
		{
			get { return _themeColor; }
			set { _themeColor = value; _fixKey(); }
		}


		/// <summary>
		/// Gets or sets the secondary key.
		/// </summary>
		/// <value>The secondary key.</value>
		public string VersionSecKey
		{
			get { return _versionSecKey; }
			set { _versionSecKey = value; _fixKey(); }
		}


		/// <summary>
		/// The order matters: the variant key contains the short variant key, and both full keys
		/// contain _key. A null field appends nothing, so null and "" give the same key. Example:
		/// type "page", name "home", language "fr", country "CA", device "generic", version "1.0",
		/// site "s", the rest null. This gives Key "page#home", ShortVariantKey
		/// "fr#CA##generic#1.0###", VariantKey "s#fr#CA##generic#1.0####", FullKey
		/// "page#home#s#fr#CA##generic#1.0####" and ShortFullKey "page#home#fr#CA##generic#1.0###".
		/// </summary>
		private void _fixKey()
		{
			_key = MakeKey(_resourceType, _resourceName);


			StringBuilder sb = new StringBuilder(100);
			sb.Append(_language);
			sb.Append("#");
			sb.Append(_languageCountry);
			sb.Append("#");
			sb.Append(_languageVariant);
			sb.Append("#");
			sb.Append(_device);
			sb.Append("#");
			sb.Append(_version);
			sb.Append("#");
			sb.Append(_themeName);
			sb.Append("#");
			sb.Append(_themeColor);
			sb.Append("#");
			_shortVariantKey = VallaraString.Make(sb.ToString());

			// The site and the secondary key appear only in the variant and full keys. The short
			// keys leave them out, so they match across sites.
			sb = new StringBuilder(200);
			sb.Append(_siteName);
			sb.Append("#");
			sb.Append(_shortVariantKey);
			sb.Append("#");
			sb.Append(_versionSecKey);
			_variantKey = VallaraString.Make(sb.ToString());

			sb = new StringBuilder(200);
			sb.Append(_key);
			sb.Append("#");
			sb.Append(_variantKey);
			_fullKey = VallaraString.Make(sb.ToString());

			sb = new StringBuilder(200);
			sb.Append(_key);
			sb.Append("#");
			sb.Append(_shortVariantKey);
			_shortFullKey = VallaraString.Make(sb.ToString());
		}


		/// <summary>
		/// <para>
		/// Gets the key of this resource descriptor. The arguments are not used.
		/// </para>
		/// </summary>
		/// <param name="resourceType">Type name</param>
		/// <param name="resourceName">Resource name</param>
		/// <returns>The key of this resource descriptor</returns>
		///
		public string GetKey(string resourceType, string resourceName)
		{
			return _key;
		}


		/// <summary>
		/// Uses the same format as Key, so a caller can build the lookup key without a descriptor:
		/// "page" and "home" give "page#home".
		/// </summary>
		public static string MakeKey(string resourceType, string resourceName)
		{
			StringBuilder sb = new StringBuilder(100);
			sb.Append(resourceType);
			sb.Append("#");
			sb.Append(resourceName);
			return sb.ToString();
		}


		/// <summary>
		/// <para>
		/// The key built from the resource type and the resource name.
		/// The key is a read-only property and cannot be changed directly.
		/// </para>
		/// </summary>
		public string Key => _key;


		public string FullKey => _fullKey;
		public string ShortFullKey => _shortFullKey;


		public string VariantKey => _variantKey;


		public string ShortVariantKey => _shortVariantKey;

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Resource descriptor:\n");
			sb.Append("   restype  : " + _resourceType + "\n");
			sb.Append("   name     : " + _resourceName + "\n");
			sb.Append("   sitename : " + _siteName + "\n");
			sb.Append("   versSecK : " + _versionSecKey + "\n");
			sb.Append("   language : " + _language + "\n");
			sb.Append("   languageC: " + _languageCountry + "\n");
			sb.Append("   languageV: " + _languageVariant + "\n");
			sb.Append("   theme na : " + _themeName + "\n");
			sb.Append("   theme co : " + _themeColor + "\n");

			return sb.ToString();
		}


		/// <summary>
		/// Names are matched by ordinal, case-sensitive string equality. An unknown name returns
		/// null, the same as an unset property. A null pName throws NullReferenceException.
		/// </summary>
		public string GetProperties(string pName)
		{
			if (pName.Equals(ValdazaResourceStrings.SITENAME)) return SiteName;
			if (pName.Equals(ValdazaResourceStrings.DEVICE)) return Device;
			if (pName.Equals(ValdazaResourceStrings.VERSION)) return Version;
			if (pName.Equals(ValdazaResourceStrings.LANGUAGE)) return Language;
			if (pName.Equals(ValdazaResourceStrings.LANGUAGE_COUNTRY)) return LanguageCountry;
			if (pName.Equals(ValdazaResourceStrings.LANGUAGE_VARIANT)) return LanguageVariant;
			if (pName.Equals(ValdazaResourceStrings.THEME_COLOR)) return ThemeColor;
			if (pName.Equals(ValdazaResourceStrings.THEME_NAME)) return ThemeName;
			if (pName.Equals(ValdazaResourceStrings.VERSIONSECKEY)) return VersionSecKey;
			return null;
		}

		public object Clone()
		{
			// All fields are strings, so the shallow copy gives the clone its own state. Later
			// setters on either object do not affect the other.
			ValdazaResourceDescriptor rd = (ValdazaResourceDescriptor)this.MemberwiseClone();

			// Rebuilds the keys from the copied fields, so the clone starts equal to this
			// descriptor.
			rd._fixKey();

			return rd;
		}


	}
}
