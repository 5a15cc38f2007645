/*
 * Supplies a fr-FR culture, built lazily once per thread through ThreadStatic and ignoring user
 * overrides, with a ddMMyyyy short date pattern and a dot as decimal separator.
 */
using System;
using System.Globalization;

namespace AlteTra.CalculsDADSU.Cahier
{
    public class CultureInfoHelper
    {
        [ThreadStatic]
        static CultureInfo _cultureInfo = null;

		public static CultureInfo DadsuCultureInfo
		{
			get
			{
				if (_cultureInfo == null)
				{
                    _cultureInfo = new CultureInfo("fr-FR", false);
                    _cultureInfo.DateTimeFormat.ShortDatePattern = "ddMMyyyy";
					_cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
				}
				return _cultureInfo;
			}
		}
	}
}
