/*
 * Holds the allowed-character sets for address, locality, country and e-mail text, plus string
 * checks that test a value's characters or prefixes against a list. Three lazily built singleton
 * lists hold the allowed characters. The check methods take any List<char> and test the first
 * character, the last character, or each adjacent pair against it. DebutChaineInterdit tests a
 * value's prefix against a list of strings. Every check returns false for a null or empty value,
 * so emptiness must be enforced elsewhere. GetYearFromNir reads a two-digit number from a NIR
 * string.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Holds the chars for codes 0x20, 0x30–0x39, 0x41–0x5A and 0x61–0x7A: space, ASCII digits, and
    /// unaccented upper-case and lower-case letters. The list is built once, on first access to
    /// Instance.
    /// </summary>
    public sealed class CaracteresAutorisesAdressesLocalites : List<char>
    {
        private static CaracteresAutorisesAdressesLocalites _instance;

        /// <summary>
        /// Appends every code from firstChar to lastChar inclusive to the shared _instance, not to
        /// this. This works only because Instance calls it on the object it has just stored in
        /// _instance.
        /// </summary>
        private void _addRange(int firstChar, int lastChar)
        {
            for (int i = firstChar; i <= lastChar; i++)
            {
                _instance.Add((char)i);
            }
        }

        public static CaracteresAutorisesAdressesLocalites Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The list is assigned to _instance before it is filled, so that _addRange
                    // writes into it; later accesses return the same filled list.
                    _instance = new CaracteresAutorisesAdressesLocalites();
                    _instance._addRange(0x20, 0x20);
                    _instance._addRange(0x30, 0x39);
                    _instance._addRange(0x41, 90);
                    _instance._addRange(0x61, 0x7a);
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Holds space, apostrophe through closing parenthesis (0x27–0x29), hyphen and upper-case ASCII
    /// letters; there are no digits and no lower-case letters.
    /// </summary>
    public sealed class CaracteresAutorisesPays : List<char>
    {
        private static CaracteresAutorisesPays _instance;

        private void _addRange(int firstChar, int lastChar)
        {
            for (int i = firstChar; i <= lastChar; i++)
            {
                _instance.Add((char)i);
            }
        }

        public static CaracteresAutorisesPays Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaracteresAutorisesPays();
                    _instance._addRange(0x20, 0x20);
                    _instance._addRange(0x27, 0x29);
                    _instance._addRange(0x2d, 0x2d);
                    _instance._addRange(0x41, 90);
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Holds dot, hyphen, digits, at sign, upper-case letters, underscore and lower-case letters.
    /// The order in which the ranges are added does not matter, because lookups only test
    /// membership.
    /// </summary>
    public sealed class CaracteresAutorisesMail : List<char>
    {
        private static CaracteresAutorisesMail _instance;

        private void _addRange(int firstChar, int lastChar)
        {
            for (int i = firstChar; i <= lastChar; i++)
            {
                _instance.Add((char)i);
            }
        }

        public static CaracteresAutorisesMail Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaracteresAutorisesMail();
                    _instance._addRange(0x2e, 0x2e);
                    _instance._addRange(0x2d, 0x2d);
                    _instance._addRange(0x30, 0x39);
                    _instance._addRange(0x40, 0x40);
                    _instance._addRange(0x41, 90);
                    _instance._addRange(0x5f, 0x5f);
                    _instance._addRange(0x61, 0x7a);
                }
                return _instance;
            }
        }
    }

    public static class DADSUChaineHelper
    {
        /// <summary>
        /// Uses a linear membership test through List.Exists, so the cost grows with the list
        /// length for each character checked.
        /// </summary>
        private static bool _estCaractereInterdit(char caractere, List<char> caracteresInterdits)
        {
            return caracteresInterdits.Exists(delegate(char item) { return item == caractere; });
        }

        public static bool PremierCaractereInterdit(string valeur, List<char> caracteresInterdits)
        {
            if (string.IsNullOrEmpty(valeur))
                return false;
                
            char premierCar = valeur[0];
            return _estCaractereInterdit(premierCar, caracteresInterdits);
        }

        public static bool DernierCaractereInterdit(string valeur, List<char> caracteresInterdits)
        {
            if (string.IsNullOrEmpty(valeur))
                return false;
            
            char dernierCar = valeur[valeur.Length - 1];
            return _estCaractereInterdit(dernierCar, caracteresInterdits);
        }

        /// <summary>
        /// Scans each adjacent pair (i, i+1) up to the last pair. A pair of listed characters is a
        /// violation unless the text from i starts with one of casParticuliers. Example: value
        /// "A--B", list {'-'}, exception "--": at i=1 both characters are '-' and "--B" starts with
        /// "--", so the pair is skipped and the result is false; without the exception the result
        /// is true.
        /// </summary>
        public static bool DeuxCaracteresInterditsConsecutifs(string valeur, List<char> caracteresInterdits, params string[] casParticuliers)
        {
            if (string.IsNullOrEmpty(valeur))
                return false;

            for (int i = 0; i < valeur.Length-1; i++)
            {
                if (_estCaractereInterdit(valeur[i], caracteresInterdits) && _estCaractereInterdit(valeur[i + 1], caracteresInterdits))
                {
                    bool isCasParticulier = false;
                    // A call with no extra arguments passes an empty array; an explicit null also
                    // reaches this line and simply means there are no exceptions.
                    if (casParticuliers != null)
                    {
                        string substring = valeur.Substring(i);
                        foreach (string casParticulier in casParticuliers)
                        {
                            if (substring.StartsWith(casParticulier))
                            {
                                isCasParticulier = true;
                                break;
                            }
                        }
                    }
                    if (!isCasParticulier) return true;
                }
            }

            return false;
        }

        public static bool DebutChaineInterdit(string valeur, List<string> chainesInterdites)
        {
            return DebutChaineInterdit(valeur, chainesInterdites, false);
        }

        /// <summary>
        /// ignoreCase and DadsuCultureInfo decide how the prefixes compare; an empty
        /// chainesInterdites list gives false.
        /// </summary>
        public static bool DebutChaineInterdit(string valeur, List<string> chainesInterdites, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(valeur))
                return false;

            foreach (string chaineInterdite in chainesInterdites)
            {
                if (valeur.StartsWith(chaineInterdite, ignoreCase, CultureInfoHelper.DadsuCultureInfo))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the number read from characters 1 and 2, the two after the first; for example
        /// "185..." gives 85. The result is not a four-digit year. It is null when the string is
        /// shorter than 3 characters or when those two characters do not parse.
        /// </summary>
        public static int? GetYearFromNir(string nir)
        {
            int? year = null;
            if (!string.IsNullOrEmpty(nir) && nir.Length >= 3)
            {
                string stryear = nir.Substring(1, 2);
                int intyear;
                if (int.TryParse(stryear, out intyear))
                    year = intyear;
            }
            return year;
        }
    }
}
