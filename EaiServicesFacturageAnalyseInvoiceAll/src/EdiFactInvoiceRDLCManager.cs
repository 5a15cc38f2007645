/*
 * Turns an XML invoice into a printable PDF. BuildRapport deserializes the invoice (the root
 * element, or one nested inside an envelope) into an InvoiceType. It gathers supplier and customer
 * identity blocks, the reference box, dates, bank details, notes, totals, item lines, tax lines,
 * prepayments and due dates. It puts them into an InvoiceDataReport and into the _par fields, then
 * hands both to _showReport for rendering. The _par fields are instance state written during
 * BuildRapport and read by _showReport, so they must be filled before _showReport is called. The
 * private helpers format addresses, unit names and reference labels from the same InvoiceType.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Forms;

using Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc;

using Eai.Shell.Plugins;
using Eai.Services.Facturage.AnalyseInvoiceAll;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
	/// <summary>
	/// Plugin that answers IPlugInInvoiceBuildRdlc through BuildRapport, returning the PDF bytes
	/// from _showReport or null when rendering fails.
	/// </summary>
	public class EdiFactInvoiceRDLCManager : EaiPluginsExtension, IPlugInInvoiceBuildRdlc
	{
		/// <summary>
		/// Report parameters passed to FactureRapportEdition apart from the data set; amounts are
		/// held as text already formatted with two decimals.
		/// </summary>
		private string _parTotalHT;
		private string _parPort;
		private string _parEscompte;
		/// <summary>
		/// Sum of all taxes that are not VAT/TVA, computed as the invoice tax total minus the VAT
		/// subtotals.
		/// </summary>
		private string _parTotalTPF;
		/// <summary>
		/// Sum of the tax subtotals whose scheme ID is VAT or TVA.
		/// </summary>
		private string _parTotalTVA;
		private string _parTotalTTC;
		private string _parAcomptes;
		private string _parNetAPayer;
		/// <summary>
		/// Bank and payee line built from the payee party and the first payment means, with
		/// asterisk placeholders for missing parts.
		/// </summary>
		private string _parBeneficiaire;
		/// <summary>
		/// First invoice note, optionally followed by the supplier's tax exemption reason and the
		/// discount and penalty rates.
		/// </summary>
		private string _parCommentaire;
		private string _parNumFacture;
		/// <summary>
		/// Label of the reference box; one line for credit notes and down payments, two lines for
		/// ordinary invoices.
		/// </summary>
		private string _parReference;
		/// <summary>
		/// Only forwards the plugin loader to the base extension class.
		/// </summary>
		public EdiFactInvoiceRDLCManager(EaiPluginsLoader loader) : base(loader)
		{
		}

		/// <summary>
		/// concaténation du nom et adresse
		/// </summary>
		/// <param name="raisonSocial"></param>
		/// <param name="addresse"></param>
		/// <returns></returns>
		private string _recupereAdresse(string raisonSocial, AddressType addresse)
		{
			// The name line is always emitted, so a null address still yields the name followed by
			// a newline.
			string retour = raisonSocial + "\n";
			if (null == addresse)
				return retour;
			// The three flags pick one of three layouts: full structured address, partial
			// structured address, or free address lines only.
			bool rueOK = false;
			bool codePostalOK = false;
			bool VilleOK =false ;
			if (null != addresse.StreetName && !string.IsNullOrEmpty(addresse.StreetName.Value))
				rueOK = true;
			if (null != addresse.PostalZone && !string.IsNullOrEmpty(addresse.PostalZone.Value))
				codePostalOK = true;
			if (null != addresse.CityName && !string.IsNullOrEmpty(addresse.CityName.Value))
				VilleOK = true;
			// Example with street "1 rue X", zone "75001", city "Paris" and country code "DE" with
			// no country name: result is name, "1 rue X", "75001 Paris", "DE", each on its own
			// line.
			if ( rueOK && codePostalOK && VilleOK)
			{
				if (null != addresse.StreetName)
					retour += addresse.StreetName.Value + "\n";
				// The post box is appended whenever the element exists, even if its value is
				// empty, which then adds a blank line.
				if (null != addresse.Postbox)
					retour += addresse.Postbox.Value + "\n";
				if (null != addresse.PostalZone)
					retour += addresse.PostalZone.Value + " ";
				retour += addresse.CityName.Value + "\n";
				// The country is shown only when its code differs from exactly "FR"; the
				// comparison is case-sensitive, so "fr" is printed. The country name is preferred
				// over the code.
				if (null != addresse.Country && null != addresse.Country.IdentificationCode && addresse.Country.IdentificationCode.Value != "FR")
				{
					if (null != addresse.Country.Name && !string.IsNullOrEmpty(addresse.Country.Name.Value))
						retour += addresse.Country.Name.Value + "\n";
					else
						retour += addresse.Country.IdentificationCode.Value + "\n";

				}
			}
			else if (rueOK || codePostalOK || VilleOK)
			{
				// Partial structured address: free address lines take priority over the structured
				// fields when present.
				if (null != addresse.AddressLine)
				{
					foreach (AddressLineType addLine in addresse.AddressLine)
						retour += addLine.Line.Value + "\n";
				}
				else
				{
					if (rueOK)
						retour += addresse.StreetName.Value + "\n";
					// With a postal zone, the city follows it on the same line; the next test only
					// prints the city alone when there is no postal zone, so it is never printed
					// twice.
					if (codePostalOK)
					{
						if (null != addresse.PostalZone)
							retour += addresse.PostalZone.Value + " ";
						if (null != addresse.CityName)
							retour +=  addresse.CityName.Value + "\n";
					}
					if (VilleOK && !codePostalOK)
						retour += addresse.CityName.Value + "\n";
				}
				if (null != addresse.Country && null != addresse.Country.IdentificationCode && addresse.Country.IdentificationCode.Value != "FR")
				{
					if (null != addresse.Country.Name && !string.IsNullOrEmpty(addresse.Country.Name.Value))
						retour += addresse.Country.Name.Value + "\n";
					else
						retour += addresse.Country.IdentificationCode.Value + "\n";

				}
			}
			else
			{
				// No structured field is filled: only free address lines and a foreign country are
				// added, so the result may be just the name.
				if (null != addresse.AddressLine )
				{
					foreach (AddressLineType addLine in addresse.AddressLine)
						retour += addLine.Line.Value + "\n";
				}
				if (null != addresse.Country && null != addresse.Country.IdentificationCode && addresse.Country.IdentificationCode.Value != "FR")
				{
					if (null != addresse.Country.Name && !string.IsNullOrEmpty(addresse.Country.Name.Value))
						retour += addresse.Country.Name.Value + "\n";
					else
						retour += addresse.Country.IdentificationCode.Value + "\n";
				}
			}
			return retour;
		}

		/// <summary>
		/// Retourne l'objet InvoiceType corresponden a l'invoice issue de la signification xml
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		private InvoiceType _getInvoiceType( XmlDocument doc )
		{
			// Reader and result start as null so that any failure in the try block yields a null
			// invoice.
			XmlNodeReader xmlNdRdr = null;
			InvoiceType invoiceType = null;
		  try
		  {
			// Reads the invoice directly when it is the document's root element; otherwise it
			// descends through the envelope as the last child of the root, then its first child,
			// then that node's first child. The whole structure must match this shape.
			if (doc.DocumentElement.Name == "Invoice")
				xmlNdRdr = new XmlNodeReader(doc.DocumentElement);
			else
				xmlNdRdr = new XmlNodeReader(doc.DocumentElement.LastChild.FirstChild.FirstChild);
			// A new serializer is created on every call; the node reader feeds it the chosen
			// element so the envelope is ignored.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(InvoiceType));
			invoiceType = ( InvoiceType) xmlSerializer.Deserialize(xmlNdRdr);
		  }
		  catch (Exception)
		  {
		  }
			// Null when the document shape is unexpected or deserialization throws, since the
			// exception is swallowed.
			return invoiceType;
		}

		#region IPlugInManager construction du rapport RDLC
		/// <summary>
		/// Construction des données à afficher dans le rdlc et appel du service permettant l'affichage ou impressiuon du fichier rdlc
		/// </summary>
		/// <param name="invtype"></param>
		/// <returns></returns>
		public object BuildRapport(XmlDocument invtype,bool bEmis, string title, string folderNameRDLC)
		{
			// The invoice object and its type code drive everything below; the type code only
			// selects the title, duplicate mark and reference box content.
			InvoiceType invoiceType = this._getInvoiceType(invtype);
			PluginInvoiceAnalyze.InvoiceTypeCodeEnum typeInvoice = PluginInvoiceAnalyze.GetTypeInvoice(invoiceType);
			InvoiceDataReport invoiceDR = new InvoiceDataReport();
			string raisonSocialFourn = "";
			AddressType adressCii = null;
			ContactType contactCii = invoiceType.AccountingSupplierParty.AccountingContact;
            // Supplier block: with a legal entity, the postal address is preferred over the
            // registration address, and the registration name gives the company name.
            if (null != invoiceType.AccountingSupplierParty.Party.PartyLegalEntity && invoiceType.AccountingSupplierParty.Party.PartyLegalEntity.Length > 0)
			{
				if (null != invoiceType.AccountingSupplierParty.Party.PostalAddress)
					adressCii = invoiceType.AccountingSupplierParty.Party.PostalAddress;
				else
					adressCii = invoiceType.AccountingSupplierParty.Party.PartyLegalEntity[0].RegistrationAddress;
				if (null != invoiceType.AccountingSupplierParty.Party.PartyLegalEntity[0].RegistrationName)
					raisonSocialFourn = invoiceType.AccountingSupplierParty.Party.PartyLegalEntity[0].RegistrationName.Value;
			}
			// Without a registration name, the trading names are used; each loop pass overwrites
			// the value, so only the last name is kept, with a trailing newline.
			if (string.IsNullOrEmpty(raisonSocialFourn) && null != invoiceType.AccountingSupplierParty.Party.PartyName)
			{
				foreach (PartyNameType partyLegEnt in invoiceType.AccountingSupplierParty.Party.PartyName)
					raisonSocialFourn = partyLegEnt.Name.Value + "\n";
			}
			// Falls back to the postal address when no legal entity gave one, then prefixes the
			// name to the formatted address.
			if (null == adressCii)
				adressCii = invoiceType.AccountingSupplierParty.Party.PostalAddress;
			raisonSocialFourn = _recupereAdresse(raisonSocialFourn, adressCii);
			string fourSiret = "";
			string fourCapital = "";
			string fourTva = "";
			// Each identifier is read in its own try block so that a missing element or empty
			// array leaves only that field blank.
			try
			{
				fourCapital = invoiceType.AccountingSupplierParty.Party.PartyLegalEntity[0].CorporateRegistrationScheme.ID.Value;
			}
			catch
			{
			}
			try
			{
				fourSiret = invoiceType.AccountingSupplierParty.Party.PartyIdentification[0].ID.Value;
			}
			catch
			{
			}
			try
			{
				fourTva = invoiceType.AccountingSupplierParty.Party.PartyTaxScheme[0].CompanyID.Value;
			}
			catch
			{
			}

			string fourMail = "";
			string fourTelephone = "";
			// Mail and phone come from the accounting contact first and from the party contact
			// when the accounting contact lacks a non-empty value.
			if (null != invoiceType.AccountingSupplierParty.AccountingContact)
			{
				if (null != invoiceType.AccountingSupplierParty.AccountingContact.ElectronicMail
					&& !string.IsNullOrEmpty(invoiceType.AccountingSupplierParty.AccountingContact.ElectronicMail.Value))
					fourMail = invoiceType.AccountingSupplierParty.AccountingContact.ElectronicMail.Value;
				else if (null != invoiceType.AccountingSupplierParty.Party && null != invoiceType.AccountingSupplierParty.Party.Contact && null != invoiceType.AccountingSupplierParty.Party.Contact.ElectronicMail)
					fourMail = invoiceType.AccountingSupplierParty.Party.Contact.ElectronicMail.Value;

				if (null != invoiceType.AccountingSupplierParty.AccountingContact.Telephone
					&& !string.IsNullOrEmpty(invoiceType.AccountingSupplierParty.AccountingContact.Telephone.Value))
					fourTelephone = invoiceType.AccountingSupplierParty.AccountingContact.Telephone.Value;
				else if (null != invoiceType.AccountingSupplierParty.Party && null != invoiceType.AccountingSupplierParty.Party.Contact && null != invoiceType.AccountingSupplierParty.Party.Contact.Telephone)
					fourTelephone = invoiceType.AccountingSupplierParty.Party.Contact.Telephone.Value;
			}
			else if (null != invoiceType.AccountingSupplierParty.Party && null != invoiceType.AccountingSupplierParty.Party.Contact)
			{
				if (null != invoiceType.AccountingSupplierParty.Party.Contact.ElectronicMail)
					fourMail = invoiceType.AccountingSupplierParty.Party.Contact.ElectronicMail.Value;
				if (null != invoiceType.AccountingSupplierParty.Party.Contact.Telephone)
					fourTelephone = invoiceType.AccountingSupplierParty.Party.Contact.Telephone.Value;
			}

			string fourInternet = "";
			// The supplier website is copied as is when present.
			if (null != invoiceType.AccountingSupplierParty.Party && null != invoiceType.AccountingSupplierParty.Party.WebsiteURI)
				fourInternet = invoiceType.AccountingSupplierParty.Party.WebsiteURI.Value; 

			invoiceDR.IdentFournisseur = raisonSocialFourn;
			invoiceDR.FourCapital = fourCapital;
			invoiceDR.FourInternet = fourInternet;
			invoiceDR.FourMail = fourMail;
			invoiceDR.FourSIRET = fourSiret;
			invoiceDR.FourTelephone = fourTelephone;
			invoiceDR.FourTVA = fourTva;

			// Customer block follows the same rules as the supplier block; the address variable is
			// cleared first so the supplier address cannot leak into it.
			string raisonSocialClient = "";
			adressCii = null;
            if (null != invoiceType.AccountingCustomerParty.Party.PartyLegalEntity && invoiceType.AccountingCustomerParty.Party.PartyLegalEntity.Length > 0)
			{
				if (null != invoiceType.AccountingCustomerParty.Party.PostalAddress)
					adressCii = invoiceType.AccountingCustomerParty.Party.PostalAddress;
				else
					adressCii = invoiceType.AccountingCustomerParty.Party.PartyLegalEntity[0].RegistrationAddress;
				if (null != invoiceType.AccountingCustomerParty.Party.PartyLegalEntity[0].RegistrationName)
					raisonSocialClient = invoiceType.AccountingCustomerParty.Party.PartyLegalEntity[0].RegistrationName.Value;
			}
			if (string.IsNullOrEmpty(raisonSocialClient) && null != invoiceType.AccountingCustomerParty.Party.PartyName)
			{
				foreach (PartyNameType partyLegEnt in invoiceType.AccountingCustomerParty.Party.PartyName)
					raisonSocialClient = partyLegEnt.Name.Value + "\n";
			}
			if (null == adressCii)
				adressCii = invoiceType.AccountingCustomerParty.Party.PostalAddress;
			raisonSocialClient = _recupereAdresse(raisonSocialClient, adressCii);
			invoiceDR.IdentClient = raisonSocialClient;

			string forcageDuplicata = "";
			string intituleBoiteReference = "";
			string s1 = "";
			string s2 = "";

			// Credit notes reference the original invoice; down payments reference the order;
			// ordinary invoices reference both order and despatch. Type codes outside these cases
			// leave the title and references empty.
			switch (typeInvoice)
			{
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.Acompte:
					invoiceDR.Titre = "Facture d'acompte n° " + invoiceType.ID.Value;
					this._affectReferencePartieAcompte(invoiceType, ref s1);
					intituleBoiteReference = "Commande n°";
					break;
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.Avoir:
					invoiceDR.Titre = "Facture d'avoir n° " + invoiceType.ID.Value;
					this._affectReferencePartieAvoir(invoiceType, ref s1);
					intituleBoiteReference = "Facture n°";
					break;
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.DuplicataAcompte:
					forcageDuplicata = "(duplicata)";
					invoiceDR.Titre = "Facture d'acompte n° " + invoiceType.ID.Value;
					this._affectReferencePartieAcompte(invoiceType, ref s1);
					intituleBoiteReference = "Commande n°";
					break;
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.DuplicataAvoir:
					forcageDuplicata = "(duplicata)";
					invoiceDR.Titre = "Facture d'avoir n° " + invoiceType.ID.Value;
					this._affectReferencePartieAvoir(invoiceType, ref s1);
					intituleBoiteReference = "Facture n°";
					break;
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.DuplicataFacture:
					forcageDuplicata = "(duplicata)";
					invoiceDR.Titre = "Facture n° " + invoiceType.ID.Value;
					this._affectReferencePartieAcompte(invoiceType, ref s1);
					this._affectReferencePartieFacture(invoiceType, ref s2);
					intituleBoiteReference = "Commande n°\nLivraison n°";
					break;
				case PluginInvoiceAnalyze.InvoiceTypeCodeEnum.Facture:
					invoiceDR.Titre = "Facture n°" + invoiceType.ID.Value;
					this._affectReferencePartieAcompte(invoiceType, ref s1);
					this._affectReferencePartieFacture(invoiceType, ref s2);
					intituleBoiteReference = "Commande n°\nLivraison n°";
					break;
			}
			// These _par fields live on the instance and are set or reset on every call, so no
			// value from an earlier invoice is carried over.
			_parReference = intituleBoiteReference;
			// The second reference line only exists for ordinary invoices and their duplicates,
			// matching the two-line box label.
			if (! string.IsNullOrEmpty(s2))
				invoiceDR.Reference = s1 + "\n" + s2;
			else
				invoiceDR.Reference = s1;
			_parNumFacture = invoiceType.ID.Value; 
			invoiceDR.NumPiece = forcageDuplicata;



			// Issue date is formatted with the current culture's short date pattern, unlike the
			// fixed dd/MM/yyyy used elsewhere.
			invoiceDR.Date = null != invoiceType.IssueDate ? invoiceType.IssueDate.Value.ToShortDateString() : "";
			try
			{
				// A delivery date takes priority; otherwise the first invoice period is shown as
				// start date, " du ", end date. The period title is set even when either date is
				// missing, leaving the date text empty.
				if (null != invoiceType.Delivery && invoiceType.Delivery.Length > 0 && null != invoiceType.Delivery[0].ActualDeliveryDate)
				{
					invoiceDR.TitreDateLivraison = "Date de livraison : ";
					invoiceDR.DateLivraison = invoiceType.Delivery[0].ActualDeliveryDate.Value.ToString("dd/MM/yyyy");
				}
				else if (null != invoiceType.InvoicePeriod && invoiceType.InvoicePeriod.Length > 0)
				{
					invoiceDR.TitreDateLivraison = "Période de prestation : ";
					if (null != invoiceType.InvoicePeriod[0].StartDate && null != invoiceType.InvoicePeriod[0].EndDate)
						invoiceDR.DateLivraison = invoiceType.InvoicePeriod[0].StartDate.Value.ToString("dd/MM/yyyy") + " du " + invoiceType.InvoicePeriod[0].EndDate.Value.ToString("dd/MM/yyyy");
				}
			}
			catch
			{
			}
            // The customer's VAT number comes from its first tax scheme entry when one exists.
            if (null != invoiceType.AccountingCustomerParty.Party.PartyTaxScheme && invoiceType.AccountingCustomerParty.Party.PartyTaxScheme.Length > 0 && null != invoiceType.AccountingCustomerParty.Party.PartyTaxScheme[0].CompanyID)
				invoiceDR.TvaClient = invoiceType.AccountingCustomerParty.Party.PartyTaxScheme[0].CompanyID.Value;
			invoiceDR.Devise = (null == invoiceType.DocumentCurrencyCode) ? "" : invoiceType.DocumentCurrencyCode.Value;
			try
			{
				// The account number shown depends on direction: the supplier-side account
				// assigned by the customer when the invoice is sent (bEmis), the customer-side
				// account assigned by the supplier otherwise; any missing element leaves it empty.
				invoiceDR.Numero = bEmis? invoiceType.AccountingSupplierParty.CustomerAssignedAccountID.Value : invoiceType.AccountingCustomerParty.SupplierAssignedAccountID.Value;
			}
			catch
			{
			}

			/* Coordonnées bancaire */
			string nomBanqueAndCompte = "";
			// Example with payee name "B", zone "75001", city "Paris", channel "C" and account
			// "X": the parts concatenate to "B -  75001Paris - compteC - X".
			if (null != invoiceType.PayeeParty)
			{
				if (null != invoiceType.PayeeParty.PartyLegalEntity && invoiceType.PayeeParty.PartyLegalEntity.Length > 0)
				{
					if (null != invoiceType.PayeeParty.PartyLegalEntity[0].RegistrationName && ! string.IsNullOrEmpty(invoiceType.PayeeParty.PartyLegalEntity[0].RegistrationName.Value))
						nomBanqueAndCompte = invoiceType.PayeeParty.PartyLegalEntity[0].RegistrationName.Value + " - ";
					else
						nomBanqueAndCompte = "*************** -";
				}

                if (null != invoiceType.PayeeParty.PostalAddress)
				{
                    if (null != invoiceType.PayeeParty.PostalAddress.PostalZone && !string.IsNullOrEmpty(invoiceType.PayeeParty.PostalAddress.PostalZone.Value))
                        nomBanqueAndCompte += " " + invoiceType.PayeeParty.PostalAddress.PostalZone.Value;
                    if (null != invoiceType.PayeeParty.PostalAddress.CityName && !string.IsNullOrEmpty(invoiceType.PayeeParty.PostalAddress.CityName.Value))
                        nomBanqueAndCompte += invoiceType.PayeeParty.PostalAddress.CityName.Value + " - compte";
					else
						nomBanqueAndCompte += "***************** - compte";
				}
			}
			else
				nomBanqueAndCompte = "*************** - ";

			string comptePaymentAndBQ = "";
			// Only the first payment means feeds the beneficiary line; it stays empty when there
			// is none.
			if (null != invoiceType.PaymentMeans && invoiceType.PaymentMeans.Length > 0)
			{
				if (null != invoiceType.PaymentMeans[0].PaymentChannelCode && !string.IsNullOrEmpty(invoiceType.PaymentMeans[0].PaymentChannelCode.Value))
					comptePaymentAndBQ = invoiceType.PaymentMeans[0].PaymentChannelCode.Value + " - ";
				else
					comptePaymentAndBQ = "******* - ";
				if (null != invoiceType.PaymentMeans[0].PayeeFinancialAccount && null != invoiceType.PaymentMeans[0].PayeeFinancialAccount.ID && !string.IsNullOrEmpty(invoiceType.PaymentMeans[0].PayeeFinancialAccount.ID.Value))
					comptePaymentAndBQ += invoiceType.PaymentMeans[0].PayeeFinancialAccount.ID.Value;
				else
					comptePaymentAndBQ += "***********";
				
			}
			_parBeneficiaire = nomBanqueAndCompte + comptePaymentAndBQ;

			try
			{
				// If the supplier has no tax scheme array, the index throws and the catch keeps
				// just the first note.
				if (null != invoiceType.AccountingSupplierParty.Party.PartyTaxScheme[0].ExemptionReason)
				{
					_parCommentaire = null != invoiceType.Note && invoiceType.Note.Length > 0 ? invoiceType.Note[0].Value : "";
					_parCommentaire += "\n" + invoiceType.AccountingSupplierParty.Party.PartyTaxScheme[0].ExemptionReason.Value;
					if (null != invoiceType.PaymentTerms && invoiceType.PaymentTerms.Length > 0)
					{
						// The discount and penalty rates are appended only in the exemption branch
						// and only from the first payment terms entry.
						if (null != invoiceType.PaymentTerms[0].SettlementDiscountPercent)
							_parCommentaire += "\nTaux d'escompte pour paiement anticipé : " + invoiceType.PaymentTerms[0].SettlementDiscountPercent.Value;
						if (null != invoiceType.PaymentTerms[0].PenaltySurchargePercent)
							_parCommentaire += "\nTaux de pénalité de retard de paiement : " + invoiceType.PaymentTerms[0].PenaltySurchargePercent.Value;
					}
				}
				else
					_parCommentaire = null != invoiceType.Note && invoiceType.Note.Length > 0 ? invoiceType.Note[0].Value : "";
			}
			catch
			{
				_parCommentaire = null != invoiceType.Note && invoiceType.Note.Length > 0 ? invoiceType.Note[0].Value : "";
			}

			decimal taxSumAutre = new decimal(0);
			decimal taxTvaSum = new decimal(0);
			decimal taxSum = new decimal(0);
			// Example: tax total amount 25 with one VAT subtotal of 20 gives TVA "20.00" and other
			// taxes "5.00". Without any tax total both stay "0.00".
			if (null != invoiceType.TaxTotal)
			{
                foreach (TaxTotalType taxTot in invoiceType.TaxTotal)
				{
					if (null != taxTot.TaxAmount)
						taxSum += taxTot.TaxAmount.Value;
					if (null != taxTot.TaxSubtotal)
					foreach (TaxSubtotalType tsTotal in taxTot.TaxSubtotal)
                    {
                        if (null != tsTotal.TaxCategory && null != tsTotal.TaxCategory.TaxScheme && null != tsTotal.TaxCategory.TaxScheme.ID)
                        {
                            if (tsTotal.TaxCategory.TaxScheme.ID.Value.Equals("VAT", StringComparison.InvariantCultureIgnoreCase) || tsTotal.TaxCategory.TaxScheme.ID.Value.Equals("TVA", StringComparison.InvariantCultureIgnoreCase))
                                taxTvaSum += tsTotal.TaxAmount.Value;
                        }
                    }
				}
				taxSumAutre = taxSum - taxTvaSum;
			}

			// These totals become null when the monetary total or the matching amount is missing,
			// while the two tax sums are always formatted strings.
			_parTotalHT = _parPort = _parEscompte = _parTotalTTC = _parAcomptes = _parNetAPayer = null;
		  if (null != invoiceType.LegalMonetaryTotal)
		  {
			if (null != invoiceType.LegalMonetaryTotal.TaxExclusiveAmount)
				_parTotalHT = invoiceType.LegalMonetaryTotal.TaxExclusiveAmount.Value.ToString("0.00");
			if (null != invoiceType.LegalMonetaryTotal.ChargeTotalAmount)
				_parPort = invoiceType.LegalMonetaryTotal.ChargeTotalAmount.Value.ToString("0.00");
			if (null != invoiceType.LegalMonetaryTotal.AllowanceTotalAmount)
				_parEscompte = invoiceType.LegalMonetaryTotal.AllowanceTotalAmount.Value.ToString("0.00");
			if (null != invoiceType.LegalMonetaryTotal.TaxInclusiveAmount)
				_parTotalTTC = invoiceType.LegalMonetaryTotal.TaxInclusiveAmount.Value.ToString("0.00");
			if (null != invoiceType.LegalMonetaryTotal.PrepaidAmount)
				_parAcomptes = invoiceType.LegalMonetaryTotal.PrepaidAmount.Value.ToString("0.00");
			if (null != invoiceType.LegalMonetaryTotal.PayableAmount)
				_parNetAPayer = invoiceType.LegalMonetaryTotal.PayableAmount.Value.ToString("0.00");
		  }
			_parTotalTPF = taxSumAutre.ToString("0.00");
			_parTotalTVA = taxTvaSum.ToString("0.00");
			// Each invoice line gives one report line, plus a second line holding only its note
			// when that note is not empty.
			for (int i = 0; i < invoiceType.InvoiceLine.Length; i++)
			{
				InvoiceLineDataReport linEnCours = new InvoiceLineDataReport(invoiceDR);
				try
				{
					// Sent invoices show the seller's item ID, received ones the buyer's; the item
					// name is the fallback when that ID is missing or empty.
					linEnCours.Article = bEmis ? invoiceType.InvoiceLine[i].Item.SellersItemIdentification.ID.Value : invoiceType.InvoiceLine[i].Item.BuyersItemIdentification.ID.Value;
				}
				catch
				{
				}
				if (string.IsNullOrEmpty(linEnCours.Article) && null != invoiceType.InvoiceLine[i].Item.Name && ! string.IsNullOrEmpty(invoiceType.InvoiceLine[i].Item.Name.Value))
					linEnCours.Article = invoiceType.InvoiceLine[i].Item.Name.Value;
				// Designation is the first description, with the item name as fallback.
				linEnCours.Designation = null != invoiceType.InvoiceLine[i].Item.Description && invoiceType.InvoiceLine[i].Item.Description.Length > 0? invoiceType.InvoiceLine[i].Item.Description[0].Value: "";
				if (string.IsNullOrEmpty(linEnCours.Designation) && null != invoiceType.InvoiceLine[i].Item.Name && !string.IsNullOrEmpty(invoiceType.InvoiceLine[i].Item.Name.Value))
					linEnCours.Designation = invoiceType.InvoiceLine[i].Item.Name.Value;
				if (null != invoiceType.InvoiceLine[i].InvoicedQuantity)
				{
					// The unit code's text is looked up in the unit resource. On a miss, a code
					// starting with "item" in any case has those four characters removed and is
					// looked up again; other misses leave the quantity text unset.
					string unit = invoiceType.InvoiceLine[i].InvoicedQuantity.unitCode.ToString();
					string unitName = _getUnitName(invoiceType.InvoiceLine[i].InvoicedQuantity.unitCode.ToString());
					if (string.IsNullOrEmpty(unitName))
					{
						unitName = invoiceType.InvoiceLine[i].InvoicedQuantity.unitCode.ToString();
						if (unitName.IndexOf("item", StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							unitName =  unitName.Substring(4);
						    // Trailing zeros are dropped, not decimals: 2.50 gives 2.5 and 3.000
						    // gives 3, in the current culture.
						    linEnCours.QuantiteFact = invoiceType.InvoiceLine[i].InvoicedQuantity.Value.ToString("0.##########") + " " + _getUnitName(unitName);
						}
					}
					else

					linEnCours.QuantiteFact = invoiceType.InvoiceLine[i].InvoicedQuantity.Value.ToString("0.##########") + " " + _getUnitName(invoiceType.InvoiceLine[i].InvoicedQuantity.unitCode.ToString());
				}
				try
				{
					// Priced quantity is invoiced quantity times the orderable unit factor,
					// defaulting to 1; for example 4 × 2.5 gives "10". A missing quantity or price
					// leaves it blank.
					decimal tempQuan = (null == invoiceType.InvoiceLine[i].Price.OrderableUnitFactorRate) ? new decimal(1) : invoiceType.InvoiceLine[i].Price.OrderableUnitFactorRate.Value;
					linEnCours.QuantiteTarif = (invoiceType.InvoiceLine[i].InvoicedQuantity.Value * tempQuan).ToString("0.##########");
				}
				catch
				{
				}
				// Unit price and line amount are read without null checks and use the decimal's
				// default formatting.
				linEnCours.PU = invoiceType.InvoiceLine[i].Price.PriceAmount.Value.ToString();
				linEnCours.MontantHT = invoiceType.InvoiceLine[i].LineExtensionAmount.Value.ToString();
				try
				{
					// The VAT code shown is the category ID of the line's first tax subtotal.
					linEnCours.TVA = invoiceType.InvoiceLine[i].TaxTotal[0].TaxSubtotal[0].TaxCategory.ID.Value;
				}
				catch
				{
				}
				decimal iTaux = new decimal(0);
			  try
			  {
				// Only allowances (ChargeIndicator false) with a multiplier count. For example
				// 0.05 and 0.10 sum to 0.15, times 100 gives "15.00". A zero total or a missing
				// allowance array leaves the discount blank.
				for (int j = 0; j < invoiceType.InvoiceLine[i].AllowanceCharge.Length; j++)
				{
					if(!invoiceType.InvoiceLine[i].AllowanceCharge[j].ChargeIndicator.Value && invoiceType.InvoiceLine[i].AllowanceCharge[j].MultiplierFactorNumeric != null)
						iTaux += invoiceType.InvoiceLine[i].AllowanceCharge[j].MultiplierFactorNumeric.Value;
				}
				iTaux *= new decimal(100);
				if(iTaux > new decimal(0))
					linEnCours.Remise = iTaux.ToString("0.00");
			  }
			  catch
			  {
			  }
				invoiceDR.Lines.Add(linEnCours);
				if (null != invoiceType.InvoiceLine[i].Note && ! string.IsNullOrEmpty(invoiceType.InvoiceLine[i].Note.Value))
				{
					linEnCours = new InvoiceLineDataReport(invoiceDR);
					linEnCours.Designation = invoiceType.InvoiceLine[i].Note.Value;
					invoiceDR.Lines.Add(linEnCours);
				}
			}
			// One tax report line per subtotal across all tax totals, not merged by rate.
			if (null != invoiceType.TaxTotal)
			{
				foreach (TaxTotalType taxTotal in invoiceType.TaxTotal)
				{
					if (null != taxTotal.TaxSubtotal)
					foreach (TaxSubtotalType tSub in taxTotal.TaxSubtotal)
					{
						InvoiceLineDataReportTaxe linEnCours = new InvoiceLineDataReportTaxe(invoiceDR);
						if (null != tSub.TaxableAmount)
							linEnCours.Base = tSub.TaxableAmount.Value.ToString();
						if (null != tSub.TaxAmount)
							linEnCours.MontantTaxe = tSub.TaxAmount.Value.ToString();
						if (null != tSub.TaxCategory && null != tSub.TaxCategory.ID)
							linEnCours.TaxeType = tSub.TaxCategory.ID.Value;
						try
						{
							// The rate falls back in turn to the category percent, then the
							// category ID, then the subtotal percent; if all throw, it stays
							// unset.
							linEnCours.Taux = tSub.TaxCategory.Percent.Value.ToString();
						}
						catch
						{
						  try
						  {
							linEnCours.Taux = tSub.TaxCategory.ID.Value;
						  }
						  catch
						  {
							try
							{
							    linEnCours.Taux = tSub.Percent.Value.ToString();
							}
							catch
							{
							}
						  }
						}
						invoiceDR.LinesTaxe.Add(linEnCours);
					}
				}
			}
			// Each prepaid payment becomes one down-payment line with its date and amount.
			if (null != invoiceType.PrepaidPayment)
			{
				foreach (PaymentType payType in invoiceType.PrepaidPayment)
				{
					InvoiceLineDataReportAcompte linEnCours = new InvoiceLineDataReportAcompte(invoiceDR);
					linEnCours.Date = payType.PaidDate.Value.ToString("dd/MM/yyyy");
					linEnCours.MontantAcompte = payType.PaidAmount.Value.ToString();
					invoiceDR.LinesAcompte.Add(linEnCours);
				}
			}
			// Each payment means becomes one due-date line; its amount comes from the payment
			// terms.
			if (null != invoiceType.PaymentMeans)
			{
				foreach (PaymentMeansType payMeans in invoiceType.PaymentMeans)
				{
					InvoiceLineDataReportEcheance linEnCours = new InvoiceLineDataReportEcheance(invoiceDR);
					linEnCours.Date = payMeans.PaymentDueDate.Value.ToString("dd/MM/yyyy");
					linEnCours.ModeReglement = payMeans.PaymentMeansCode.Value;
					// The amount is taken from the first terms entry whose PaymentMeansID equals
					// the means ID. Entries without an ID reset it to empty, but a later match
					// still overwrites that.
					foreach (PaymentTermsType payTerm in invoiceType.PaymentTerms)
					{
						if (null != payTerm.PaymentMeansID)
						{
							if (payTerm.PaymentMeansID.Value == payMeans.ID.Value)
							{
								linEnCours.Montant = payTerm.Amount.Value.ToString();
								break;
							}
						}
						else
							linEnCours.Montant = "";
					}

					invoiceDR.LinesEcheance.Add(linEnCours);
				}
			}
			// Rendering reads the _par fields filled above, so this call must stay last.
			return this._showReport(invoiceDR, title, folderNameRDLC );
		}

		/// <summary>
		/// retourne le nom de l'unité depuis le code
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string _getUnitName(string code)
		{
			// The unit resources return null for a code with no entry, which the caller treats as
			// a miss.
			return EdiFactUnitCode.ResourceManager.GetString(code);
		}

		/// <summary>
		/// génération du fichier rdlc au format pdf
		/// </summary>
		/// <param name="rapport"></param>
		/// <returns></returns>
		private byte[] _showReport(Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc.InvoiceDataReport rapport,string title, string rdlcFileName)
		{
			try
			{
				// The report data and every _par field are passed positionally, so their order
				// must match the FactureRapportEdition constructor.
				FactureRapportEdition frpt = new FactureRapportEdition(rapport, title, rdlcFileName, _parTotalHT,_parPort,_parEscompte,_parTotalTPF,_parTotalTVA,_parTotalTTC,_parAcomptes,_parNetAPayer,_parBeneficiaire,_parCommentaire,_parNumFacture, _parReference);
				return frpt.PrintToPdf();
			}
		  catch (Exception re)
		  {
			// Failures show the inner exception's message when there is one, then the method
			// returns null instead of rethrowing.
			System.Windows.Forms.MessageBox.Show((re.InnerException ?? re).Message);
		  }
			return null;
		}

		/// <summary>
		/// retourne la libellé pour la première ligne de la boite reference dans le cas d'une facture d'acompte ou duplicata dacompte
		/// </summary>
		/// <param name="invType"></param>
		/// <returns></returns>
		private void _affectReferencePartieAcompte(InvoiceType invType, ref string refLign1)
		{
			// Builds "order ID du dd/MM/yyyy", using asterisks for a missing ID or date; with no
			// order reference the whole line is placeholders.
			if (null != invType.OrderReference)
			{
				if (null != invType.OrderReference.ID && !string.IsNullOrEmpty(invType.OrderReference.ID.Value))
					refLign1 = invType.OrderReference.ID.Value;
				else
					refLign1 = "******";
				if (null != invType.OrderReference.IssueDate)
					refLign1 += " du " + invType.OrderReference.IssueDate.Value.ToString("dd/MM/yyyy");
				else
					refLign1 += " du **/**/****";
			}
			else
				refLign1 = "****** du **/**/****";
		}

		/// <summary>
		/// retourne la libellé pour la première ligne de la boite reference en cas d'avoir ou de duplicatat d'avoir
		/// </summary>
		/// <param name="invType"></param>
		/// <returns></returns>
		private void _affectReferencePartieAvoir(InvoiceType invType, ref string refLign1)
		{
			if (null != invType.BillingReference && invType.BillingReference.Length > 0 && null != invType.BillingReference[0].InvoiceDocumentReference)
			{
				if (null != invType.BillingReference[0].InvoiceDocumentReference.ID && !string.IsNullOrEmpty(invType.BillingReference[0].InvoiceDocumentReference.ID.Value))
					refLign1 = invType.BillingReference[0].InvoiceDocumentReference.ID.Value;
				else
					refLign1 = "******";
				if (null != invType.BillingReference[0].InvoiceDocumentReference.IssueDate)
					refLign1 += " du " + invType.BillingReference[0].InvoiceDocumentReference.IssueDate.Value.ToString("dd/MM/yyyy");
				else
					refLign1 += " du **/**/****";
			}
			else
				refLign1 = " du **/**/****";
		}

		/// <summary>
		/// retourne la libellé pour la deuxième ligne de la boite reference en cas de facture normal ou de duplicata de facture
		/// </summary>
		/// <param name="invType"></param>
		/// <returns></returns>
		private void _affectReferencePartieFacture(InvoiceType invType, ref string refLign1)
		{
			// Uses the first despatch document reference, with the same ID and date format and
			// placeholders as the order reference.
			if (null != invType.DespatchDocumentReference && invType.DespatchDocumentReference.Length > 0)
			{
				if (null != invType.DespatchDocumentReference[0].ID && !string.IsNullOrEmpty(invType.DespatchDocumentReference[0].ID.Value))
					refLign1 = invType.DespatchDocumentReference[0].ID.Value;
				else
					refLign1 = "******";
				if (null != invType.DespatchDocumentReference[0].IssueDate)
					refLign1 += " du " + invType.DespatchDocumentReference[0].IssueDate.Value.ToString("dd/MM/yyyy");
				else
					refLign1 += " du **/**/****";
			}
			else
				refLign1 = "****** du **/**/****";
		}


		#endregion
	}
}
