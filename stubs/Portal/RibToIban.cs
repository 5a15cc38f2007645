// Stand-in for the declaration portal's RIB to IBAN service (the answer to PostRibToIban): a list of French RIBs
// posted as text (the CSV file that the program imports) is answered, once the addressee accepts it, with each line
// followed by the IBAN computed from its RIB, or by why the RIB is wrong. The stand-in has no bank directory: the
// BIC column stays empty.
using System.Globalization;
using System.Text;

namespace PortalStandIn
{
	internal static class RibToIban
	{
		/// <summary>
		/// Each line "…;bank;branch;account;key" (fields separated by ';', or ',' when the line has no ';'; the RIB
		/// is the last four fields) followed by ";IBAN;BIC;error"; the empty lines are left out.
		/// </summary>
		public static string Answer(string list)
		{
			StringBuilder text = new StringBuilder();
			foreach (string raw in list.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.Trim().Length == 0)
					continue;
				string sep = line.IndexOf(';') >= 0 ? ";" : ",";
				string[] f = line.Split(sep[0]);
				string iban = f.Length < 4 ? null : Iban(f[f.Length - 4].Trim(), f[f.Length - 3].Trim(), f[f.Length - 2].Trim(), f[f.Length - 1].Trim());
				text.Append(line).Append(sep).Append(iban).Append(sep).Append(sep).Append(iban == null ? "RIB incorrect" : "").Append("\r\n");
			}
			return text.ToString();
		}

		/// <summary>
		/// The IBAN of a RIB whose key is right (bank and branch codes of 5 digits, an account of 11 letters or digits,
		/// the 23 digits a multiple of 97, the account's letters counting as digits A-I 1-9, J-R 1-9, S-Z 2-9),
		/// else null: "FR", the check digits 98 - ((RIB + "FR00", letters as 10 to 35) mod 97), the RIB.
		/// </summary>
		public static string Iban(string bank, string branch, string account, string key)
		{
			account = account.ToUpperInvariant();
			if (!_digits(bank, 5) || !_digits(branch, 5) || !_digits(key, 2) || account.Length != 11)
				return null;
			StringBuilder digits = new StringBuilder();
			foreach (char c in account)
			{
				if (c >= '0' && c <= '9')
					digits.Append(c);
				else if (c >= 'A' && c <= 'Z')
					digits.Append("12345678912345678923456789"[c - 'A']);
				else
					return null;
			}
			if (_mod97(bank + branch + digits + key) != 0)
				return null;
			StringBuilder numeric = new StringBuilder();
			foreach (char c in bank + branch + account + key + "FR00")
				numeric.Append(c <= '9' ? c.ToString() : (c - 'A' + 10).ToString(CultureInfo.InvariantCulture));
			return "FR" + (98 - _mod97(numeric.ToString())).ToString("00", CultureInfo.InvariantCulture) + bank + branch + account + key;
		}

		private static int _mod97(string digits)
		{
			int rest = 0;
			foreach (char c in digits)
				rest = (rest * 10 + (c - '0')) % 97;
			return rest;
		}

		private static bool _digits(string s, int length)
		{
			if (s.Length != length)
				return false;
			foreach (char c in s)
				if (c < '0' || c > '9')
					return false;
			return true;
		}
	}
}
