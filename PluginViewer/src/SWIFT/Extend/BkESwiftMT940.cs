/*
 * Parses an MT940 statement line by line into blocks. A :20: line starts a block; :25:, :28:,
 * :28C:, :60 and :62 lines fill header fields; each :61: line adds one body line. A :86: line,
 * together with the lines after it that have no leading colon, is buffered as annex text. The
 * buffer is parsed into the last body line only when the next :61: or :62 line arrives, so it
 * lands on the transaction it follows, while a :20: line drops it unparsed. Dates become DD/MM/YY
 * and amounts get a comma and two decimals.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PluginViewer.SWIFT.Extend
{
    public class BkESwiftMT940 : BkESwiftFile
    {
        /// <summary>
        /// True while lines without a leading colon belong to the current annex text.
        /// </summary>
        bool _bAnnexe;
        StringBuilder _sbAnnexe = new StringBuilder();

        public BkESwiftMT940()
        {
            _reportName = "MT940.rdlc";
        }

        /// <summary>
        /// Turns six digits laid out as YYMMDD into DD/MM/YY by moving the pairs. A day of 00 gives
        /// empty text. The input must hold at least six characters.
        /// </summary>
        private string _formatDate(string s)
        {
            StringBuilder sb = new StringBuilder();
            sb.Length = 8;
            sb[0] = s[4];
            sb[1] = s[5];
            sb[2] = '/';
            sb[3] = s[2];
            sb[4] = s[3];
            sb[5] = '/';
            sb[6] = s[0];
            sb[7] = s[1];

            if (sb[0] == '0' && sb[1] == '0')
                sb.Length = 0;

            return sb.ToString();
        }
        /// <summary>
        /// Trims the text, uses a comma as decimal mark and pads to two decimals. Credit amounts
        /// stay unsigned and others get a leading minus. Examples: "12" gives "12,00", ".5" gives
        /// "0,50", "7," gives "7,00", and with bCredit false "12" gives "-12,00". Blank input gives
        /// "0" with no sign.
        /// </summary>
        private string _formatMontant(string s, bool bCredit)
        {
            s = s.Trim().Replace('.', ',');
            if (s.Length == 0)
                return "0";
            if(s[0] == ',')
                s = "0" + s;

            int p = s.LastIndexOf(',');
            if (p == -1)
                s += ",00";
            else
                if (p == s.Length - 1)
                    s += "00";
                else
                    if (p == s.Length - 2)
                        s += "0";
            return (bCredit ? "" : "-") + s;
        }
        /// <summary>
        /// Reads the run of digits and commas starting at q and leaves q on the first other
        /// character. For example, "1234,56NTRF" read from the 1 returns "1234,56" with q on the N.
        /// </summary>
        private string _getMontant(string s, ref int q)
        {
            int deb = q;
            while (q < s.Length && (char.IsDigit(s, q) || s[q] == ','))
                q++;
            return s.Substring(deb, q - deb);
        }
        /// <summary>
        /// Cuts the annex text into pieces that each start at a ?NN tag and run to the next tag or
        /// to the end. Text before the first tag, such as the :86: prefix, is not used. With no tag
        /// nothing is written. In every case the buffer is emptied and annex mode ends.
        /// </summary>
        private void _analyseSubLines()
        {
            List<string> subLines = new List<string>();
            string s = _sbAnnexe.ToString();
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\?[0-9][0-9]");
            System.Text.RegularExpressions.MatchCollection matches = re.Matches(s);

            System.Collections.ArrayList matchesIndex = new System.Collections.ArrayList();

            for (int i = 0; i < matches.Count; i++)
            {
                System.Text.RegularExpressions.Match m = matches[i];
                matchesIndex.Add(m.Index);
            }

            if (matchesIndex.Count > 0)
            {
                matchesIndex.Add(s.Length);

                for (int i = 0; i < matchesIndex.Count - 1; i++)
                {
                    int deb = (int)matchesIndex[i];
                    int fin = (int)matchesIndex[i + 1];
                    string sl = s.Substring(deb, fin - deb);
                    subLines.Add(sl);
                }
                string transaction = "";
                string montant = "";
                string transaction2 = "";
                string transaction1 = "";

                BkESwiftLine line = GetLine(BkESwiftGroupType.Body);

                // Tags 20 to 29 that match the /XXXX/ pattern with OCMT or EXCH become labelled
                // amounts, and other tags in that range add their text after the tag. Tag 00 text
                // is kept, with the last one winning. Tags 32 and 33 are joined line by line, and
                // all other tags are ignored.
                foreach (string sl in subLines)
                {
                    int result = 0;
                    int.TryParse(sl.Substring(1, 2), out result);
                    if (result >= 20 && result <= 29)
                    {
                        // Group 1 is the four-letter code, group 2 any letters in front of the
                        // number, and group 3 the number before the closing slash. For example,
                        // ?20/OCMT/EUR12,5/ gives "Montant d'origine : 12,50 EUR".
                        System.Text.RegularExpressions.Regex re1 = new System.Text.RegularExpressions.Regex(@"^\?[0-9][0-9]/([A-Z][A-Z][A-Z][A-Z])/([A-Z]*)([0-9.,]+)/");
                        System.Text.RegularExpressions.Match ma1 = re1.Match(sl);
                        if (ma1.Success)
                        {
                            string s1 = ma1.Groups[1].Value;
                            if (s1 == "OCMT")
                            {
                                if (montant.Length > 0)
                                    montant += '\n';
                                montant += "Montant d'origine : ";
                                string dev = "";
                                string m1 = ma1.Groups[2].Value;
                                if (ma1.Groups.Count > 3)
                                {
                                    dev = ma1.Groups[2].Value;
                                    m1 = ma1.Groups[3].Value;
                                    montant += _formatMontant(m1, true) + " " + dev;
                                }
                                else
                                    montant += _formatMontant(m1, true);
                            }
                            else if (s1 == "EXCH")
                            {
                                if (montant.Length > 0)
                                    montant += '\n';
                                montant += "Cours de change : ";
                                string m1 = ma1.Groups[3].Value;
                                montant += _formatMontant(m1, true);
                            }
                        }
                        else if (sl.Length > 3)
                        {
                            if (transaction.Length > 0)
                                transaction += '\n';
                            transaction += sl.Substring(3);
                        }
                    }
                    else if (result == 0)
                    {
                        transaction2 = sl.Substring(3);
                    }
                    else if (result == 32 || result == 33)
                    {
                        if (transaction1 != "")
                            transaction1 += '\n';
                        transaction1 += sl.Substring(3);
                    }
                }
                // Field 5 is built from the tag 00 text, then the 20-29 texts, then the labelled
                // amounts, each on its own line. The tag 00 text also goes alone to field 3, and
                // the 32/33 text goes to field 6.
                if (transaction2 != "")
                {
                    if (transaction != "")
                        transaction = transaction2 + "\n" + transaction;
                    else
                        transaction = transaction2;
                }
                if (montant != "")
                {
                    if (transaction == "")
                        transaction = montant;
                    else
                        transaction = transaction + "\n" + montant;
                }

                line.SetRawField(3, transaction2);
                line.SetRawField(5, transaction);
                line.SetRawField(6, transaction1);
            }
            _sbAnnexe.Length = 0;
            _bAnnexe = false;
        }
        /// <summary>
        /// Branch order matters: the annex test runs before the tag tests, so in annex mode any
        /// line without a leading colon is buffered. Lines that match no branch are ignored.
        /// </summary>
        protected override void _processLine(string sLine)
        {
            // Closing balance. Index 5 is the C/D mark after the :62x: tag, and the amount starts
            // at 15, after six date digits and three currency letters, as in :62F:C, date,
            // EUR1234,56. Pending annex text is parsed first so it goes to the last transaction.
            if (sLine.StartsWith(":62"))
            {
                _analyseSubLines();

                bool bc = sLine[5] == 'C';
                string montant = _formatMontant(sLine.Substring(15), bc);
                SetField(BkESwiftGroupType.Header, 6, montant);
            }
            else if (sLine.StartsWith(":61:"))
            {
                // Annex text is flushed to the previous transaction before the new body line is
                // added.
                _analyseSubLines();

                AddLine(BkESwiftGroupType.Body);

                string date = _formatDate(sLine.Substring(4, 6));

                // An optional four-digit entry date follows the value date at 4-9, and its year is
                // taken from the value date.
                string date2 = "";
                int q = 10;
                if (char.IsDigit(sLine[q]))
                {
                    date2 = _formatDate(sLine.Substring(4, 2) + sLine.Substring(q, 4));
                    q = 14;
                }

                // C means credit, and RD is also counted as credit. The mark is then skipped, and
                // a non-digit character before the amount is kept as code.
                bool bc = sLine[q] == 'C';
                if (!bc && sLine.Substring(q, 2) == "RD")
                {
                    bc = true;
                    q++;
                }
                q++;
                string code = "";
                if (!char.IsDigit(sLine, q))
                {
                    code = sLine.Substring(q, 1);
                    q++;
                }
                // The amount is always formatted unsigned; the sign is shown by the column
                // instead, with debit in field 8 and credit in field 9.
                string montant = _formatMontant(_getMontant(sLine, ref q), true);

                // Skips the character right after the amount and takes the next three as code2;
                // the reference starts after them. Example: from index 14,
                // D1234,56NTRFREF123//BANKREF gives a debit of 1234,56, code2 TRF and reference
                // REF123.
                string code2 = sLine.Substring(q + 1, 3);
                q += 4;
                string reference = sLine.Substring(q);
                // The reference is cut at "//", and NONREF becomes empty only when a "//" part is
                // present.
                if (reference.IndexOf("//") != -1)
                {
                    int indx = reference.IndexOf("//");
                    reference = reference.Substring(0, indx);
                    if (reference == "NONREF")
                        reference = "";
                }

                SetField(BkESwiftGroupType.Body, 0, date);
                SetField(BkESwiftGroupType.Body, 1, date2);
                SetField(BkESwiftGroupType.Body, 2, code);
                SetField(BkESwiftGroupType.Body, 4, reference);
                SetField(BkESwiftGroupType.Body, 7, code2);
                SetField(BkESwiftGroupType.Body, 8, bc ? "" : montant);
                SetField(BkESwiftGroupType.Body, 9, bc ? montant : "");
            }
            else if ((_bAnnexe && !sLine.StartsWith(":")) || sLine.StartsWith(":86:"))
            {
                // Lines are joined with no separator after trailing spaces are cut, so a piece can
                // run straight into the next line's text.
                _sbAnnexe.Append(sLine.TrimEnd());
                _bAnnexe = true;
            }
            else if (sLine.StartsWith(":20:"))
            {
                // Unparsed annex text left from the previous block is dropped before the new block
                // starts.
                _sbAnnexe.Length = 0;
                _bAnnexe = false;
                AddBlock();
            }
            else if (sLine.StartsWith(":25:"))
            {
                // Text between the tag and the first slash goes to header field 2, and the rest
                // goes to field 4. For example, :25:ABC/123 gives ABC and 123. Without a slash,
                // field 2 is empty and the whole rest goes to field 4.
                int i = sLine.IndexOf('/');
                string note = i != -1 ? sLine.Substring(4, i - 4) : "";
                string banque = sLine.Substring(i != -1 ? i + 1 : 4).Trim();
                SetField(BkESwiftGroupType.Header, 2, note);
                SetField(BkESwiftGroupType.Header, 4, banque);
            }
            else if (sLine.StartsWith(":28:"))
            {
                // Keeps the part before any slash as header field 0.
                sLine = sLine.Trim();
                string banque = sLine.Substring(4);
                int i = banque.IndexOf('/');
                if (i != -1)
                    banque = banque.Substring(0, i);

                SetField(BkESwiftGroupType.Header, 0, banque);
            }
            else if (sLine.StartsWith(":28C:"))
            {
                // Same as :28: but after the five-character tag, and only the case without a slash
                // is trimmed.
                int i = sLine.IndexOf('/');
                string banque = i != -1 ? sLine.Substring(5, i - 5) : sLine.Substring(5).Trim();

                SetField(BkESwiftGroupType.Header, 0, banque);

            }
            else if (sLine.StartsWith(":60"))
            {
                // Opening balance with the same layout as :62: mark at 5, date at 6-11, currency
                // at 12-14, amount from 15. These fill header fields 1, 3 and 5.
                bool bc = sLine[5] == 'C';
                string date = _formatDate(sLine.Substring(6, 6));
                string dev = sLine.Substring(12, 3);
                string montant = _formatMontant(sLine.Substring(15), bc);

                SetField(BkESwiftGroupType.Header, 1, date);
                SetField(BkESwiftGroupType.Header, 3, dev);
                SetField(BkESwiftGroupType.Header, 5, montant);

            }
            else if (sLine.StartsWith("?"))
            {
                // A line starting with ? reaches this branch only outside annex mode. It switches
                // annex mode on and is processed again, so it falls into the annex branch and is
                // buffered.
                _bAnnexe = true;
                _processLine(sLine);
            }
        }
    }
}
