/*
 * Splits a resource name into its location prefix and the rest. The constructor asks
 * GetResourceLocation for the prefix and drops that many leading characters. A null name leaves
 * both Location and Name null.
 */
using System;

using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Resource
{
	/// <summary>
	/// Builds an resource locator based on its name. The result is 
	/// parsed for <c>internal:</c>, <c>inline:</c>, <c>file:</c>, <c>url:</c>,
	/// <c>app:</c>.
	/// </summary>
	public sealed class ValdazaResourceLocator
	{
		private string _location;
		private string _name;

		public ValdazaResourceLocator(string name)
		{
			_location = ValdazaResourceStrings.RESOURCE_INTERNAL;

			if (name == null)
			{
				_location = null;
				_name = null;
				return;
			}

			_name = name;

			// For "url:a/b" this gives "url:", and Name keeps the text from index 4. With no
			// prefix, the empty location keeps the name from index 0.
			_location = GetResourceLocation(_name);
			if (_location != null)
				_name = VallaraString.SubString(name, _location.Length);
		}


		public static string GetResourceLocation(string name)
		{
			if (name == null)
			{
				return null;
			}
			// Prefixes are tested in the order file:, inline:, url:, app:, internal:, and the
			// first match wins. A name with none of them gives an empty string, not null.
			if (name.StartsWith(ValdazaResourceStrings.RESOURCE_FILE))
			{
				return ValdazaResourceStrings.RESOURCE_FILE;
			}
			else if (name.StartsWith(ValdazaResourceStrings.RESOURCE_INLINE))
			{
				return ValdazaResourceStrings.RESOURCE_INLINE;
			}
			else if (name.StartsWith(ValdazaResourceStrings.RESOURCE_URL))
			{
				return ValdazaResourceStrings.RESOURCE_URL;
			}
			else if (name.StartsWith(ValdazaResourceStrings.RESOURCE_APP))
			{
				return ValdazaResourceStrings.RESOURCE_APP;
			}
			else if (name.StartsWith(ValdazaResourceStrings.RESOURCE_INTERNAL))
			{
				return ValdazaResourceStrings.RESOURCE_INTERNAL;
			}
			return "";
		}


		public string Location => _location;


		public string Name => _name;


	}
}
