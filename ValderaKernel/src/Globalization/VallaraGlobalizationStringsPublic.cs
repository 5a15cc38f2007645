/*
 * Gives public access to the country and language name lookups by passing each iso2 code unchanged
 * to VallaraGlobalizationStrings and returning its result.
 */
using System;
using System.Resources;

using Valdera.Kernel;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Globalization
{
    public abstract class VallaraGlobalizationStringsPublic {
        public static String CountryName(String iso2)
        {
            return VallaraGlobalizationStrings.CountryName(iso2);
        }
        public static String LanguageName(String iso2)
        {
            return VallaraGlobalizationStrings.LanguageName(iso2);
        }
    }
}
