using System;

namespace Valdera.Kernel.Core.Helper
{
    public static class VallaraString
    {
		/// <summary>
		/// Indique un string ne contient que des chiffres
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		static public bool IsDigitsOnly(string str)
		{
			// Throws on null. An empty string returns true.
			foreach (char c in str.ToCharArray())
			{
				if (c < '0' || c > '9')
					return false;
			}
			return true;
		}

		/// <summary>
		/// Algorithme de Luhn
		/// </summary>
		/// <param name="chiffres"></param>
		/// <returns></returns>
		static bool _checkLuhnAlgorithm(string chiffres)
		{
			if (!IsDigitsOnly(chiffres))
				return false;

			int[] luhnValue = new int[chiffres.Length];
			int i;
			for (i = 0; i < chiffres.Length; i++)
			{
                int val = int.Parse(chiffres[i].ToString());

				// Left to right algorithm
				if (((chiffres.Length - i) % 2) == 0)
				{
					int digitValueTimesTwo = 2 * val;

					if (digitValueTimesTwo >= 10)
						luhnValue[i] = (1 + digitValueTimesTwo - 10);
					else
						luhnValue[i] = digitValueTimesTwo;
				}
				else
				{
					luhnValue[i] = val;
				}
			}

			int sommeLuhn = 0;

			for (int j = 0; j < chiffres.Length; j++)
				sommeLuhn += luhnValue[j];

			return ((sommeLuhn % 10) == 0);
		}

		/// <summary>
		/// Clé INSEE à partir du numéro INSEE (NIR)
		/// </summary>
		/// <param name="nir"></param>
		/// <returns></returns>
		static public string GetKeyForFrenchNIR(string nir)
		{
			if (!VerifyFrenchNIR(nir))
				return null;

			// Les exceptions Sage doivent être supportés
			if (nir == "1999999999999" || nir == "2999999999999")
				return null;

			long exceptionSage = 0L;
			// Only the seventh character is checked, but Replace changes every 'A' or 'B' in the
			// string. The NIR validation already limits letters to positions 6 and 7.
			if (nir[6] == 'A')
			{
				nir = nir.Replace('A', '0');
				exceptionSage = 1000000L;
			}
			if (nir[6] == 'B')
			{
				nir = nir.Replace('B', '0');
				exceptionSage = 2000000L;
			}

			if (!IsDigitsOnly(nir))
				return null;
			long lNir = System.Convert.ToInt64(nir) - exceptionSage;
			long reste;
			Math.DivRem(lNir, 97L, out reste);
			return (97L - reste).ToString("00");
		}

		/// <summary>
		/// Vérifie le NIC.
		/// </summary>
		/// <param name="nic"></param>
		/// <returns></returns>
		static public bool VerifyFrenchNIC(string nic)
		{
			if (nic == null || nic.Length != 5)
				return false;

			return _checkLuhnAlgorithm(nic);
		}

		/// <summary>
		/// A 13-character NIR without its key. Only the formats are checked here, not the key.
		/// </summary>
		static public bool VerifyFrenchNIR(string nir)
		{
            if (nir == null || nir.Length != 13)
                return false;

			// Les valeurs 1999999999999 et 2999999999999 sont utilisées
			// dans Sage pour tester et identifier la population TDS
			if (nir == "1999999999999" || nir == "2999999999999")
				return true;

			// Valeur interdite
			if (nir == "1111111111111")
				return false;
			if (nir == "2222222222222")
				return false;

			// Premier digit : sexe
			if (nir[0] != '1' && nir[0] != '2')
				return false;

			// Deuxième digit et troisième : année de naissance
			string strParam = nir.Substring(1, 2);
			if (!IsDigitsOnly(strParam))
				return false;

			short prm = System.Convert.ToInt16(strParam);
			if (prm < 0 || prm > 99)
				return false;

			int annee = prm; // Year

			// Quatrième et cinquième digit : mois de naissance 01 – 12
			strParam = nir.Substring(3, 2);
			if (!IsDigitsOnly(strParam))
				return false;
			prm = System.Convert.ToInt16(strParam);
			// Accepts months 01–12, 20, 30–42 and 50–98.
			if ((prm < 1 || prm > 12) && (prm != 20) && (prm < 30 || prm > 42) && (prm < 50 || prm >= 99))
				return false;

			// Sixième et septième digit : numéro de département de naissance
			strParam = nir.Substring(5, 2);
			if (!IsDigitsOnly(strParam) && strParam != "2A" && strParam != "2B")
				return false;

			// Cas des Corses
			if (strParam == "2A" || strParam == "2B")
			{
				// Department 2A or 2B is only accepted for a two-digit year of 76 or later, and
				// department 20 only before 76.
				if (annee < 76)
					return false;
			}

			// Cas TDS, Corses à partir de 1976 dans le Cahier DADSU
			if (strParam == "20" && annee >= 76)
				return false;
			if (strParam == "96" && annee >= 68)
				return false;

			// Huitième début du code commune
			strParam = nir.Substring(7, 3);
			if (!IsDigitsOnly(strParam))
				return false;

			// Neuvième fin du code commune – 001 – 999
			strParam = nir.Substring(10, 3);
			if (!IsDigitsOnly(strParam))
				return false;

			return true;
		}

		static public bool VerifyFrenchSIREN(string siren)
		{
			if (siren == null || siren.Length != 9)
				return false;

			return _checkLuhnAlgorithm(siren);
		}

		static public bool VerifyFrenchSIRET(string siret)
		{
			// The all-zero value passes Luhn, so it is rejected explicitly.
			if (siret == null || siret == "00000000000000" || siret.Length != 14)
				return false;

            return _checkLuhnAlgorithm(siret);
		}
    }
}
