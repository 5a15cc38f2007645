/*
 * Rebuilds fixed-width records into display blocks. ProcessLine feeds records one at a time and
 * dispatches each on its two-character prefix. A "31" record opens a GroupRemise, "33" records
 * attach transactions to it, and a "35" record closes it. At that point the group either merges
 * into the previous group, when contract, date and currency match, or starts a new block with its
 * own header. _currentGroup and _previousGroup carry state between calls, so records must arrive
 * in file order. Each block gets one header line, body lines for its transactions (or one summary
 * line in the date-value parser) and a footer of signed totals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace PluginViewer.CFONB
{
    public class BkECFonbFileDCM : BkECFonbFile
    {
        /// <summary>
        /// Holds one parsed "33" record. The constructor copies the processing date and number from
        /// its group and adds itself to that group's Transactions, so creating it is enough to
        /// attach it. The caller then fills the remaining fields.
        /// </summary>
        private class GroupLineTransaction
        {
            public GroupRemise GroupRemise;
            public bool Credit;
            public Decimal Montant;
            public Decimal Commission;
            public string RefDocument;
            public string CarteBancaire;
            public string DateVente;
            public string DateTraitement;
            public string NumRemise;

            /// <summary>
            /// Body line that shows this transaction. It stays null until _updateLine first renders
            /// it and is then reused, so later renders update the same line instead of adding
            /// another.
            /// </summary>
            public BkECFonbLine Line = null;

            public GroupLineTransaction(GroupRemise gr)
            {
                GroupRemise = gr;
                DateTraitement = gr.DateTraitement;
                NumRemise = gr.NumRemise;
                gr.Transactions.Add(this);
            }
        }

        /// <summary>
        /// Records from one "31" up to its closing "35", with the totals and period that the block
        /// header and footer display.
        /// </summary>
        private class GroupRemise
        {
            public string Label;
            public string Contrat;
            public string Date;
            public string Devise;
            public Decimal Montant;
            public Decimal Commission;
            public int NbFacture;
            public int NbRemise;
            public DateTime DebutPeriod;
            public DateTime FinPeriod;

            public string DateTraitement;
            public string NumRemise;

            public List<GroupLineTransaction> Transactions = new List<GroupLineTransaction>();

            public GroupRemise()
            {

            }

            /// <summary>
            /// Adds another group's totals and counts into this one. Only the date-value parser
            /// uses it, and there the current group absorbs the previous one.
            /// </summary>
            public void Merge(GroupRemise r)
            {
                Montant += r.Montant;
                Commission += r.Commission;
                NbFacture += r.NbFacture;
                NbRemise += r.NbRemise;
            }

            /// <summary>
            /// Takes over another group's transactions and widens this group's period to cover
            /// both: the earlier start and the later end win, so a group on day 3 merged with one
            /// on day 5 spans day 3 to day 5. Totals are not summed here, because the footer
            /// recomputes them from the transactions.
            /// </summary>
            public void MergeTransaction(GroupRemise r)
            {
                Transactions.AddRange(r.Transactions);
                if (DebutPeriod > r.DebutPeriod)
                    DebutPeriod = r.DebutPeriod;
                if (FinPeriod < r.FinPeriod)
                    FinPeriod = r.FinPeriod;
            }
        }


        /// <summary>
        /// Group filled by the records since the last "31"; null until the first group starts.
        /// </summary>
        private GroupRemise _currentGroup;
        /// <summary>
        /// Group closed before _currentGroup. A matching "35" can merge into it, and its lines are
        /// written once more before a new block starts.
        /// </summary>
        private GroupRemise _previousGroup;
        /// <summary>
        /// Maps three-digit numeric currency codes to three-letter codes for display; null and
        /// unknown codes are shown unchanged.
        /// </summary>
        private Dictionary<string, string> _dicoDevises;

        public BkECFonbFileDCM(BkECFonbFichierDefinition def)
            : base(def)
        {
            _dicoDevises = new Dictionary<string, string>();
            _dicoDevises.Add("124", "CAD");
            _dicoDevises.Add("840", "USD");
            _dicoDevises.Add("826", "GBP");
            _dicoDevises.Add("978", "EUR");
            _dicoDevises.Add("036", "AUD");
            _dicoDevises.Add("756", "CHF");
            _dicoDevises.Add("392", "JPY");
        }

        private string _displayDevise(string s)
        {
            if(s != null && _dicoDevises.ContainsKey(s))
                return _dicoDevises[s];
            return s;
        }

        /// <summary>
        /// Parses a ddmmyy field with a sliding century: a two-digit year above 50 maps to 19xx and
        /// any other to 20xx, so 51 gives 1951 and 50 gives 2050. Non-digit text or an impossible
        /// day or month throws.
        /// </summary>
        private DateTime _convertToDate(string s)
        {
            int jj = int.Parse(s.Substring(0, 2));
            int mm = int.Parse(s.Substring(2, 2));
            int yyyy = int.Parse(s.Substring(4, 2));
            if (yyyy > 50)
                yyyy += 1900;
            else
                yyyy += 2000;
            return new DateTime(yyyy, mm, jj);
        }

        /// <summary>
        /// Rearranges the first six characters ddmmyy into dd/mm/yy without checking them, so
        /// "123456" becomes "12/34/56". A day of "00" gives an empty string, so zero-filled date
        /// fields display blank. The input needs at least six characters.
        /// </summary>
        private string _formatDate(string s)
        {
            StringBuilder sb = new StringBuilder();
            // Growing Length to 8 pads the builder with null characters so each index can be
            // assigned directly.
            sb.Length = 8;
            sb[0] = s[0];
            sb[1] = s[1];
            sb[2] = '/';
            sb[3] = s[2];
            sb[4] = s[3];
            sb[5] = '/';
            sb[6] = s[4];
            sb[7] = s[5];
            if (sb[0] == '0' && sb[1] == '0')
                sb.Length = 0;
            return sb.ToString();
        }

        /// <summary>
        /// Formats as dd/mm/yy and keeps only the last two digits of the year, padded to two, so a
        /// year of 2005 gives "05".
        /// </summary>
        private string _formatDate(DateTime dt)
        {
            string jj = dt.Day.ToString();       // Display just two digits.
            if (jj.Length == 1)
                jj = "0" + jj;
            string mm = dt.Month.ToString();       // Display just two digits.
            if (mm.Length == 1)
                mm = "0" + mm;
            int y = dt.Year - (dt.Year / 100) * 100;
            string yy = y.ToString();       // Display just two digits.
            if (yy.Length == 1)
                yy = "0" + yy;
            return jj + "/" + mm + "/" + yy;
        }

        /// <summary>
        /// Two fixed decimals with the current culture's separator and no grouping, so 1234.5
        /// prints as "1234,50" under a French culture and "1234.50" under an English one.
        /// </summary>
        private string _formatMontant(Decimal d)
        {
            NumberFormatInfo ni = CultureInfo.CurrentCulture.NumberFormat;
            return d.ToString("#0.00", ni);
        }

        /// <summary>
        /// Skips leading zeros and spaces before parsing, so "000120" gives 120. A field made only
        /// of zeros or spaces leaves an empty string, which int.Parse rejects with a
        /// FormatException.
        /// </summary>
        private int _convertToInt(string s)
        {
            int i = 0;
            for (; i < s.Length && (s[i] == '0' || s[i] == ' '); i++) { }
            return int.Parse(s.Substring(i, s.Length - i));
        }

        /// <summary>
        /// Same stripping as _convertToInt, but an all-zero or blank field gives 0; the digits are
        /// parsed as they are, so no decimal point is inserted here.
        /// </summary>
        private Decimal _convertToDecimal(string s)
        {
            int i = 0;
            for (; i < s.Length && (s[i] == '0' || s[i] == ' '); i++) { }
            if (i == s.Length)
                return 0;
            return Decimal.Parse(s.Substring(i, s.Length - i));
        }

        /// <summary>
        /// Writes a group's summary into one body line: NbRemise, NbFacture, date, currency, gross,
        /// commission and net. Net is Montant minus Commission, so 100.00 and 2.50 give 97.50.
        /// </summary>
        private void _updateLineDateValeur(GroupRemise r, BkECFonbLine lineBody)
        {
            lineBody.SetRawField(0, r.NbRemise.ToString());
            lineBody.SetRawField(1, r.NbFacture.ToString());
            lineBody.SetRawField(2, r.Date);
            lineBody.SetRawField(3, _displayDevise(r.Devise));
            lineBody.SetRawField(4, _formatMontant(r.Montant));
            lineBody.SetRawField(5, _formatMontant(r.Commission));
            lineBody.SetRawField(6, _formatMontant(r.Montant - r.Commission));
        }

        /// <summary>
        /// Creates a footer line from the first footer definition if the block has none, then fills
        /// the first one from the transactions rather than from r.Montant. Credits add and debits
        /// subtract, so a credit of 100 with commission 2 and a debit of 30 with commission 1 give
        /// 70, 1 and a net of 69.
        /// </summary>
        private void _updateFooter(GroupRemise r, BkECFonbBlock block)
        {
            BkECFonbLine footerLine = null;
            if (block.Footer.Count == 0)
                block.Footer.AddLine(this._definition.ListePied[0]);
            footerLine = block.Footer[0];
            footerLine.SetRawField(0, _displayDevise(r.Devise));
            footerLine.SetRawField(1, r.Date);

            Decimal montant = 0;
            Decimal commission = 0;
            Decimal totalnet = 0;
            for (int i = 0; i < r.Transactions.Count; i++)
            {
                montant += (r.Transactions[i].Credit ? 1 : -1) * r.Transactions[i].Montant;
                commission += (r.Transactions[i].Credit ? 1 : -1) * r.Transactions[i].Commission;
            }
            totalnet = montant - commission;
            footerLine.SetRawField(2, _formatMontant(montant));
            footerLine.SetRawField(3, _formatMontant(commission));
            footerLine.SetRawField(4, _formatMontant(totalnet));
        }

        /// <summary>
        /// Renders every transaction of the group into the block's body. A line from the first
        /// movement definition is added only for transactions not yet shown, so a call after a
        /// merge rewrites existing lines and appends only the new ones.
        /// </summary>
        private void _updateLine(GroupRemise r, BkECFonbBlock block)
        {
            for (int i = 0; i < r.Transactions.Count; i++)
            {
                if (r.Transactions[i].Line == null)
                    r.Transactions[i].Line = block.Body.AddLine(this._definition.ListeMouvement[0]);
                BkECFonbLine line = r.Transactions[i].Line;
                line.SetRawField(0, r.Transactions[i].NumRemise);
                line.SetRawField(1, r.Transactions[i].DateTraitement);
                line.SetRawField(2, r.Transactions[i].RefDocument);
                line.SetRawField(3, r.Transactions[i].CarteBancaire);
                line.SetRawField(4, _formatMontant(r.Transactions[i].Montant));
                line.SetRawField(5, _formatMontant(r.Transactions[i].Commission));
                line.SetRawField(6, (r.Transactions[i].Credit ? "C" : "D"));
                line.SetRawField(7, r.Transactions[i].DateVente);
            }
        }

        /// <summary>
        /// Every record is handled by the transaction-level parser.
        /// </summary>
        public override void ProcessLine(string sLine)
        {
            _processLineTransaction(sLine);
        }

        /// <summary>
        /// Dispatches one record on its two-character prefix. A "33" record needs a group opened by
        /// an earlier "31"; otherwise the GroupLineTransaction constructor dereferences a null
        /// group.
        /// </summary>
        private void _processLineTransaction(string sLine)
        {
            // Fichier DCM
            if (sLine.StartsWith("35"))
            {
                // A "35" with no open group starts a first group and its block directly, with no
                // transactions, no label and no footer.
                if (_currentGroup == null)
                {
                    _previousGroup = null;
                    _currentGroup = new GroupRemise();
                    _currentGroup.Contrat = sLine.Substring(49, 7);
                    _currentGroup.Date = this._formatDate(sLine.Substring(56, 6));
                    _currentGroup.DebutPeriod = this._convertToDate(sLine.Substring(81, 6));
                    _currentGroup.FinPeriod = _currentGroup.DebutPeriod;

                    _currentBlock = this.AddBlock();
                    _blocks.Add(_currentBlock);

                    _currentBlock.Header.AddLine(this._definition.ListeEntete[0]);
                    BkECFonbLine lineHeader = _currentBlock.Header[0];
                    lineHeader.SetRawField(0, _currentGroup.Contrat);
                    lineHeader.SetRawField(1, _formatDate(_currentGroup.DebutPeriod));
                    lineHeader.SetRawField(2, _formatDate(_currentGroup.FinPeriod));
                    lineHeader.SetRawField(3, _currentGroup.Label);
                }
                else
                {
                    // Closing record of a group opened by "31". The contract, date and a one-day
                    // period come from fixed positions of this line and are set before the merge
                    // test.
                    _currentGroup.Contrat = sLine.Substring(49, 7);
                    _currentGroup.Date = this._formatDate(sLine.Substring(56, 6));
                    _currentGroup.DebutPeriod = this._convertToDate(sLine.Substring(81, 6));
                    _currentGroup.FinPeriod = _currentGroup.DebutPeriod;
                    
                    // Consecutive groups with the same contract, date and currency share one
                    // block. The current transactions move into the previous group, which becomes
                    // current again, and its lines, footer and header period are refreshed in the
                    // block already shown.
                    if (_previousGroup != null
                        && _previousGroup.Contrat == _currentGroup.Contrat 
                        && _previousGroup.Date == _currentGroup.Date 
                        && _previousGroup.Devise == _currentGroup.Devise)
                    {
                        _previousGroup.MergeTransaction(_currentGroup);
                        _currentGroup = _previousGroup;
                        _updateLine(_currentGroup, _currentBlock);
                        _updateFooter(_currentGroup, _currentBlock);
                        _currentBlock.Header[0].SetRawField(1, _formatDate(_currentGroup.DebutPeriod));
                        _currentBlock.Header[0].SetRawField(2, _formatDate(_currentGroup.FinPeriod));
                    }
                    else
                    {
                        // Otherwise the previous group's lines and footer are written once more
                        // into _currentBlock, which is still that group's block at this point. A
                        // fresh block is then created for this group.
                        if (_previousGroup != null)
                        {
                            _updateLine(_previousGroup, _currentBlock);
                            _updateFooter(_previousGroup, _currentBlock);
                        }

                        _currentBlock = this.AddBlock();
                        _blocks.Add(_currentBlock);

                        _currentBlock.Header.AddLine(this._definition.ListeEntete[0]);
                        BkECFonbLine lineHeader = _currentBlock.Header[0];
                        lineHeader.SetRawField(0, _currentGroup.Contrat);
                        lineHeader.SetRawField(1, _formatDate(_currentGroup.DebutPeriod));
                        lineHeader.SetRawField(2, _formatDate(_currentGroup.FinPeriod));
                        lineHeader.SetRawField(3, _currentGroup.Label);

                        _updateLine(_currentGroup, _currentBlock);
                        _updateFooter(_currentGroup, _currentBlock);
                    }
                }
            }
            else if (sLine.StartsWith("31"))
            {
                // A "31" record renders nothing. It shelves the current group as previous and
                // opens a new one, whose processing date and number are later copied into each
                // transaction it receives.
                _previousGroup = _currentGroup;
                _currentGroup = new GroupRemise();
                _currentGroup.Label = sLine.Substring(167, 64);
                _currentGroup.NumRemise = sLine.Substring(95, 6);
                _currentGroup.DateTraitement = this._formatDate(sLine.Substring(101, 6));
                _currentGroup.Devise = sLine.Substring(121, 3);
            }
            else if (sLine.StartsWith("33"))
            {
                // The constructor adds the transaction to _currentGroup. The credit flag is a
                // single 'C' at index 117, and both amounts are parsed as raw digits.
                GroupLineTransaction lineTransaction = new GroupLineTransaction(_currentGroup);
                lineTransaction.RefDocument = sLine.Substring(118, 12);
                lineTransaction.CarteBancaire = sLine.Substring(56, 19);
                lineTransaction.Credit = sLine[117] == 'C';
                lineTransaction.Montant = _convertToDecimal(sLine.Substring(101, 16));
                lineTransaction.Commission = _convertToDecimal(sLine.Substring(81, 16));
                lineTransaction.DateVente = _formatDate(sLine.Substring(75, 6));
            }
        }

        /// <summary>
        /// Alternative parser that keeps one summary line per group instead of one line per
        /// transaction. "33" records only add their signed amounts to the group, and "35" records
        /// write or update the summary line through _updateLineDateValeur.
        /// </summary>
        private void _processLineDateValue(string sLine)
        {
            // Fichier DCM
            if (sLine.StartsWith("35"))
            {
                if (_currentGroup == null) // definition du groupe
                {
                    // Without a preceding "31", the currency and totals come from the "35" record
                    // itself, each total being the difference of two 16-character fields.
                    _previousGroup = null;
                    _currentGroup = new GroupRemise();
                    _currentGroup.NbRemise = 1;
                    _currentGroup.Label = "";
                    _currentGroup.Devise = sLine.Substring(151, 3);
                    _currentGroup.Montant = _convertToDecimal(sLine.Substring(103, 16)) - _convertToDecimal(sLine.Substring(87, 16));
                    _currentGroup.Commission = _convertToDecimal(sLine.Substring(119, 16)) - _convertToDecimal(sLine.Substring(135, 16));
                }
                _currentGroup.Contrat = sLine.Substring(49, 7);
                _currentGroup.Date = this._formatDate(sLine.Substring(56, 6));
                // NbFacture is the sum of two six-character counts; an all-zero count makes
                // _convertToInt throw.
                _currentGroup.NbFacture =
                    this._convertToInt(sLine.Substring(220, 6))
                    + this._convertToInt(sLine.Substring(226, 6));

                // Merge dans le groupe precedent ?
                if (_previousGroup != null
                    && _previousGroup.Contrat == _currentGroup.Contrat 
                    && _previousGroup.Date == _currentGroup.Date 
                    && _previousGroup.Devise == _currentGroup.Devise)
                {
                    // The current group absorbs the previous one, the reverse of the transaction
                    // path, and rewrites the last body line, which still shows the previous group.
                    // Three matching groups in a row give NbRemise 1, then 2, then 3.
                    _currentGroup.Merge(_previousGroup);
                    this._updateLineDateValeur(_currentGroup, _currentBlock.Body[_currentBlock.Body.Count-1]);
                }
                else
                {
                    // NbRemise restarts at 1. A new block with its own summary line is started
                    // only for the first group or when the contract changes.
                    _currentGroup.NbRemise = 1;
                    if(_previousGroup == null || _previousGroup.Contrat != _currentGroup.Contrat)
                    {
                        // Before switching blocks, the previous group's final totals are written
                        // to the last line of its block.
                        if (_previousGroup != null)
                            this._updateLineDateValeur(_previousGroup, _currentBlock.Body[_currentBlock.Body.Count - 1]);
                        // On ajoute un nouveau block
                        _currentBlock = this.AddBlock();
                        _blocks.Add(_currentBlock);
                        _currentBlock.Header.AddLine(this._definition.ListeEntete[0]);
                        BkECFonbLine lineHeader = _currentBlock.Header[0];
                        lineHeader.SetRawField(0, _currentGroup.Contrat);
                        // This header takes the date at index 81 of the "35" line as formatted
                        // text and puts the label in field 2, unlike the transaction path's four
                        // header fields.
                        lineHeader.SetRawField(1, this._formatDate(sLine.Substring(81, 6)));
                        lineHeader.SetRawField(2, _currentGroup.Label);
                        // Ajouter une ligne date valeur dans le block ?
                        _currentBlock.Body.AddLine(this._definition.ListeMouvement[0]);
                        this._updateLineDateValeur(_currentGroup, _currentBlock.Body[_currentBlock.Body.Count - 1]);
                    }
                }
            }
            // Fichier DCM
            else if (sLine.StartsWith("31"))
            {
                _previousGroup = _currentGroup;
                _currentGroup = new GroupRemise();
                // A new group starts at 0, so this sets NbRemise to 1.
                _currentGroup.NbRemise++;
                _currentGroup.Label = sLine.Substring(167, 64);
                _currentGroup.Devise = sLine.Substring(121, 3);
            }
            else if (sLine.StartsWith("33"))
            {
                bool credit = sLine[117] == 'C';
                // Credits add and debits subtract, so a credit of 50 followed by a debit of 20
                // leaves Montant at 30.
                _currentGroup.Montant += (credit ? 1 : (-1)) * _convertToDecimal(sLine.Substring(101, 16));
                _currentGroup.Commission += (credit ? 1 : (-1)) * _convertToDecimal(sLine.Substring(81, 16));
            }
        }
    }
}
