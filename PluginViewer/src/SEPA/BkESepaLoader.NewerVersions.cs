/*
 * Maps the newer SEPA schema versions into the loader's BkESepaFile model. One _processFile
 * overload turns a pain.001.001.03 document into payment infos, each holding its credit-transfer
 * transactions. The other turns a pain.008.001.02 document into a Header line, one Body line per
 * direct debit, and a Footer line with the total. CreateDatasource calls them once per
 * deserialized document on the same file, so several documents accumulate into one model.
 * _parseNumEmetteur supplies the issuer number for the direct-debit header.
 */
using System;
using System.Xml.Serialization;
using PluginViewer.SEPA.Xsd.pain00800102;

namespace PluginViewer.SEPA
{ 
    partial class BkESepaLoader
    {
        /// <summary>
        /// Copies the group creation date first. Then, for each payment instruction, it adds one
        /// info holding the execution date and the debtor, and under that info one transaction per
        /// credit transfer. ToShortDateString formats dates in the current culture.
        /// </summary>
        private void _processFile(BkESepaFile file, Xsd.pain00100103.Document doc)
        {
            file.Header.DateCreate = doc.CstmrCdtTrfInitn.GrpHdr.CreDtTm.ToShortDateString();

            // Traitement des infos
            for (int i = 0; i < doc.CstmrCdtTrfInitn.PmtInf.Length; ++i)
            {
                Xsd.pain00100103.PaymentInstructionInformation3 pmtInfo = doc.CstmrCdtTrfInitn.PmtInf[i];

                BkESepaPaymentInfo info = file.AddInfo();

                info.DatePref = pmtInfo.ReqdExctnDt.ToShortDateString();
                info.DebtorName = pmtInfo.Dbtr.Nm;

                // The debtor account is a choice element. A generic identification contributes its
                // Id, and any other choice is stored through ToString.
                if (pmtInfo.DbtrAcct.Id.Item is Xsd.pain00100103.GenericAccountIdentification1)
                {
                    info.DebtorAccount = ((Xsd.pain00100103.GenericAccountIdentification1)pmtInfo.DbtrAcct.Id.Item).Id.ToString();
                }
                else
                {
                    info.DebtorAccount = pmtInfo.DbtrAcct.Id.Item.ToString();
                }

                // Traitement des transactions
                for (int j = 0; j < pmtInfo.CdtTrfTxInf.Length; ++j)
                {
                    Xsd.pain00100103.CreditTransferTransactionInformation10 cdtTrfTxInf = pmtInfo.CdtTrfTxInf[j];

                    BkESepaPaymentTransaction tr = info.AddTransactions();

                    // The amount choice is cast directly. If Amt holds any other type, an
                    // InvalidCastException is thrown and the load of this document stops.
                    tr.Amount = ((Xsd.pain00100103.ActiveOrHistoricCurrencyAndAmount)cdtTrfTxInf.Amt.Item).Value.ToString();
                    tr.Currency = ((Xsd.pain00100103.ActiveOrHistoricCurrencyAndAmount)cdtTrfTxInf.Amt.Item).Ccy;

                    tr.CreditorName = cdtTrfTxInf.Cdtr.Nm;
                    if (cdtTrfTxInf.CdtrAcct.Id.Item is Xsd.pain00100103.GenericAccountIdentification1)
                    {
                        tr.CreditorAccount = ((Xsd.pain00100103.GenericAccountIdentification1)cdtTrfTxInf.CdtrAcct.Id.Item).Id.ToString();
                    }
                    else
                    {
                        tr.CreditorAccount = cdtTrfTxInf.CdtrAcct.Id.Item.ToString();
                    }

                    tr.Ref = cdtTrfTxInf.PmtId.InstrId;
                    tr.RefTrade = cdtTrfTxInf.PmtId.EndToEndId;

                    // Remonter en Info le premier des RemittanceInformation
                    if (cdtTrfTxInf.RmtInf != null && cdtTrfTxInf.RmtInf.Ustrd != null && cdtTrfTxInf.RmtInf.Ustrd.Length > 0)
                    {
                        // Only the first unstructured remittance line is kept here, whereas the
                        // direct-debit path joins all of them. Without RmtInf, Info keeps the
                        // value that AddTransactions gave it.
                        tr.Info = cdtTrfTxInf.RmtInf.Ustrd[0];
                    }
                }
            }
        }

        /// <summary>
        /// Returns the BIC or BEI of an organisation identification. For any other choice item it
        /// returns an empty string.
        /// </summary>
        private string _parseNumEmetteur(Party6Choice p)
        {
            Object o = p.Item;

            if (o is Xsd.pain00800102.OrganisationIdentification4)
            {
                Xsd.pain00800102.OrganisationIdentification4 pi = (Xsd.pain00800102.OrganisationIdentification4)o;
                return pi.BICOrBEI;
            }

            return "";
        }

        /// <summary>
        /// Lines are emitted in a fixed order per document: Header, then the Body lines in document
        /// order, then Footer. All three kinds carry the current file.NbBlocks, which is only
        /// incremented after the footer, so the next document starts a new block.
        /// </summary>
        private void _processFile(BkESepaFile file, Xsd.pain00800102.Document doc)
        {
            BkESepaLine header = new BkESepaLine(file.NbBlocks, "Header", file);
            file.Lines.Add(header);

            string dateCreate = doc.CstmrDrctDbtInitn.GrpHdr.CreDtTm.ToShortDateString();
            string emName = doc.CstmrDrctDbtInitn.GrpHdr.InitgPty.Nm;
            string emNum = "";

            // Without an initiating-party Id, Champ2 stays empty unless a matching creditor below
            // fills it.
            if (doc.CstmrDrctDbtInitn.GrpHdr.InitgPty.Id != null)
            {
                emNum = _parseNumEmetteur(doc.CstmrDrctDbtInitn.GrpHdr.InitgPty.Id);
            }

            // Sums every debit of every payment instruction in this document only. A new call
            // starts again from zero.
            decimal totalAmount = 0;

            header.Champ3 = dateCreate;
            header.Champ1 = emName;
            header.Champ2 = emNum;

            // Traitement des infos
            for (int i = 0; i < doc.CstmrDrctDbtInitn.PmtInf.Length; ++i)
            {
                Xsd.pain00800102.PaymentInstructionInformation4 pmtInfo = doc.CstmrDrctDbtInitn.PmtInf[i];

                string creditorName = pmtInfo.Cdtr.Nm;
                string creditorAccount = "";

                if (pmtInfo.CdtrAcct.Id.Item is Xsd.pain00800102.GenericAccountIdentification1)
                {
                    creditorAccount = ((Xsd.pain00800102.GenericAccountIdentification1)pmtInfo.CdtrAcct.Id.Item).Id.ToString();
                }
                else
                {
                    creditorAccount = pmtInfo.CdtrAcct.Id.Item.ToString();
                }

                string creditorBank = "";

                // The agent's BIC takes precedence over its other identification. If there is
                // neither, or no agent at all, the bank part stays empty.
                if (pmtInfo.CdtrAgt != null)
                {
                    if (pmtInfo.CdtrAgt.FinInstnId.BIC != null)
                    {
                        creditorBank = pmtInfo.CdtrAgt.FinInstnId.BIC;
                    }
                    else if (pmtInfo.CdtrAgt.FinInstnId.Othr != null)
                    {
                        creditorBank = pmtInfo.CdtrAgt.FinInstnId.Othr.Id;
                    }
                }

                // When the creditor name equals the initiating party's name (exact, case-sensitive
                // comparison), the header takes that creditor's account. If the creditor has an
                // Id, it also replaces the issuer number. When several instructions match, the
                // last one wins.
                if (emName == creditorName)
                {
                    header.Champ4 = creditorAccount;

                    if (pmtInfo.Cdtr.Id != null)
                    {
                        header.Champ2 = this._parseNumEmetteur(pmtInfo.Cdtr.Id);
                    }
                }

                string datePref = pmtInfo.ReqdColltnDt.ToShortDateString();

                // Traitement des transactions
                for (int j = 0; j < pmtInfo.DrctDbtTxInf.Length; ++j)
                {
                    Xsd.pain00800102.DirectDebitTransactionInformation9 drctDbtTxInf = pmtInfo.DrctDbtTxInf[j];

                    string ref_ = drctDbtTxInf.PmtId.InstrId;
                    string refTrade = drctDbtTxInf.PmtId.EndToEndId;
                    string info = "";

                    // All unstructured remittance lines are joined with newlines. For example, the
                    // lines "A" and "B" give "A\nB".
                    if (drctDbtTxInf.RmtInf != null && drctDbtTxInf.RmtInf.Ustrd != null && drctDbtTxInf.RmtInf.Ustrd.Length > 0)
                    {
                        info = string.Join("\n", drctDbtTxInf.RmtInf.Ustrd);
                    }

                    decimal amount = drctDbtTxInf.InstdAmt.Value;
                    string currency = drctDbtTxInf.InstdAmt.Ccy;

                    // Compatibilité avec le second moteur SEPA
                    if (drctDbtTxInf.DrctDbtTx != null && drctDbtTxInf.DrctDbtTx.MndtRltdInf != null && string.IsNullOrEmpty(ref_))
                    {
                        if (drctDbtTxInf.DrctDbtTx.MndtRltdInf.MndtId != null)
                        {
                            ref_ = drctDbtTxInf.DrctDbtTx.MndtRltdInf.MndtId;
                        }
                    }

                    totalAmount += amount;

                    string debitorName = drctDbtTxInf.Dbtr.Nm;
                    string debitorAccount = "";

                    if (drctDbtTxInf.DbtrAcct.Id.Item is Xsd.pain00800102.GenericAccountIdentification1)
                    {
                        debitorAccount = ((Xsd.pain00800102.GenericAccountIdentification1)drctDbtTxInf.DbtrAcct.Id.Item).Id.ToString();
                    }
                    else
                    {
                        debitorAccount = drctDbtTxInf.DbtrAcct.Id.Item.ToString();
                    }

                    string debitorBank = "";

                    if (drctDbtTxInf.DbtrAgt != null)
                    {
                        if (drctDbtTxInf.DbtrAgt.FinInstnId.BIC != null)
                        {
                            debitorBank = drctDbtTxInf.DbtrAgt.FinInstnId.BIC;
                        }
                        else if (drctDbtTxInf.DbtrAgt.FinInstnId.Othr != null)
                        {
                            debitorBank = drctDbtTxInf.DbtrAgt.FinInstnId.Othr.Id;
                        }
                    }

                    BkESepaLine body = new BkESepaLine(file.NbBlocks, "Body", file);
                    file.Lines.Add(body);

                    body.Champ1 = datePref;
                    // Each party cell packs name, account and bank on three lines separated by
                    // newlines. An empty bank therefore leaves a trailing newline.
                    body.Champ2 = creditorName + "\n" + creditorAccount + "\n" + creditorBank;
                    body.Champ3 = debitorName + "\n" + debitorAccount + "\n" + debitorBank;
                    body.Champ4 = info;
                    // The "0.00" format always gives two decimals, using the current culture's
                    // separator. For example, 12.5 becomes "12.50", or "12,50" under a French
                    // culture.
                    body.Champ5 = amount.ToString("0.00");
                    body.Champ6 = currency;
                    body.Champ7 = ref_;
                    body.Champ8 = refTrade;
                }
            }

            BkESepaLine footer = new BkESepaLine(file.NbBlocks, "Footer", file);
            file.Lines.Add(footer);
            file.NbBlocks++;

            // Example: debits of 10 and 2.5 give a footer of "12.50".
            footer.Champ1 = totalAmount.ToString("0.00");
        }
    }
}
