/*
 * Reports failures by throwing VallaraException. The message can be plain text, a format string
 * with one argument formatted in the current culture, or the combined texts of an IEdiTVAErrors
 * collection.
 */
using System.Windows.Forms;
using SageEdiTvaLib;
using System.Globalization;
using Valdera.Kernel.Core;

namespace Eai.Services.Declarations.Desktop
{
    public static class EdiTvaErrManager
    {
        #region Methods
        public static void FailOSErr(string error)
        {
            throw new VallaraException(error);
        }
        public static void FailOSErr(string error, string param)
        {
            throw new VallaraException(string.Format(CultureInfo.CurrentCulture, error, param));
        }
        /// <summary>
        /// Reads errors by index from 1 to Count and adds a newline after each text. With zero
        /// errors the string stays empty and the method returns without throwing. Any single error
        /// makes the string non-empty, even one with empty text.
        /// </summary>
        public static void FailOSErr(IEdiTVAErrors errors)
        {
            string errorStr = string.Empty;

            for (int i = 1; i <= errors.Count; i++)
            {
                errorStr = errorStr + errors[i].Text + "\n";
            }
            if (!string.IsNullOrEmpty(errorStr))
            {
               throw new VallaraException(errorStr);
            }
        }
        #endregion
    }
}
