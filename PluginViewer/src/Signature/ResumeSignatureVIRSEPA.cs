/*
 * Summarizes SEPA transfer files for signature. Wildcard paths are first resolved by
 * ManageFileWithJoker. The file may hold several concatenated XML documents, and reader.Init is
 * called before each one is deserialized. It first reads every document as pain00100102; any
 * exception in that block falls back to rereading the whole file as pain00100103. Each document
 * gives one entry: the first payment's debtor account, the control sum if present, the transaction
 * count, the min and max over all transaction amounts, and a list of currencies.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PluginViewer.SEPA;
using PluginViewer.SEPA.Xsd.pain00100102;
using PluginViewer.SEPA.Xsd.pain00100103;
using Document = PluginViewer.SEPA.Xsd.pain00100102.Document;

namespace PluginViewer.Signature
{
	public class ResumeSignatureVIRSEPA : ResumeSignature
	{
		public ResumeSignatureVIRSEPA()
		{
		}

		public override void AnalyseFileSepa(Object dataSource, BkESignatureFichier sf, ref BkESignatureRens[] rens)
		{
			// A non-string or empty dataSource leaves rens untouched.
			String filename = dataSource as String;
			if (!String.IsNullOrEmpty(filename))
			{
				filename = ManageFileWithJoker(filename);
				#region Analyse du XML
				// Any exception in this block, whether in parsing or in the casts further down,
				// sends control to the pain00100103 fallback.
				try
				{
					//
					// On suppose tout d'abord que c'est un fichier de virements

					#region Manage Multi Document
					List<Document> l = new List<Document>();
					using (MultiDocumentStreamReader reader = new MultiDocumentStreamReader(filename))
					{
						while (!reader.EndOfStream)
						{
							reader.Init();

							// A new XmlSerializer is created for each document in the loop.
							var deserializer = new XmlSerializer(typeof(Document));
							var doc = (Document)deserializer.Deserialize(reader);
							l.Add(doc);
						}

						#endregion

						// With no documents, rens keeps whatever array the caller passed in.
						if (l.Count > 0)
						{
							//
							// Nous avons bien un fichier des virements, nous
							// pouvons donc compléter les infos résumér.

							rens = new BkESignatureRens[l.Count];

							//
							// Analyse de tous les documents SEPA
							int index = 0;
							foreach (Document doc in l)
							{
								rens[index] = new BkESignatureRens();

								// This cast throws if the first Id item is not
								// OrganisationIdentification2, which also triggers the fallback.
								OrganisationIdentification2 oi = (OrganisationIdentification2)doc.pain00100102.GrpHdr.InitgPty.Id.Items[0];

								rens[index].Parent = sf;
								// Only the first payment instruction's debtor account is reported,
								// even when there are several.
								rens[index].Compte = doc.pain00100102.PmtInf[0].DbtrAcct.Id.Item.ToString();
								// MontantTotal is set only when the control sum is present.
								if (doc.pain00100102.GrpHdr.CtrlSumSpecified)
									rens[index].MontantTotal = doc.pain00100102.GrpHdr.CtrlSum.ToString("f2");
								rens[index].NombreVirement = doc.pain00100102.GrpHdr.NbOfTxs;
								// The min and max span every transaction of every payment
								// instruction in the document.
								decimal min = 9999999999999;
								decimal max = 0;
								String monnaie = "";
								foreach (PaymentInstructionInformation1 pi in doc.pain00100102.PmtInf)
								{
									decimal value = 0;
									for (int i = 0; i < pi.CdtTrfTxInf.Length; i++)
									{
										value = ((CurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Value;
										if (String.IsNullOrEmpty(monnaie))
										{
											monnaie = ((CurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy;
										}
										else
										{
											// A currency is appended only if it is not already a
											// substring of the list; EUR, then USD, then EUR gives
											// "EUR, USD".
											if (monnaie.ToUpper().IndexOf(((CurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy) == -1)
												monnaie += ", " + ((CurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy;
										}
										if (value > max)
											max = value;
										if (value < min)
											min = value;
									} // Get max
								} // Browse
								rens[index].MontantInferieur = min.ToString("f2");
								rens[index].MontantSuperieur = max.ToString("f2");
								rens[index].Device = monnaie;
								index++;

							} // Browse all documents
						} // If virements
					}
				}
				#endregion Analyse du XML
				catch (Exception)
				{
					//
					// Sinon on suppose que c'est un fichier de remises
					List<PluginViewer.SEPA.Xsd.pain00100103.Document> l = new List<PluginViewer.SEPA.Xsd.pain00100103.Document>();
					// The fallback reopens the file from the start. An exception here leaves the
					// method, since nothing catches it.
					using (MultiDocumentStreamReader reader = new MultiDocumentStreamReader(filename))
					{
						while (!reader.EndOfStream)
						{
							reader.Init();

							var deserializer = new XmlSerializer(typeof(PluginViewer.SEPA.Xsd.pain00100103.Document));
							var doc = (PluginViewer.SEPA.Xsd.pain00100103.Document)deserializer.Deserialize(reader);
							l.Add(doc);
						}
					}
					//
					// Complétons les infos résumées
					if (l.Count > 0)
					{
						//
						// Nous avons bien un fichier des virements, nous
						// pouvons donc compléter les infos résumér.

						rens = new BkESignatureRens[l.Count];

						//
						// Analyse de tous les documents SEPA
						int index = 0;
						foreach (PluginViewer.SEPA.Xsd.pain00100103.Document doc in l)
						{
							rens[index] = new BkESignatureRens();

							// Same cast as in the first pass; here the identification is a single
							// Item rather than an Items array.
							OrganisationIdentification4 oi = (OrganisationIdentification4)doc.CstmrCdtTrfInitn.GrpHdr.InitgPty.Id.Item;

							rens[index].Parent = sf;
							rens[index].Compte = doc.CstmrCdtTrfInitn.PmtInf[0].DbtrAcct.Id.Item.ToString();

							if (doc.CstmrCdtTrfInitn.GrpHdr.CtrlSumSpecified)
								rens[index].MontantTotal = doc.CstmrCdtTrfInitn.GrpHdr.CtrlSum.ToString("f2");
							rens[index].NombreVirement = doc.CstmrCdtTrfInitn.GrpHdr.NbOfTxs;

							decimal min = 9999999999999;
							decimal max = 0;
							String monnaie = "";
							foreach (PluginViewer.SEPA.Xsd.pain00100103.PaymentInstructionInformation3 pi in doc.CstmrCdtTrfInitn.PmtInf)
							{
								decimal value = 0;
								for (int i = 0; i < pi.CdtTrfTxInf.Length; i++)
								{
									value = ((ActiveOrHistoricCurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Value;
									if (String.IsNullOrEmpty(monnaie))
									{
										monnaie = ((ActiveOrHistoricCurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy;
									}
									else
									{
										// Currencies are gathered the same way as in the first
										// pass, giving a comma-separated list with no repeated
										// codes.
										if (monnaie.ToUpper().IndexOf(((ActiveOrHistoricCurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy) == -1)
											monnaie += ", " + ((ActiveOrHistoricCurrencyAndAmount)pi.CdtTrfTxInf[i].Amt.Item).Ccy;
									}
									if (value > max)
										max = value;
									if (value < min)
										min = value;
								} // Get max
							} // Browse
							rens[index].MontantInferieur = min.ToString("f2");
							rens[index].MontantSuperieur = max.ToString("f2");
							rens[index].Device = monnaie;
							index++;
						} // Browse all documents
					} // If remises
				} // If not virements
			} // Filename not null or empty
		}
	}
}
