using System;
using System.Globalization;
using System.Resources;

namespace Valdera.Kernel.Globalization
{
    /// <summary>
    /// The string table of country and language names ("Country" or "Language" followed by the
    /// ISO 2-letter code, e.g. "CountryFR"), read through VallaraGlobalizationStrings, which gives
    /// the key itself for a name the table lacks.
    /// </summary>
    public class VallaraGlobalizationStringsBase
    {
        private static ResourceManager _resourceMan;
        private static CultureInfo _resourceCulture;

        protected VallaraGlobalizationStringsBase()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceMan == null)
                    _resourceMan = new ResourceManager("Valdera.Kernel.Globalization.VallaraGlobalizationStringsBase", typeof(VallaraGlobalizationStringsBase).Assembly);
                return _resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return _resourceCulture; }
            set { _resourceCulture = value; }
        }
    }
}
