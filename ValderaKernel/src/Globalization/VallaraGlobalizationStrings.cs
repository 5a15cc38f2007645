using System;
using System.Resources;

namespace Valdera.Kernel.Globalization
{
	#region VallaraGlobalizationStrings
	public sealed class VallaraGlobalizationStrings : VallaraGlobalizationStringsBase
	{
		/// <summary>
		/// Resources are read from the base type's resource set, not this class's, so names added
		/// for this class must live under VallaraGlobalizationStringsBase. GetString looks them up in
		/// the thread's current UI culture.
		/// </summary>
		private static ResourceManager _resourceManager = new ResourceManager(typeof(VallaraGlobalizationStringsBase));

		/// <summary>
		/// Checks and returns the input string if the string resource is missing
		/// </summary>
		/// <param name="name">The resource name</param>
		/// <returns>Returns the resource string or input string if resource is missing</returns>
		private static string _getLocalizedResource(string name)
		{
			string localizedResource = _resourceManager.GetString(name);
			// A missing entry returns the key itself, e.g. "LanguageXX", never null.
			return localizedResource != null ? localizedResource : name;
		}

		/// <summary>
		/// Returns the localized country name in the current culture
		/// </summary>
		/// <param name="iso2">The 2 letter ISO country code</param>
		/// <returns>Localized country name if available, else returns the resource name</returns>
		public static string CountryName(string iso2)
		{
			// ToUpper uses the current culture, so "us" becomes key "CountryUS"; a null code
			// throws before any lookup.
			return _getLocalizedResource("Country" + iso2.ToUpper());
		}

		/// <summary>
		/// Returns the localized language name in the current culture
		/// </summary>
		/// <param name="iso2">The 2 letter ISO language code</param>
		/// <returns>Localized language name if available, else returns the resource name</returns>
		public static string LanguageName(string iso2)
		{
			return _getLocalizedResource("Language" + iso2.ToUpper());
		}
	}
	#endregion
}
