/*
 * Turns SEPA XML files into data sources for RDLC reports. The constructor fixes the payment type
 * (VIRSEPA, PRESEPA or PSR) plus bank and service labels; ReportName picks the report from that
 * type, and CreateDatasource builds the rows. CreateDatasource first expands a wildcard path into
 * one concatenated temporary file. It then reads the file through MultiDocumentStreamReader,
 * deserializing each embedded document separately and passing it to the _processFile overload for
 * its schema version. The older version is tried first, and the whole file is re-read with the
 * newer version after any exception. All documents of one call accumulate into the single
 * BkESepaFile made by _createFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using PluginViewer.SEPA.Xsd.pain00800101;
using PluginViewer.SEPA.Xsd.pain00800102;

namespace PluginViewer.SEPA
{
    public partial class BkESepaLoader
    {
        /// <summary>
        /// _createFile copies _banque and _service onto each file. _typeMDP selects both the report
        /// and the parsing path, using exact, case-sensitive comparisons.
        /// </summary>
        protected string _banque;
        protected string _service;
        protected string _typeMDP;

        public BkESepaLoader(string typeMDP, string banque, string service)
        {
            _typeMDP = typeMDP;
            _banque = banque;
            _service = service;
        }

        /// <summary>
        /// VIRSEPA gets the same report whichever schema version was parsed. Any unknown type,
        /// including null, throws here, whereas CreateDatasource just returns null for it.
        /// </summary>
        public string ReportName
        {
            get
            {
                if (_typeMDP == "VIRSEPA")
                {
                    return "pain.001.001.02.rdlc";
                }
                else if (_typeMDP == "PSR")
                {
                    return "pain.002.001.02.rdlc";
                }
                else if (_typeMDP == "PRESEPA")
                {
                    return "pain.008.001.01.rdlc";
                }
                else
                    throw new Exception("Type de fichier SEPA inconnu.");
            }
        }

        /// <summary>
        /// Creates the one model that every _processFile call of a CreateDatasource run appends to.
        /// </summary>
        private BkESepaFile _createFile(string fileName)
        {
            BkESepaFile file = new BkESepaFile();

            file.Banque = _banque;
            file.Service = _service;
            file.FileName = fileName;

            return file;
        }

        /// <summary>
        /// Same mapping as the pain.001.001.03 overload, but on the version 2 classes. Here the
        /// root sits under doc.pain00100102, and the generic account identification is
        /// SimpleIdentificationInformation2.
        /// </summary>
        private void _processFile(BkESepaFile file, Xsd.pain00100102.Document doc)
        {
            file.Header.DateCreate = doc.pain00100102.GrpHdr.CreDtTm.ToShortDateString();

            // Traitement des infos
            for (int i = 0; i < doc.pain00100102.PmtInf.Length; ++i)
            {
                Xsd.pain00100102.PaymentInstructionInformation1 pmtInfo = doc.pain00100102.PmtInf[i];

                BkESepaPaymentInfo info = file.AddInfo();

                info.DatePref = pmtInfo.ReqdExctnDt.ToShortDateString();
                info.DebtorName = pmtInfo.Dbtr.Nm;

                if (pmtInfo.DbtrAcct.Id.Item is Xsd.pain00100102.SimpleIdentificationInformation2)
                {
                    info.DebtorAccount = ((Xsd.pain00100102.SimpleIdentificationInformation2)pmtInfo.DbtrAcct.Id.Item).Id.ToString();
                }
                else
                {
                    info.DebtorAccount = pmtInfo.DbtrAcct.Id.Item.ToString();
                }

                // Traitement des transactions
                for (int j = 0; j < pmtInfo.CdtTrfTxInf.Length; ++j)
                {
                    Xsd.pain00100102.CreditTransferTransactionInformation1 cdtTrfTxInf = pmtInfo.CdtTrfTxInf[j];

                    BkESepaPaymentTransaction tr = info.AddTransactions();

                    // The amount is cast directly. Any other Amt choice throws, which sends
                    // CreateDatasource to its version 3 fallback.
                    tr.Amount = ((Xsd.pain00100102.CurrencyAndAmount)cdtTrfTxInf.Amt.Item).Value.ToString();
                    tr.Currency = ((Xsd.pain00100102.CurrencyAndAmount)cdtTrfTxInf.Amt.Item).Ccy;

                    tr.CreditorName = cdtTrfTxInf.Cdtr.Nm;

                    if (cdtTrfTxInf.CdtrAcct.Id.Item is Xsd.pain00100102.SimpleIdentificationInformation2)
                    {
                        tr.CreditorAccount = ((Xsd.pain00100102.SimpleIdentificationInformation2)cdtTrfTxInf.CdtrAcct.Id.Item).Id.ToString();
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
                        tr.Info = cdtTrfTxInf.RmtInf.Ustrd[0];
                    }
                }
            }
        }

        /// <summary>
        /// Test le type d'encodage puis déclare les namespace du document si nécessaire
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>True si efficace en sortie sinon false</returns>
        private bool _normalizeDoc(string fileName, string ns, out string resultFileName)
        {
            // Returns false with a null resultFileName when the root element is already named
            // Document. Otherwise it returns true with the path of a new temporary file, which the
            // caller must delete.
            bool result = false;
            resultFileName = null;

            // The StreamReader detects a byte-order mark to choose its encoding. The XML reader
            // then skips the declaration, comments and whitespace to reach the first element,
            // which is the root.
            using (StreamReader rdr = new StreamReader(fileName, true))
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;

                System.Xml.XmlReader docReader = System.Xml.XmlReader.Create(rdr, settings);

                while (docReader.NodeType != System.Xml.XmlNodeType.Element)
                    docReader.Read();

                // On ajoute la déclaration du namespace si nécessaire
                if (!string.Equals(docReader.Name, "Document"))
                {
                    // ReadOuterXml takes the whole root element with its descendants. For example,
                    // a bare <pain.001.001.02> root becomes <Document
                    // xmlns='ns'><pain.001.001.02>…</pain.001.001.02></Document>. This gives
                    // un-prefixed elements without their own xmlns the namespace ns, inside the
                    // wrapper that the version 2 classes read through doc.pain00100102.
                    string content = docReader.ReadOuterXml();

                    // The fileName parameter is reused to hold the temporary path returned through
                    // resultFileName.
                    fileName = Path.GetTempFileName();
                    result = true;

                    // Written in ISO-8859-1 with a matching declaration, the same encoding
                    // CreateDatasource uses when copying it into the concatenated file.
                    var stream = new StreamWriter(fileName, false, Encoding.GetEncoding("ISO-8859-1"));

                    stream.WriteLine("<?xml version='1.0' encoding='ISO-8859-1'?>");
                    stream.Write("<Document xmlns='" + ns + "'>");
                    stream.Write(content);
                    stream.Write("</Document>");
                    stream.Close();
                    stream.Dispose();

                    resultFileName = fileName;
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the identification items in order and returns the first person identification
        /// whose chosen element is a customer number. Returns an empty string when no item matches.
        /// </summary>
        private string _parseNumEmetteur(Party2Choice p)
        {
            for (int i = 0; i < p.Items.Length; i++)
            {
                object o = p.Items[i];

                if (o is Xsd.pain00800101.PersonIdentification3)
                {
                    Xsd.pain00800101.PersonIdentification3 pi = (Xsd.pain00800101.PersonIdentification3)o;

                    if (pi.ItemElementName == Xsd.pain00800101.ItemChoiceType.CstmrNb)
                    {
                        return pi.Item.ToString();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Version 1 counterpart of the pain.008.001.02 overload. The Header/Body/Footer layout,
        /// the totals, the mandate fallback and the block numbering are the same. It differs in its
        /// schema classes, in how the issuer number is found, and in the agent identification being
        /// a single choice item.
        /// </summary>
        private void _processFile(BkESepaFile file, Xsd.pain00800101.Document doc)
        {
            BkESepaLine header = new BkESepaLine(file.NbBlocks, "Header", file);
            file.Lines.Add(header);

            string dateCreate = doc.pain00800101.GrpHdr.CreDtTm.ToShortDateString();
            string emName = doc.pain00800101.GrpHdr.InitgPty.Nm;
            string emNum = "";

            if (doc.pain00800101.GrpHdr.InitgPty.Id != null)
            {
                emNum = _parseNumEmetteur(doc.pain00800101.GrpHdr.InitgPty.Id);
            }

            decimal totalAmount = 0;

            header.Champ3 = dateCreate;
            header.Champ1 = emName;
            header.Champ2 = emNum;

            // Traitement des infos
            for (int i = 0; i < doc.pain00800101.PmtInf.Length; ++i)
            {
                Xsd.pain00800101.PaymentInstructionInformation2 pmtInfo = doc.pain00800101.PmtInf[i];

                string creditorName = pmtInfo.Cdtr.Nm;
                string creditorAccount = "";

                if (pmtInfo.CdtrAcct.Id.Item is SimpleIdentificationInformation2)
                {
                    creditorAccount = ((SimpleIdentificationInformation2)pmtInfo.CdtrAcct.Id.Item).Id.ToString();
                }
                else
                {
                    creditorAccount = pmtInfo.CdtrAcct.Id.Item.ToString();
                }

                string creditorBank = "";

                if (pmtInfo.CdtrAgt != null)
                {
                    // The agent identification is a choice. A plain string is used as is, a
                    // generic identification contributes its Id, and anything else leaves the bank
                    // empty.
                    if (pmtInfo.CdtrAgt.FinInstnId.Item is string)
                    {
                        creditorBank = pmtInfo.CdtrAgt.FinInstnId.Item.ToString();
                    }
                    else if (pmtInfo.CdtrAgt.FinInstnId.Item is GenericIdentification3)
                    {
                        creditorBank = ((GenericIdentification3)pmtInfo.CdtrAgt.FinInstnId.Item).Id;
                    }
                }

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
                    DirectDebitTransactionInformation1 drctDbtTxInf = pmtInfo.DrctDbtTxInf[j];

                    string ref_ = drctDbtTxInf.PmtId.InstrId;
                    string refTrade = drctDbtTxInf.PmtId.EndToEndId;
                    string info = "";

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

                    // Accounts follow the same rule as the creditor: a
                    // SimpleIdentificationInformation2 gives its Id, and any other choice is
                    // stored through ToString.
                    if (drctDbtTxInf.DbtrAcct.Id.Item is SimpleIdentificationInformation2)
                    {
                        debitorAccount = ((SimpleIdentificationInformation2)drctDbtTxInf.DbtrAcct.Id.Item).Id.ToString();
                    }
                    else
                    {
                        debitorAccount = drctDbtTxInf.DbtrAcct.Id.Item.ToString();
                    }

                    string debitorBank = "";

                    if (drctDbtTxInf.DbtrAgt != null)
                    {
                        if (drctDbtTxInf.DbtrAgt.FinInstnId.Item is string)
                        {
                            debitorBank = drctDbtTxInf.DbtrAgt.FinInstnId.Item.ToString();
                        }
                        else if (drctDbtTxInf.DbtrAgt.FinInstnId.Item is GenericIdentification3)
                        {
                            debitorBank = ((GenericIdentification3)drctDbtTxInf.DbtrAgt.FinInstnId.Item).Id;
                        }
                    }

                    BkESepaLine body = new BkESepaLine(file.NbBlocks, "Body", file);
                    file.Lines.Add(body);

                    body.Champ1 = datePref;
                    body.Champ2 = creditorName + "\n" + creditorAccount + "\n" + creditorBank;
                    body.Champ3 = debitorName + "\n" + debitorAccount + "\n" + debitorBank;
                    body.Champ4 = info;
                    body.Champ5 = amount.ToString("0.00");
                    body.Champ6 = currency;
                    body.Champ7 = ref_;
                    body.Champ8 = refTrade;
                }
            }

            BkESepaLine footer = new BkESepaLine(file.NbBlocks, "Footer", file);
            file.Lines.Add(footer);
            file.NbBlocks++;

            footer.Champ1 = totalAmount.ToString("0.00");
        }

        /// <summary>
        /// Returns a List&lt;BkESepaLine&gt; for PSR, file.GetLines() for VIRSEPA, file.Lines for
        /// PRESEPA, and null for any other type. fileName may be a plain path or a pattern
        /// containing * or ?.
        /// </summary>
        public object CreateDatasource(string fileName)
        {
            object result = null;

            BkESepaFile file = this._createFile(fileName);

            bool isTempFileName = false;

            // MULTI N'FIC
            if (fileName.Contains("*") || fileName.Contains("?"))
            {
                // The pattern applies only to the file name; the directory part is taken
                // literally. If nothing matches, an IOException is thrown before any temporary
                // file is created.
                string[] files = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName));

                if (files.Length == 0)
                    throw new IOException("Aucun fichier correspond au chemin : " + fileName);

                // Création d'un fichier temporaire concaténé des fichiers multiples
                string tempFileName = Path.GetTempFileName();

                using (StreamWriter writer = new StreamWriter(tempFileName, false, Encoding.GetEncoding("ISO-8859-1")))
                {
                    foreach (string f in files)
                    {
                        string f2 = f;

                        bool removeTemp = false;

                        // Normalization happens only for VIRSEPA and only in the wildcard case. A
                        // single VIRSEPA file is parsed as given.
                        if (_typeMDP == "VIRSEPA")
                        {
                            string temp = null;

                            if (_normalizeDoc(f, "urn:iso:std:iso:20022:tech:xsd:pain.001.001.02", out temp))
                            {
                                f2 = temp;
                                removeTemp = true;
                            }
                        }

                        using (StreamReader reader = new StreamReader(f2, Encoding.GetEncoding("ISO-8859-1")))
                        {
                            writer.Write(reader.ReadToEnd());
                        }

                        // The normalized copy is removed once its text has been copied into the
                        // concatenated file.
                        if (removeTemp && File.Exists(f2))
                            File.Delete(f2);
                    }
                }

                isTempFileName = true;
                // From here on fileName points at the concatenated temporary file, which the final
                // block deletes.
                fileName = tempFileName;
            }

            // Bidouille pour rejouer le parseur XML pour chaque Document détecté dans le fichier XML
            if (_typeMDP == "PSR")
            {
                // Each Init plus Deserialize pair consumes one document, because the reader
                // reports end of input at the next declaration. The loop therefore runs once per
                // document until the file is exhausted.
                using (MultiDocumentStreamReader sr = new MultiDocumentStreamReader(fileName))
                {
                    List<BkESepaLine> lines = new List<BkESepaLine>();

                    while (!sr.EndOfStream)
                    {
                        sr.Init();

                        // Version 2
                        XmlSerializer serialV2 = new XmlSerializer(typeof(Xsd.pain00200102.Document00200102));
                        Xsd.pain00200102.Document00200102 docV2 = (Xsd.pain00200102.Document00200102)serialV2.Deserialize(sr);

                        {
                            // Adds one Body line per status report, all in block 1. Champ1 holds
                            // the original message id (only when that choice was used), Champ2 the
                            // creation date, Champ3 the initiating party, Champ4 the original
                            // message name and Champ5 the group status.
                            BkESepaLine brl = new BkESepaLine(1, "Body", file);

                            brl.Champ2 = docV2.pain00200102.GrpHdr.CreDtTm.ToShortDateString();

                            if (docV2.pain00200102.GrpHdr.InitgPty != null)
                                brl.Champ3 = docV2.pain00200102.GrpHdr.InitgPty.Nm;

                            if (docV2.pain00200102.OrgnlGrpInfAndSts != null)
                            {
                                if (docV2.pain00200102.OrgnlGrpInfAndSts.ItemElementName == Xsd.pain00200102.ItemChoiceType2.OrgnlMsgId)
                                    brl.Champ1 = docV2.pain00200102.OrgnlGrpInfAndSts.Item;

                                brl.Champ4 = docV2.pain00200102.OrgnlGrpInfAndSts.OrgnlMsgNmId;
                                brl.Champ5 = docV2.pain00200102.OrgnlGrpInfAndSts.GrpSts.ToString();
                            }

                            lines.Add(brl);
                        }
                    }

                    result = lines;
                }
            }
            else if (_typeMDP == "VIRSEPA")
            {
                // Any exception during version 2 reading, even on a later document, restarts
                // reading of the whole file as version 3. An exception during the version 3 pass
                // propagates to the caller.
                try
                {
                    // Version 2
                    using (MultiDocumentStreamReader sr = new MultiDocumentStreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            sr.Init();

                            XmlSerializer serialV2 = new XmlSerializer(typeof(Xsd.pain00100102.Document));
                            Xsd.pain00100102.Document docV2 = (Xsd.pain00100102.Document)serialV2.Deserialize(sr);

                            _processFile(file, docV2);
                        }
                    }
                }
                catch (Exception)
                {
                    // Version 3
                    using (MultiDocumentStreamReader sr = new MultiDocumentStreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            sr.Init();

                            XmlSerializer serialV3 = new XmlSerializer(typeof(Xsd.pain00100103.Document));
                            Xsd.pain00100103.Document docV3 = (Xsd.pain00100103.Document)serialV3.Deserialize(sr);

                            _processFile(file, docV3);
                        }
                    }
                }

                result = file.GetLines();
            }
            else if (_typeMDP == "PRESEPA")
            {
                // Direct debits follow the same strategy: version 1 first, then version 2 for the
                // whole file after any exception.
                try
                {
                    // Version 1
                    using (MultiDocumentStreamReader sr = new MultiDocumentStreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            sr.Init();

                            XmlSerializer serialV1 = new XmlSerializer(typeof(Xsd.pain00800101.Document));
                            Xsd.pain00800101.Document docV1 = (Xsd.pain00800101.Document)serialV1.Deserialize(sr);

                            _processFile(file, docV1);
                        }
                    }
                }
                catch (Exception)
                {
                    // Version 2
                    using (MultiDocumentStreamReader sr = new MultiDocumentStreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            sr.Init();

                            XmlSerializer serialV2 = new XmlSerializer(typeof(Xsd.pain00800102.Document));
                            Xsd.pain00800102.Document docV2 = (Xsd.pain00800102.Document)serialV2.Deserialize(sr);

                            _processFile(file, docV2);
                        }
                    }
                }

                result = file.Lines;
            }

            try
            {
                // Deletion errors are swallowed so that the result already built is still
                // returned.
                if (isTempFileName && File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch { }

            return result;
        }
    }
}
