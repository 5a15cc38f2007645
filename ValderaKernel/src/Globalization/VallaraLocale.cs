/*
 * Holds a language and a country code, and turns them into a .NET CultureInfo through a shared,
 * locked cache with fallbacks for names the runtime rejects. Instances are built from a
 * CultureInfo, from separate codes, or by Parse from text like "fr_FR". Equality and hashing use
 * only language and country, and a variant is accepted but never stored. A default locale is
 * captured once from the current culture when the type initializes.
 */
using System;
using System.Globalization;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;

namespace Valdera.Kernel.Globalization
{
	[Serializable]
	public class VallaraLocale : VallaraValue
	{
        /// <summary>
        /// Keyed by "language-country"; every access is made under its SyncRoot.
        /// </summary>
        private static readonly VallaraHashtable _cultures = new VallaraHashtable();

        /// <summary>
        /// The country is whatever follows "xx-" in the culture name. "fr-FR" gives "FR", "en"
        /// gives "", and a name whose third character is not '-' also gives "".
        /// </summary>
        public VallaraLocale(CultureInfo culture)
		{
            _language = culture.TwoLetterISOLanguageName;
            string name = culture.Name;
            _country = (name.Length > 3 && name[2] == '-') ? name.Substring(3) : "";
		}

		public VallaraLocale(string language, string country)
		{
            _language = language;
            _country = country;
		}

		/// <summary>
		/// The variant argument is dropped; Variant always returns an empty string.
		/// </summary>
		public VallaraLocale(string language, string country, string variant)
		{
            _language = language;
            _country = country;
		}

        public string Language
        {
            get { return _language; }
        }

        public string Country
        {
            get { return _country; }
        }

        public string Variant
        {
            get { return ""; }
        }

        /// <summary>
        /// Tries the exact "language-country" culture first, then the specific culture for the
        /// language, then "en", logging a warning at each fallback. For example, "xx-YY" ends at
        /// "en" after two warnings.
        /// </summary>
        public static CultureInfo GetCulture(string language, string country)
        {
        	string fullName = language + "-" + country;
            lock(_cultures.SyncRoot)
            {
                CultureInfo cultureInfo = (CultureInfo) _cultures[fullName];
                if(cultureInfo == null)
                {
                    try { cultureInfo = new CultureInfo(fullName); }
                    catch (Exception)
                    {
                        VallaraLog.Warning("UNSUPPORTED_CULTURE", fullName);
                        try { cultureInfo = CultureInfo.CreateSpecificCulture(language); }
                        catch (Exception)
                        {
                            VallaraLog.Warning("UNSUPPORTED_LANGUAGE", language);
                            cultureInfo = CultureInfo.CreateSpecificCulture("en");
                        }
                    	// Only a culture reached through a fallback is stored; a name that
                    	// constructs directly is built again on each call.
                    	_cultures[fullName] = cultureInfo;
                    }
                }
	            return cultureInfo;
            }
        }

        public CultureInfo GetCulture()
        {
            return GetCulture(_language, _country);
        }

        #region parsing

        /// <summary>
        /// Never throws. Empty input, input without a dash, or any parsing error returns
        /// defaultLocale, and the error case is also logged.
        /// </summary>
        public static VallaraLocale Parse(string s, VallaraLocale defaultLocale)
        {
            try
            {
                if(String.IsNullOrEmpty(s)) return defaultLocale;
                s = s.Replace('_', '-'); // just in case...
                int i = s.IndexOf('-');
                if (i < 0) return defaultLocale;
                int j = s.IndexOf('-', i + 1);
                string language = s.Substring(0, i);
                string country = null;
                if (j > 0)
                {
                    // "de-CH-1996" gives language "de" and country "CH". The variant "-1996" is
                    // passed on but not kept.
                    country = s.Substring(i + 1, j - (i + 1));
                    string variant = s.Substring(j);
                    return new VallaraLocale(language, country, variant);
                }
                // Without a second dash, the country is exactly two characters after the first
                // dash. "fr-FR" gives ("fr", "FR"), and "en-U" throws inside the try, so
                // defaultLocale is returned.
                country = s.Substring(i + 1, 2);
                return new VallaraLocale(language, country);
            }
            catch (Exception e0)
            {
                VallaraLog.Exception(new VallaraException(e0, "bad locale: " + s));
                return defaultLocale;
            }
        }

        #endregion

        public string CultureName
        {
            // Gives "fr" when the country is empty and "fr-FR" otherwise.
            get { return _country.Length == 0 ? _language : _language + "-" + _country; }
        }

        public string CompatibilityName
        {
            // Always joins with '_', even with an empty country, so "fr" with no country gives
            // "fr_".
            get { return this._language + "_" + this._country; }
        }

        public override string ToString()
        {
            return this.CultureName;
        }

        public override bool Equals(object obj)
        {
            VallaraLocale another = obj as VallaraLocale;
            if(another == null) return false;
            return this._language.Equals(another._language) && this._country.Equals(another._country);
        }

        public override int GetHashCode()
        {
            // Built from the same two fields Equals compares, so equal locales hash alike.
            return this._language.GetHashCode() + this._country.GetHashCode();
        }


	    private readonly string  _language;
	    private readonly string _country;


	    public static readonly VallaraDomain DefaultDomain = VallaraDomain.ForType(typeof(VallaraLocale));
	    /// <summary>
	    /// Taken from CurrentCulture when the type initializes and never updated afterwards.
	    /// </summary>
	    private static readonly VallaraLocale _defaultLocale = new VallaraLocale(CultureInfo.CurrentCulture);

        public static VallaraLocale DefaultLocale
        {
            get
            {
                return _defaultLocale;
            }
        }

    }
}
