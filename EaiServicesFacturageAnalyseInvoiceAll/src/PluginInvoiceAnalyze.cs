/*
 * Validates one UBL-style invoice document and collects French-language error messages with
 * standard error codes on a result object shared across calls. The public entry deserializes the
 * invoice with XmlSerializer, checks header data, then party names, addresses, identifiers,
 * payment means and credit-note references, and finally recomputes line amounts, tax sums and
 * document totals and compares them with the declared values. Some checks read the typed object
 * and others query the raw XML with XPath; these are paired by position, so the deserialized
 * arrays and the selected node lists must be in the same order. When the supplier country code is
 * present and is not "FR", the party, payment, per-document tax, TTC and delivery-date checks are
 * skipped, but the line count, line amounts and the HT and net-payable totals are still checked.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;
using Eai.Shell.Plugins;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
    /// <summary>
    /// Checks the mandatory data and the totals of an invoice
    /// </summary>
    public class PluginInvoiceAnalyze : EaiPluginsExtension, IPlugInInvoiceAnalyze
    {
        /// <summary>
        /// Loader given to the constructor; it is passed on to the base class and to the result
        /// object.
        /// </summary>
        private EaiPluginsLoader _loader;
        /// <summary>
        /// Result object created once in the constructor. Every call to AnalyzeInvoiceMandatory
        /// adds its messages to this same instance, and nothing in this class clears it.
        /// </summary>
        private PluginInvoiceResult _invoiceRes;

        /// <summary>
        /// Stores the loader and builds the shared result before any analysis can run.
        /// </summary>
        public PluginInvoiceAnalyze(EaiPluginsLoader loader) : base(loader)
        {
            _loader = loader;
            _invoiceRes = new PluginInvoiceResult(_loader);
        }
        /// <summary>
        /// Runs every check through _checkMandatory and returns the shared result. The result holds
        /// whatever messages were logged, including those from earlier calls on the same instance.
        /// The namespace manager must map the "cac" and "cbc" prefixes, because the XPath queries
        /// below use them.
        /// </summary>
        public IPluginInvoiceResult AnalyzeInvoiceMandatory(XmlDocument doc, XmlNamespaceManager m, string labelType)
        {
            _checkMandatory(doc, m, labelType);
            return _invoiceRes;
        }
        /// <summary>
        /// Adds an informational message to the shared result.
        /// </summary>
        private void _logInfo(string codeEvent, string userMessage)
        {
            _invoiceRes.AddLogInfo(userMessage);
        }
        /// <summary>
        /// Every failed check goes through here. The user message is added as an error, and the
        /// standard code (for example "InvoiceDateMissing") goes to the enumerated-error list, so
        /// callers can test codes without parsing the French text.
        /// </summary>
        private void _logError(string codeEvent, string userMessage, string msgStandard)
        {
            _invoiceRes.AddLogError(userMessage);
            _invoiceRes.AddLogEnumError(msgStandard);
        }

        /// <summary>
        /// Returns the deserialized invoice, or null when the XML cannot be read as an InvoiceType.
        /// </summary>
        private InvoiceType _getInvoiceType(XmlDocument doc)
        {
            XmlNodeReader nodeReader = null;

            InvoiceType invType = null;

            try
            {
                // A document whose root is named Invoice is deserialized directly. Any other root
                // is treated as a wrapper, and the invoice is taken as the first child of the
                // first child of the root's last child.
                if (doc.DocumentElement.Name == "Invoice")
                {
                    nodeReader = new XmlNodeReader(doc.DocumentElement);
                }
                else
                {
                    // If any node on this path is missing, the resulting NullReferenceException is
                    // caught below and the method returns null.
                    nodeReader = new XmlNodeReader(doc.DocumentElement.LastChild.FirstChild.FirstChild);
                }
                XmlSerializer serializer = new XmlSerializer(typeof(InvoiceType));

                invType = (InvoiceType)serializer.Deserialize(nodeReader);
            }
            catch (Exception lEx) { Console.WriteLine(lEx.Message); }
            // Null here means either a serializer failure or a missing invoice node. The caller
            // reports both as an unreadable document.
            return invType;
        }

        /// <summary>
        /// Selects which party identifier _findInParty looks for: tax-scheme company ID, party
        /// identification ID, or corporate registration scheme ID.
        /// </summary>
        private enum CheckPartyTypeEnum { CheckSiret, CheckTva, CorporateRegistrationSchemeID }
        /// <summary>
        /// Returns the first non-empty identifier of the requested kind, or null. Entries whose
        /// nested properties are null throw inside the inner try and are skipped. A null array
        /// makes the foreach throw, the outer catch turns that into null, and the caller then
        /// treats the identifier as absent.
        /// </summary>
        private object _findInParty(PartyType party, CheckPartyTypeEnum type)
        {
            object value = null;

            try
            {
                switch (type)
                {
                    case CheckPartyTypeEnum.CheckSiret:
                        // The CheckSiret case scans PartyTaxScheme entries for a CompanyID value.
                        foreach (PartyTaxSchemeType parTaxSh in party.PartyTaxScheme)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(parTaxSh.CompanyID.Value))
                                {
                                    value = parTaxSh.CompanyID.Value;
                                    return value;
                                }
                            }
                            catch { }
                        }
                        break;
                    case CheckPartyTypeEnum.CheckTva:
                        // The CheckTva case scans PartyIdentification entries for an ID value.
                        foreach (PartyIdentificationType parIdt in party.PartyIdentification)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(parIdt.ID.Value))
                                {
                                    value = parIdt.ID.Value;
                                    return value;
                                }
                            }
                            catch { }
                        }
                        break;
                    case CheckPartyTypeEnum.CorporateRegistrationSchemeID:
                        // This case scans legal entities for a CorporateRegistrationScheme ID.
                        foreach (PartyLegalEntityType pIdt in party.PartyLegalEntity)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(pIdt.CorporateRegistrationScheme.ID.Value))
                                {
                                    value = pIdt.CorporateRegistrationScheme.ID.Value;
                                    return value;
                                }
                            }
                            catch { }
                        }
                        break;

                }
            }
            catch
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Selects what _findInPartyLegalEntity returns from a legal entity: the registration name
        /// string or the registration address object.
        /// </summary>
        private enum LegalEntityTypeEnum { RegistrationName, RegistrationAddress }
        /// <summary>
        /// There is no try around the foreach, so a null array throws to the caller. The callers
        /// rely on this to fall back to PartyName or PostalAddress. Entries with a null
        /// RegistrationName are skipped by the inner catch.
        /// </summary>
        private object _findInPartyLegalEntity(PartyLegalEntityType[] party, LegalEntityTypeEnum type)
        {
            object value = null;
            foreach (PartyLegalEntityType pIdt in party)
            {
                try
                {
                    switch (type)
                    {
                        case LegalEntityTypeEnum.RegistrationName:
                            if (!string.IsNullOrEmpty(pIdt.RegistrationName.Value))
                            {
                                value = pIdt.RegistrationName.Value;
                                return value;
                            }
                            break;
                        case LegalEntityTypeEnum.RegistrationAddress:
                            // The address case returns the first entity's RegistrationAddress even
                            // when it is null. The caller reads null as "no address" and falls
                            // back to the party's postal address.
                            value = pIdt.RegistrationAddress;
                            return value;
                    }
                }
                catch { }
            }
            return null;
        }



        /// <summary>
        /// Returns the first non-empty party name, or null. As with the legal-entity lookup, a null
        /// array throws to the caller.
        /// </summary>
        private string _findInPartyPartyName(PartyNameType[] party)
        {
            string value = null;
            foreach (PartyNameType pIdt in party)
            {
                try
                {
                    if (!string.IsNullOrEmpty(pIdt.Name.Value))
                    {
                        value = pIdt.Name.Value;
                        return value;
                    }

                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Client variant: the label "client" selects the client wording and the client error
        /// codes.
        /// </summary>
        private void _verifyAddresseTypeClient(AddressType ad, ArrayList list, string idFacture, string labelType)
        {
            _verifyAddresseType(ad, list, idFacture, "client", labelType);
        }
        /// <summary>
        /// Supplier variant: the label "fournisseur" selects the supplier wording and the supplier
        /// error codes.
        /// </summary>
        private void _verifyAddresseTypeFournisseur(AddressType ad, ArrayList list, string idFacture, string labelType)
        {
            _verifyAddresseType(ad, list, idFacture, "fournisseur", labelType);
        }

        /// <summary>
        /// Checks the postal zone, city and country of one address. The label decides both the
        /// message wording and which code is emitted, such as CodePostalFournisseurManquant or
        /// CodePostalClientManquant.
        /// </summary>
        private void _verifyAddresseType(AddressType ad, ArrayList list, string idFacture, string label, string labelType)
        {
            // Lower-cased so the comparisons with "fournisseur" below do not depend on how the
            // caller cased the label.
            label = label.ToLower();

            try
            {
                object addressLine = ad.AddressLine;
            }
            catch
            {
                // A postal zone counts as missing when the element is absent or its value is
                // empty. The same rule applies to the city below.
                if (ad.PostalZone == null || string.IsNullOrEmpty(ad.PostalZone.Value))
                {
                    if (label == "fournisseur")
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : code postal du " + label + " non renseigné", "CodePostalFournisseurManquant");
                    }
                    else
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : code postal du " + label + " non renseigné", "CodePostalClientManquant");
                    }
                }

                //verify City Name
                if (ad.CityName == null || string.IsNullOrEmpty(ad.CityName.Value))
                {
                    if (label == "fournisseur")
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : ville du " + label + " non renseignée", "VilleFournisseurManquante");
                    }
                    else
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : ville du " + label + " non renseignée", "VilleClientManquante");
                    }
                }


                // An absent Country element and a Country with neither field filled produce the
                // same message and code.
                if (ad.Country == null)
                {
                    if (label == "fournisseur")
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : pays du " + label + " non renseigné", "PaysFournisseurManquant");
                    }
                    else
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : pays du " + label + " non renseigné", "PaysClientManquant");
                    }
                }
                else
                {
                    bool isFound = false;
                    // One non-empty field is enough: either the identification code or the country
                    // name.
                    if (ad.Country.IdentificationCode != null && !string.IsNullOrEmpty(ad.Country.IdentificationCode.Value))
                    {
                        isFound = true;
                    }
                    else if (ad.Country.Name != null && !string.IsNullOrEmpty(ad.Country.Name.Value))
                    {
                        isFound = true;
                    }
                    if (!isFound)
                    {
                        if (label == "fournisseur")
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : pays du " + label + " non renseigné", "PaysFournisseurManquant");
                        }
                        else
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : pays du " + label + " non renseigné", "PaysClientManquant");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the copy flag and the type code to the internal document kind. Code "380" gives
        /// Facture, "386" gives Acompte, and any other or missing code gives Avoir. A CopyIndicator
        /// of true picks the Duplicata variant of each. For example, CopyIndicator true with code
        /// "386" yields DuplicataAcompte, and a missing CopyIndicator with code "381" yields Avoir.
        /// </summary>
        internal static InvoiceTypeCodeEnum GetTypeInvoice(InvoiceType invType)
        {
            // Starting value only; every branch below assigns a kind.
            InvoiceTypeCodeEnum invTypeInvoice = InvoiceTypeCodeEnum.Facture;
            if (invType.CopyIndicator != null)
            {
                if (invType.CopyIndicator.Value == false)
                {
                    if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "380"))
                        invTypeInvoice = InvoiceTypeCodeEnum.Facture;
                    else if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "386"))
                        invTypeInvoice = InvoiceTypeCodeEnum.Acompte;
                    else
                        invTypeInvoice = InvoiceTypeCodeEnum.Avoir;
                }
                else
                {
                    if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "380"))
                        invTypeInvoice = InvoiceTypeCodeEnum.DuplicataFacture;
                    else if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "386"))
                        invTypeInvoice = InvoiceTypeCodeEnum.DuplicataAcompte;
                    else
                        invTypeInvoice = InvoiceTypeCodeEnum.DuplicataAvoir;
                }
            }
            else
            {
                if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "380"))
                    invTypeInvoice = InvoiceTypeCodeEnum.Facture;
                else if ((invType.InvoiceTypeCode != null) && (invType.InvoiceTypeCode.Value == "386"))
                    invTypeInvoice = InvoiceTypeCodeEnum.Acompte;
                else
                    invTypeInvoice = InvoiceTypeCodeEnum.Avoir;
            }

            return invTypeInvoice;
        }


        /// <summary>
        /// Order matters. Header checks come first, then an early return for down payments, then
        /// country-gated party checks, then line and total arithmetic whose running sums feed the
        /// final comparisons.
        /// </summary>
        private ArrayList _checkMandatory(XmlDocument doc, XmlNamespaceManager m, string labelType)
        {
            // Returned on every path.
            ArrayList list = new ArrayList();

            // A top-level Invoice element is used directly. Otherwise the invoice element is taken
            // as the first child of the first child of the document element's last child, which
            // is the same path _getInvoiceType uses for wrapped documents. All XPath lookups below
            // are relative to this element.
            XmlElement root = doc.DocumentElement.Name == "Invoice" ? doc.DocumentElement : doc.DocumentElement.LastChild?.FirstChild?.FirstChild as XmlElement;

            // Stays empty until the invoice ID is read, so messages logged before that point, or
            // for invoices with no number, show an empty number.
            string idFacture = "";
            // Filled only when the issue date passes the threshold below; it is used in the
            // missing-number message.
            string dateFacture = "";

            // A document that fails to deserialize, or has no invoice at that path, is reported
            // as unreadable and checked no further.
            InvoiceType invType = _getInvoiceType(doc);
            // No further check can run without the typed invoice, so a single error is logged and
            // the method stops.
            if (invType == null)
            {
                _logError("Erreur", labelType + ": pièce illisible.", "InvoiceUnreadable");
                return list;
            }

            // Controle de base Num. Facture et Date Facture
            bool isFSet = false;
            if (invType.IssueDate != null)
            {
                DateTime dInit = invType.IssueDate.Value;
                // A date at or before the fixed threshold (including the DateTime default) is
                // treated as not provided.
                if (invType.IssueDate.Value > new DateTime(1999, 12, 1))
                {
                    isFSet = true;
                    DateTime dTemp = invType.IssueDate.Value;
                    // Formatted with the current culture; it is only used inside message text.
                    dateFacture = dTemp.ToString();
                }
            }

            // Missing and empty invoice numbers are treated alike.
            if (invType.ID == null || string.IsNullOrEmpty(invType.ID.Value))
            {
                _logError("Erreur", labelType + "du " + dateFacture + " : numéro de la pièce non renseigné ", "InvoiceNumberMissing");
            }
            else
                idFacture = invType.ID.Value;

            if (!isFSet)
                _logError("Erreur", labelType + "n° " + idFacture + " : date de la pièce non renseignée.", "InvoiceDateMissing");

            // These header checks only log. Later code tests the same members for null before
            // reading them.
            if (invType.LegalMonetaryTotal == null)
            {
                _logError("Erreur", labelType + "n° " + idFacture + " : totaux de la pièce non renseignés.", "InvoiceSumMissing");
            }

            if (invType.AccountingSupplierParty == null)
            {
                _logError("Erreur", labelType + "n° " + idFacture + " : fournisseur facturant non renseigné.", "AccountingSupplierMissing");

            }

            if (invType.AccountingCustomerParty == null)
            {
                _logError("Erreur", labelType + "n° " + idFacture + " : client facturé non renseigné", "AccountingCustomerMissing");
            }

            // Only an absent currency element is reported; an empty value passes.
            if (invType.DocumentCurrencyCode == null)
            {
                _logError("Erreur", labelType + idFacture + " : devise de la pièce non renseignée", "DocumentCurrencyCode"); ;
            }

            // The document kind decides below whether the rest of the checks run and whether
            // credit-note references are required.
            InvoiceTypeCodeEnum cnt = GetTypeInvoice(invType);

            // Down payments and their duplicates stop after the header checks: no party, line or
            // total checks are made for them.
            if ((cnt == InvoiceTypeCodeEnum.Acompte) || (cnt == InvoiceTypeCodeEnum.DuplicataAcompte))
            {
                return list;
            }

            // Defaults to true, so an invoice with no readable supplier country is checked as
            // French.
            bool isFrance = true;

            try
            {
                // Any null along this chain throws, and the catch keeps the French default. A
                // non-empty code makes isFrance true only when it equals "FR".
                if (!string.IsNullOrEmpty(invType.AccountingSupplierParty.Party.PostalAddress.Country.IdentificationCode.Value))
                {
                    isFrance = invType.AccountingSupplierParty.Party.PostalAddress.Country.IdentificationCode.Value == "FR";
                }
            }
            catch
            {
                isFrance = true;
            }

            if (isFrance)
            {
                // Tells the two failure cases apart. It is false when the legal-entity lookup
                // threw, so the catch should still try PartyName. It is true when the PartyName
                // fallback itself threw, so it must not be retried.
                bool isType = false;


                //Fournisseur
                string value = null;
                try
                {
                    // Throws when the party or its PartyLegalEntity array is null, which skips
                    // setting isType.
                    value = (string)_findInPartyLegalEntity(invType.AccountingSupplierParty.Party.PartyLegalEntity, LegalEntityTypeEnum.RegistrationName);
                    isType = true;
                    if (string.IsNullOrEmpty(value))
                    {
                        // Registration name is preferred; the first non-empty party name is used
                        // only when the legal entities give no name.
                        value = _findInPartyPartyName(invType.AccountingSupplierParty.Party.PartyName);
                    }
                }
                catch
                {
                    if (!isType)
                    {
                        try
                        {
                            value = _findInPartyPartyName(invType.AccountingSupplierParty.Party.PartyName);
                        }
                        catch { }
                    }
                }
                // One error covers the case where no source gave a company name.
                if (string.IsNullOrEmpty(value))
                {
                    _logError("Erreur", labelType + "n° " + idFacture + " : raison sociale du fournisseur non renseignée", "RaisonSocialFournisseurManquante");
                }

                // The registration address of the legal entity is tried first; PostalAddress is
                // the fallback.
                bool isAddress = true;
                AddressType ad = null;
                try
                {
                    // A null array throws here and a null first address returns null; both lead to
                    // the PostalAddress fallback.
                    ad = (AddressType)_findInPartyLegalEntity(invType.AccountingSupplierParty.Party.PartyLegalEntity, LegalEntityTypeEnum.RegistrationAddress);
                    if (ad == null)
                        isAddress = false;
                }
                catch
                {
                    isAddress = false;
                }
                //Address
                if (isAddress)
                {
                    _verifyAddresseTypeFournisseur(ad, list, idFacture, labelType);
                }
                else
                {
                    // With no usable address at all, the four address-related errors are logged
                    // together. This matches what the address check would report field by field.
                    if (invType.AccountingSupplierParty != null && invType.AccountingSupplierParty.Party != null && invType.AccountingSupplierParty.Party.PostalAddress != null)
                    {
                        _verifyAddresseTypeFournisseur(invType.AccountingSupplierParty.Party.PostalAddress, list, idFacture, labelType);
                    }
                    else
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : adresse du fournisseur non renseignée", "AdresseFournisseurManquant");
                        _logError("Erreur", labelType + "n° " + idFacture + " : code postal du fournisseur non renseigné", "CodePostalFournisseurManquant");
                        _logError("Erreur", labelType + "n° " + idFacture + " : ville du fournisseur non renseignée", "VilleFournisseurManquante");
                        _logError("Erreur", labelType + "n° " + idFacture + " : pays du fournisseur non renseigné", "PaysFournisseurManquant");
                    }
                }

                //Siret
                if ((invType.AccountingSupplierParty == null) ||
                    (invType.AccountingSupplierParty.Party == null) ||
                    ((_findInParty(invType.AccountingSupplierParty.Party, CheckPartyTypeEnum.CheckSiret) == null) &&
                    (_findInParty(invType.AccountingSupplierParty.Party, CheckPartyTypeEnum.CheckTva) == null) &&
                    (_findInParty(invType.AccountingSupplierParty.Party, CheckPartyTypeEnum.CorporateRegistrationSchemeID) == null)))
                {
                    // Reached when the supplier party is absent or none of the three identifier
                    // lookups finds a value. Any one identifier (tax-scheme company ID,
                    // identification ID or registration scheme ID) is enough.
                    _logError("Erreur", labelType + "n° " + idFacture + " : numéro de TVA, SIRET, RCS du fournisseur non renseigné", "NumeroIdentificationIndividuelFournisseurManquant");
                }

                // Reset so the client lookup below uses the same fallback logic independently of
                // the supplier result.
                isType = false;

                //Client
                value = null;
                try
                {
                    // Same name lookup as for the supplier, applied to the customer party.
                    value = (string)_findInPartyLegalEntity(invType.AccountingCustomerParty.Party.PartyLegalEntity, LegalEntityTypeEnum.RegistrationName);
                    isType = true;
                    if (string.IsNullOrEmpty(value))
                    {
                        value = _findInPartyPartyName(invType.AccountingCustomerParty.Party.PartyName);
                    }
                }
                catch
                {
                    if (!isType)
                    {
                        try
                        {
                            value = _findInPartyPartyName(invType.AccountingCustomerParty.Party.PartyName);
                        }
                        catch { }
                    }
                }
                if (string.IsNullOrEmpty(value))
                {
                    // Logged when neither the registration name nor the party name of the customer
                    // has a value.
                    _logError("Erreur", labelType + "n° " + idFacture + " : raison sociale du client non renseignée", "RaisonSocialClientManquant");
                }
                isAddress = true;
                ad = null;
                try
                {
                    // Same address fallback as for the supplier, applied to the customer.
                    ad = (AddressType)_findInPartyLegalEntity(invType.AccountingCustomerParty.Party.PartyLegalEntity, LegalEntityTypeEnum.RegistrationAddress);
                    if (ad == null)
                        isAddress = false;
                }
                catch
                {
                    isAddress = false;
                }
                if (isAddress)
                {
                    _verifyAddresseTypeClient(ad, list, idFacture, labelType);
                }
                else
                {
                    if (invType.AccountingCustomerParty != null && invType.AccountingCustomerParty.Party != null && invType.AccountingCustomerParty.Party.PostalAddress != null)
                    {
                        _verifyAddresseTypeClient(invType.AccountingCustomerParty.Party.PostalAddress, list, idFacture, labelType);
                    }
                    else
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : adresse du client non renseignée", "AdresseClientManquante");
                        _logError("Erreur", labelType + "n° " + idFacture + " : code postal du client non renseigné", "CodePostalClientManquant");
                        _logError("Erreur", labelType + "n° " + idFacture + " : ville du client non renseignée", "VilleClientManquante");
                        _logError("Erreur", labelType + "n° " + idFacture + " : pays du client non renseigné", "PaysClientManquant");
                    }
                }

                // Same identifier rule as for the supplier: one of the three identifiers suffices.
                if ((invType.AccountingCustomerParty == null) ||
                    (invType.AccountingCustomerParty.Party == null) ||
                    ((_findInParty(invType.AccountingCustomerParty.Party, CheckPartyTypeEnum.CheckSiret) == null) &&
                    (_findInParty(invType.AccountingCustomerParty.Party, CheckPartyTypeEnum.CheckTva) == null) &&
                    (_findInParty(invType.AccountingCustomerParty.Party, CheckPartyTypeEnum.CorporateRegistrationSchemeID) == null)))
                {
                    _logError("Erreur", labelType + "n° " + idFacture + " : numéro de TVA, SIRET, RCS du client non renseigné", "NumeroIdentificationIndividuelClientManquant");
                }

                //Paiement
                if (invType.PaymentMeans != null)
                {
                    // Each payment-means entry needs both a due date and a means code; an absent
                    // PaymentMeans array raises nothing.
                    foreach (PaymentMeansType pmt in invType.PaymentMeans)
                    {
                        // The DateTime default value counts as an unset due date.
                        if (pmt.PaymentDueDate == null || pmt.PaymentDueDate.Value <= DateTime.MinValue)
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : date de règlement de l’échéance non renseignée", "DateReglementManquante");
                        }

                        if (pmt.PaymentMeansCode == null || string.IsNullOrEmpty(pmt.PaymentMeansCode.Value))
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : mode de paiement de l’échéance non renseigné", "ModeReglementManquant");
                        }
                    }
                }

                //Avoir
                if ((cnt == InvoiceTypeCodeEnum.Avoir) || (cnt == InvoiceTypeCodeEnum.DuplicataAvoir))
                {
                    // Credit notes and their duplicates must reference the original invoice. Each
                    // BillingReference needs an issue date and an ID.
                    if (invType.BillingReference != null)
                    {
                        foreach (BillingReferenceType br in invType.BillingReference)
                        {
                            // A missing InvoiceDocumentReference fails both this check and the ID
                            // check below, giving two errors for that reference.
                            if (br.InvoiceDocumentReference == null || br.InvoiceDocumentReference.IssueDate == null || br.InvoiceDocumentReference.IssueDate.Value <= DateTime.MinValue)
                            {
                                _logError("Erreur", "Avoir n° " + idFacture + " : date de la facture initiale non renseignée", "DateFactureInitialeManquante");
                            }

                            if (br.InvoiceDocumentReference == null || br.InvoiceDocumentReference.ID == null || string.IsNullOrEmpty(br.InvoiceDocumentReference.ID.Value))
                            {
                                _logError("Erreur", "Avoir n° " + idFacture + " : numéro de la facture initiale non renseignée", "NumeroFactureInitialManquant");
                            }
                        }
                    }
                    else
                    {
                        // Raise tow error if no BillingReference
                        _logError("Erreur", "Avoir n° " + idFacture + " : date de la facture initiale non renseignée", "DateFactureInitialeManquante");
                        _logError("Erreur", "Avoir n° " + idFacture + " : numéro de la facture initiale non renseignée", "NumeroFactureInitialManquant");
                    }
                }
            }
            else
            {
                isFrance = false;
            }

            // This block and the rest of the line and total arithmetic run whatever the supplier
            // country.
            if (invType.InvoiceLine != null)
            {
                if (invType.LineCountNumeric != null)
                {
                    decimal dec = invType.LineCountNumeric.Value;

                    // The declared count is converted to int through its string form and compared
                    // with the number of InvoiceLine elements. For example, a declared count of 3
                    // with 2 lines logs NombreLigneArticleIncorrect.
                    int i = int.Parse(dec.ToString());

                    if (i != invType.InvoiceLine.Length)
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : nombre de lignes d’articles incorrect", "NombreLigneArticleIncorrect");
                    }
                }
            }

            // Running sums across lines: declared HT amounts of chargeable lines, and the tax
            // amounts of lines that carry a TaxTotal.
            decimal Invoice_LineExtensionAmount = new decimal(0);
            decimal Invoice_TaxTotal_TaxAmount = new decimal(0);

            if (invType.InvoiceLine != null)
            {
                foreach (InvoiceLineType lt in invType.InvoiceLine)
                {
                    string articleName = "";
                    string articleNTD = "";

                    // A line without an ID is reported, and articleNTD stays empty for the
                    // messages that follow.
                    if (lt.ID == null || string.IsNullOrEmpty(lt.ID.Value))
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : numéro de ligne pour l’article " + articleName + " non renseigné", "ArticleReferenceMissing");
                    }
                    else
                    {
                        articleNTD = lt.ID.Value;
                    }
                    // A line with no Item is reported as missing its article, and its name also
                    // stays empty.
                    if (lt.Item == null)
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : article non renseigné sur la ligne " + articleNTD, "ArticleMissing");
                    }
                    else if (lt.Item.Name != null && !string.IsNullOrEmpty(lt.Item.Name.Value))
                    {
                        articleName = lt.Item.Name.Value;
                    }

                    if (string.IsNullOrEmpty(articleName))
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : désignation de l’article " + articleName + " non renseignée", "ArticleNomManquant");
                    }

                    // Lines whose FreeOfChargeIndicator is absent or false are chargeable and must
                    // declare a LineExtensionAmount.
                    if ((lt.FreeOfChargeIndicator == null) || (lt.FreeOfChargeIndicator.Value == false))
                    {
                        if (string.IsNullOrEmpty(articleName))
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : désignation de l’article " + articleName + " non renseignée", "ArticleNomManquant");
                        }
                        if (lt.LineExtensionAmount == null)
                        {
                            _logError("Erreur", labelType + "n° " + idFacture + " : montant HT de la ligne pour l’article " + articleName + " non renseigné", "ArticlePriseFreeTaxeMissing");
                        }
                    }


                    try
                    {
                        string value = lt.Item.SellersItemIdentification.ID.Value;
                    }
                    catch { }

                    // Absent amounts default to zero, so a missing value does not stop the
                    // arithmetic but shows up as a mismatch.
                    decimal lt_LineExtensionAmount = new decimal(0);
                    decimal lt_InvoicedQuantity = new decimal(0);
                    decimal lt_Price_OrderableUnitFactorRate = new decimal(0);
                    decimal lt_Price_PriceAmount = new decimal(0);

                    decimal lt_AllowanceCharge_TotalAmount = new decimal(0);
                    decimal lt_TaxTotal_TaxAmount = new decimal(0);
                    decimal lt_TaxTotal_TaxAmount_lt_TaxSubtotal_TaxAmount = new decimal(0);
                    decimal lt_computed_lineExtensionAmount = new decimal(0);

                    if (lt.LineExtensionAmount != null)
                    {
                        lt_LineExtensionAmount = lt.LineExtensionAmount.Value;
                    }

                    if (lt.InvoicedQuantity != null)
                    {
                        lt_InvoicedQuantity = lt.InvoicedQuantity.Value;
                    }

                    // Defaults to 1 when there is no price or rate, so the computed amount is just
                    // quantity times price.
                    if (lt.Price == null || lt.Price.OrderableUnitFactorRate == null)
                    {
                        lt_Price_OrderableUnitFactorRate = new decimal(1);
                    }
                    else
                    {
                        lt_Price_OrderableUnitFactorRate = lt.Price.OrderableUnitFactorRate.Value;
                    }


                    if (lt.Price != null && lt.Price.PriceAmount != null)
                    {
                        lt_Price_PriceAmount = lt.Price.PriceAmount.Value;
                    }


                    // Charges (ChargeIndicator true) add to the line adjustment and allowances
                    // subtract. Entries without an amount or an indicator are ignored.
                    if (lt.AllowanceCharge != null)
                    {
                        foreach (AllowanceChargeType ac in lt.AllowanceCharge)
                        {
                            if (ac.Amount != null && ac.ChargeIndicator != null)
                            {
                                if (ac.ChargeIndicator.Value == true)
                                {
                                    lt_AllowanceCharge_TotalAmount = lt_AllowanceCharge_TotalAmount + ac.Amount.Value;
                                }
                                else
                                {
                                    lt_AllowanceCharge_TotalAmount = lt_AllowanceCharge_TotalAmount - ac.Amount.Value;
                                }
                            }
                        }
                    }

                    // Free-of-charge lines are left out of the sum that is compared with the
                    // declared document HT total.
                    if ((lt.FreeOfChargeIndicator == null) || (lt.FreeOfChargeIndicator.Value == false))
                    {
                        Invoice_LineExtensionAmount = Invoice_LineExtensionAmount + lt_LineExtensionAmount;
                    }

                    if ((lt.FreeOfChargeIndicator == null) || (lt.FreeOfChargeIndicator.Value == false))
                    {
                        // Tax sums and the amount recomputation happen only for chargeable lines
                        // that carry a TaxTotal. Lines without one add no tax and are not
                        // amount-checked.
                        if (lt.TaxTotal != null)
                        {

                            foreach (TaxTotalType tt in lt.TaxTotal)
                            {
                                decimal ltt_TaxAmount = new decimal(0);
                                if (tt.TaxAmount != null)
                                {
                                    ltt_TaxAmount = tt.TaxAmount.Value;
                                }
                                lt_TaxTotal_TaxAmount = lt_TaxTotal_TaxAmount + ltt_TaxAmount;

                                if (tt.TaxSubtotal != null)
                                {
                                    foreach (TaxSubtotalType tst in tt.TaxSubtotal)
                                    {
                                        if (tst.TaxAmount != null)
                                        {
                                            lt_TaxTotal_TaxAmount_lt_TaxSubtotal_TaxAmount = lt_TaxTotal_TaxAmount_lt_TaxSubtotal_TaxAmount + tst.TaxAmount.Value;
                                        }
                                    }
                                }
                            }

                            // The sum of TaxTotal amounts must match the sum of subtotal amounts,
                            // unless no subtotal amount was given. For example, totals of 20 with
                            // subtotals 12 + 8 pass, while subtotals 12 + 7 log
                            // ErreurTaxeSumArticleTotalFinal.
                            if (lt_TaxTotal_TaxAmount != lt_TaxTotal_TaxAmount_lt_TaxSubtotal_TaxAmount && lt_TaxTotal_TaxAmount_lt_TaxSubtotal_TaxAmount != new decimal(0))
                            {
                                _logError("Erreur", labelType + "n° " + idFacture + " : total des taxes de l’article " + articleName + " incorrect", "ErreurTaxeSumArticleTotalFinal");
                            }

                            // Worked example: quantity 3, factor 1, price 10.005 and one allowance
                            // of 2 give 3 × 1 × 10.005 − 2 = 28.015.
                            lt_computed_lineExtensionAmount = (lt_InvoicedQuantity * lt_Price_OrderableUnitFactorRate * lt_Price_PriceAmount) + lt_AllowanceCharge_TotalAmount;

                            Invoice_TaxTotal_TaxAmount = Invoice_TaxTotal_TaxAmount + lt_TaxTotal_TaxAmount;


                            // An exact match passes at once. Otherwise both sides are rounded to
                            // two decimals with decimal.Round's default to-even rule, so 28.015
                            // becomes 28.02 and matches a declared 28.02 without an error.
                            if (lt_computed_lineExtensionAmount != lt_LineExtensionAmount)
                            {
                                lt_computed_lineExtensionAmount = decimal.Round(lt_computed_lineExtensionAmount, 2);
                                lt_LineExtensionAmount = decimal.Round(lt_LineExtensionAmount, 2);
                                if (lt_computed_lineExtensionAmount != lt_LineExtensionAmount)
                                {
                                    _logError("Erreur", labelType + "n° " + idFacture + " : montant HT de l’article " + articleName + " incorrect", "ErreurMontantArticle");
                                }
                            }
                        }
                    }
                }
            }

            // Zero when there is no LegalMonetaryTotal or no LineExtensionAmount, so any non-zero
            // line sum is then reported.
            decimal Facture_LineExtensionAmount = new decimal(0);

            if (invType.LegalMonetaryTotal != null && invType.LegalMonetaryTotal.LineExtensionAmount != null)
            {
                Facture_LineExtensionAmount = invType.LegalMonetaryTotal.LineExtensionAmount.Value;
            }

            // The declared document HT total must equal the exact sum of the chargeable lines'
            // declared amounts; no rounding is applied here.
            if (Facture_LineExtensionAmount != Invoice_LineExtensionAmount)
            {
                _logError("Erreur", labelType + "n° " + idFacture + " : total HT de la pièce incorrect", "ErreurMontantHorsTaxeFacture");
            }


            decimal Facture_TaxTotal_TaxAmount = new decimal(0);
            decimal Facture_LegalMonetaryTotal_PayableAmount = new decimal(0);

            XmlNodeList invoiceTaxNodes = null;

            // The raw TaxTotal nodes are paired by index with the deserialized TaxTotal array, so
            // both must list the same elements in the same order.
            if (isFrance && invType.TaxTotal != null)
            {
                invoiceTaxNodes = root.SelectNodes("cac:TaxTotal", m);

                int nbTax = 0;
                foreach (TaxTotalType invTax in invType.TaxTotal)
                {
                    // XmlNodeList returns null for an index past its end. _checkNodeValue returns
                    // false for a null element, so a missing node is reported instead of throwing.
                    if (!_checkNodeValue((XmlElement)invoiceTaxNodes[nbTax], m, "cbc:TaxAmount"))
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : montant de taxe de la pièce non renseigné", "ErreurMontantHorsTaxeFacture");
                    }
                    else
                    {
                        // Overwritten on each TaxTotal that has an amount, so the last such
                        // element's amount is what the final tax comparison uses.
                        Facture_TaxTotal_TaxAmount = invTax.TaxAmount.Value;
                        decimal sous_taxValue_Invoice = new decimal(0);

                        if (invTax.TaxSubtotal != null)
                        {
                            // Subtotal nodes are paired by index with the deserialized subtotals,
                            // in the same way as the TaxTotal nodes.
                            XmlNodeList invoiceTaxSST_Nodes = invoiceTaxNodes[nbTax].SelectNodes("cac:TaxSubtotal", m);

                            int nbTaxSubTotal = 0;
                            foreach (TaxSubtotalType sous_taxType_Invoice in invTax.TaxSubtotal)
                            {
                                decimal valueType_sous_taxType = new decimal(0);
                                string taxScheme = null;
                                bool isId = _checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cac:TaxCategory/cac:TaxScheme/cbc:ID", out taxScheme);
                                // Never null here, because _checkNodeValue sets the text to an
                                // empty string before searching.
                                taxScheme = taxScheme.ToUpper();
                                if (isId)
                                {
                                    // Only subtotals whose scheme ID is VAT or TVA, in any case,
                                    // are checked and added to the subtotal sum.
                                    if ((taxScheme == "VAT") || (taxScheme == "TVA"))
                                    {
                                        if (!_checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cbc:TaxableAmount"))
                                        {
                                            _logError("Erreur", labelType + "n° " + idFacture + " : base HT de la pièce incorrecte", "ErreurMontantTaxableArticle");
                                        }
                                        if (!_checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cbc:TaxAmount"))
                                        {
                                            _logError("Erreur", labelType + "n° " + idFacture + " : base HT de la pièce incorrecte", "ErreurMontantHTPiece");
                                        }
                                        else
                                        {
                                            valueType_sous_taxType = sous_taxType_Invoice.TaxAmount.Value;
                                        }
                                        sous_taxValue_Invoice = sous_taxValue_Invoice + valueType_sous_taxType;

                                        bool isPercent = _checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cac:TaxCategory/cbc:Percent");
                                        bool isTCID = _checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cac:TaxCategory/cbc:ID");
                                        bool isPer = _checkNodeValue((XmlElement)invoiceTaxSST_Nodes[nbTaxSubTotal], m, "cbc:Percent");
                                        // A rate is accepted at any of the three paths: category
                                        // percent, category ID, or subtotal percent.
                                        if (!isPercent && !isTCID && !isPer)
                                        {
                                            _logError("Erreur", labelType + "n° " + idFacture + " : taux de taxe de la pièce non renseigné", "TauxDesTaxeManquant");
                                        }
                                    }
                                }

                                // next
                                nbTaxSubTotal++;
                            }

                            // A non-zero subtotal sum must equal this TaxTotal's amount. For
                            // example, subtotals 10 + 5 against a declared 15 pass. A zero sum,
                            // such as when there are no VAT subtotals, is not compared.
                            if ((sous_taxValue_Invoice != Facture_TaxTotal_TaxAmount) && (sous_taxValue_Invoice != new decimal(0)))
                            {
                                _logError("Erreur", labelType + "n° " + idFacture + " : total des taxes incorrect", "ErreurSousTaxeArticle");
                            }
                        }
                    }

                    // Suivant
                    nbTax++;
                }
            }

            // Document-level charges add and allowances subtract, both for their amounts and for
            // their tax amounts. These net values adjust the expected totals below.
            decimal charge_tax_amount = new decimal(0);
            decimal charge_amount = new decimal(0);

            if (invType.AllowanceCharge != null)
            {
                foreach (AllowanceChargeType charge in invType.AllowanceCharge)
                {
                    if (charge.ChargeIndicator != null)
                    {
                        if (charge.ChargeIndicator.Value == true)
                        {
                            if (charge.TaxTotal != null && charge.TaxTotal.TaxAmount != null)
                            {
                                charge_tax_amount = charge_tax_amount + charge.TaxTotal.TaxAmount.Value;
                            }
                            if (charge.Amount != null)
                            {
                                charge_amount = charge_amount + charge.Amount.Value;
                            }
                        }
                        else
                        {
                            if (charge.TaxTotal != null && charge.TaxTotal.TaxAmount != null)
                            {
                                charge_tax_amount = charge_tax_amount - charge.TaxTotal.TaxAmount.Value;
                            }
                            if (charge.Amount != null)
                            {
                                charge_amount = charge_amount - charge.Amount.Value;
                            }
                        }
                    }
                }
            }

            // Line taxes plus net charge tax must equal the declared document tax. For example,
            // line taxes of 20, a charge tax of 2 and an allowance tax of 0.5 give 21.5.
            if (isFrance && ((Invoice_TaxTotal_TaxAmount + charge_tax_amount) != Facture_TaxTotal_TaxAmount))
            {
                _logError("Erreur", labelType + "n° " + idFacture + " : total des taxes incorrect", "ErreurMontantTotalTaxeErreur");
            }

            decimal socity_LegalMonetaryTotal_LineExtensionAmount = new decimal(0);


            if (invType.LegalMonetaryTotal != null)
            {
                MonetaryTotalType money = invType.LegalMonetaryTotal;

                if (money.LineExtensionAmount != null)
                {
                    // Holds the declared LineExtensionAmount again, as the base for the
                    // tax-exclusive check.
                    socity_LegalMonetaryTotal_LineExtensionAmount = money.LineExtensionAmount.Value;
                }

                // When TaxExclusiveAmount is given it replaces the declared line total as the HT
                // reference; otherwise the LineExtensionAmount read earlier stays.
                if (money.TaxExclusiveAmount != null)
                {
                    Facture_LineExtensionAmount = money.TaxExclusiveAmount.Value;
                }
                // HT must equal the line total plus net charges. For example, a line total of 100
                // with a charge of 10 and an allowance of 5 requires 105.
                if ((Facture_LineExtensionAmount) != (socity_LegalMonetaryTotal_LineExtensionAmount + charge_amount))
                {
                    _logError("Erreur", labelType + "n° " + idFacture + " : total HT incorrect", "ErreurMontantHTFacture");
                }
                // Stays zero when TaxInclusiveAmount is absent, which then fails the TTC and
                // net-payable checks unless the other values are also zero.
                if (money.TaxInclusiveAmount != null)
                {
                    Facture_LegalMonetaryTotal_PayableAmount = money.TaxInclusiveAmount.Value;
                }

                if (isFrance)
                {
                    decimal Facture_LeMonTo_PayableRoundingAmount = new decimal(0);
                    if (invType.LegalMonetaryTotal != null && invType.LegalMonetaryTotal.PayableRoundingAmount != null)
                    {
                        Facture_LeMonTo_PayableRoundingAmount = invType.LegalMonetaryTotal.PayableRoundingAmount.Value;
                    }

                    // TTC must equal HT + document tax + rounding. For example, 105 + 21 + 0.01
                    // requires 126.01.
                    if (Facture_LegalMonetaryTotal_PayableAmount != (Facture_LineExtensionAmount) + (Facture_TaxTotal_TaxAmount) + Facture_LeMonTo_PayableRoundingAmount)
                    {
                        _logError("Erreur", labelType + "n° " + idFacture + " : total TTC incorrect", "ErreurMontantTTCFacture");
                    }
                }

                decimal Facture_LegalMonetaryTotal_ChargeTotalAmount = new decimal(0);
                decimal Facture_LegalMonetaryTotal_PrepaidAmount = new decimal(0);

                // PayableAmount must equal the tax-inclusive amount minus any prepaid amount. For
                // example, 126.01 − 26.01 requires 100.
                if (money.PayableAmount != null)
                {
                    Facture_LegalMonetaryTotal_ChargeTotalAmount = money.PayableAmount.Value;
                }

                if (money.PrepaidAmount != null)
                {
                    Facture_LegalMonetaryTotal_PrepaidAmount = money.PrepaidAmount.Value;
                }

                if (Facture_LegalMonetaryTotal_ChargeTotalAmount != Facture_LegalMonetaryTotal_PayableAmount - Facture_LegalMonetaryTotal_PrepaidAmount)
                {
                    _logError("Erreur", labelType + "n° " + idFacture + " : net à payer  incorrect", "ErreurNetAPayer");
                }

            }


            if (isFrance)
            {
                bool isDelivery = false;
                bool isInvoicePeriod = false;
                // Dates at or before this fixed threshold, including the DateTime default, do not
                // count as given.
                DateTime minDate = new DateTime(2000, 1, 1);
                try
                {
                    // Only the first document-level Delivery is read. A missing array, a missing
                    // element or a null date throws, and the flag then stays false.
                    isDelivery = invType.Delivery[0].ActualDeliveryDate.Value > minDate;
                }
                catch { }

                try
                {
                    // Both the start and the end of the first invoice period must pass the
                    // threshold.
                    isInvoicePeriod = invType.InvoicePeriod[0].StartDate.Value > minDate && invType.InvoicePeriod[0].EndDate.Value > minDate ? true : false;
                }
                catch { }

                if (invType.InvoiceLine != null)
                {
                    // Line nodes are paired by index with the deserialized lines. The counter
                    // advances for free lines too, which keeps the pairing aligned.
                    XmlNodeList invoiceLineNodes = root.SelectNodes("cac:InvoiceLine", m);

                    int nbLine = 0;
                    foreach (InvoiceLineType il in invType.InvoiceLine)
                    {
                        XmlElement lineRoot = (XmlElement)invoiceLineNodes[nbLine];

                        // Quantity, price, VAT-rate and delivery-date checks apply only to
                        // chargeable lines.
                        if ((il.FreeOfChargeIndicator == null) || (il.FreeOfChargeIndicator.Value == false))
                        {
                            string ItemName = "";
                            try
                            {
                                ItemName = il.Item.Name.Value;
                            }
                            catch
                            {
                            }
                            string ItemNTD = "";
                            try
                            {
                                ItemNTD = il.Item.SellersItemIdentification.ID.Value;
                            }
                            catch
                            {
                            }
                            // A quantity or price element that is present but has empty text
                            // counts as missing.
                            if (!_checkNodeValue(lineRoot, m, "cbc:InvoicedQuantity"))
                            {
                                _logError("Erreur", labelType + "n° " + idFacture + " : quantité de l’article " + ItemName + " non renseignée", "ArticleQuantiteManquante");
                            }
                            if (!_checkNodeValue(lineRoot, m, "cac:Price/cbc:PriceAmount"))
                            {
                                _logError("Erreur", labelType + "n° " + idFacture + " : prix de l’article " + ItemName + " non renseigné"
                                    + ItemNTD, "ArticlePrixUnitaireManquant");
                            }

                            bool isPercent = false;
                            // A percent on the item's classified tax category is enough; otherwise
                            // every VAT subtotal in the line's TaxTotal must give a rate.
                            if (_checkNodeValue(lineRoot, m, "cac:Item/cac:ClassifiedTaxCategory/cbc:Percent"))
                            {
                                isPercent = true;
                            }
                            if (!isPercent)
                            {
                                if (il.TaxTotal != null)
                                {
                                    XmlNodeList taxNodeList = lineRoot.SelectNodes("cac:TaxTotal", m);

                                    foreach (XmlNode taxNode in taxNodeList)
                                    {
                                        XmlNodeList subTaxNodeList = taxNode.SelectNodes("cac:TaxSubtotal", m);

                                        foreach (XmlNode subTaxNode in subTaxNodeList)
                                        {
                                            bool isPercent2 = _checkNodeValue((XmlElement)subTaxNode, m, "cac:TaxCategory/cbc:Percent");
                                            bool isTCID = _checkNodeValue((XmlElement)subTaxNode, m, "cac:TaxCategory/cbc:ID");
                                            bool isPer2 = _checkNodeValue((XmlElement)subTaxNode, m, "cbc:Percent");

                                            string taxScheme = null;
                                            bool isId = _checkNodeValue((XmlElement)subTaxNode, m, "cac:TaxCategory/cac:TaxScheme/cbc:ID", out taxScheme);

                                            // Never null, because _checkNodeValue starts the out
                                            // text as an empty string.
                                            taxScheme = taxScheme.ToUpper();
                                            if (isId)
                                            {
                                                if ((taxScheme == "VAT") || (taxScheme == "TVA"))
                                                {
                                                    if (!isPercent2 && !isTCID && !isPer2)
                                                    {
                                                        _logError("Erreur", labelType + "n° " + idFacture + " : taux de TVA de l’article " + ItemName + " non renseigné", "ArticleTauxTvaManquant");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            bool isChekDate = false;

                            try
                            {
                                // A document-level delivery date or invoice period covers every
                                // line. Otherwise the line needs its own first delivery date. Both
                                // a false result and an exception from a missing line Delivery
                                // lead to the same catch.
                                isChekDate |= (isDelivery || isInvoicePeriod || il.Delivery[0].ActualDeliveryDate.Value > minDate);
                                if (!isChekDate)
                                {
                                    throw new Exception();
                                }
                            }
                            catch
                            {
                                // The message uses the fixed word "Facture" rather than labelType.
                                _logError("Erreur", " Facture n° " + idFacture + " : date de livraison de l’article " + ItemName + " non renseignée", "DateLivraison");
                            }
                        }

                        nbLine++;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns true with the first non-empty matching text. When there is no match, only empty
        /// matches, or a null element, it returns false and the text stays an empty string.
        /// </summary>
        private bool _checkNodeValue(XmlElement root, XmlNamespaceManager m, string xpath, out string text)
        {
            text = "";
            if (root == null) return false;
            XmlNodeList invoiceTotalNodes = root.SelectNodes(xpath, m);

            bool isType = false;
            foreach (XmlElement node in invoiceTotalNodes)
            {
                if (!string.IsNullOrEmpty(node.InnerText))
                {
                    text = node.InnerText;
                    isType = true;
                    break;
                }
            }
            return isType;
        }

        /// <summary>
        /// Same check as above for callers that only need presence.
        /// </summary>
        private bool _checkNodeValue(XmlElement root, XmlNamespaceManager m, string xpath)
        {
            string text = "";
            return _checkNodeValue(root, m, xpath, out text);
        }
        /// <summary>
        /// Returns true only when the XPath matches at least one element and every match has
        /// non-empty text. For example, two matches where one is empty give false.
        /// </summary>
        private bool _checkNodesValue(XmlElement root, XmlNamespaceManager m, string xpath)
        {
            XmlNodeList invoiceTotalNodes = root.SelectNodes(xpath, m);

            if (invoiceTotalNodes.Count == 0) return false;

            bool isType = true;

            foreach (XmlElement node in invoiceTotalNodes)
            {
                if (string.IsNullOrEmpty(node.InnerText))
                {
                    isType = false;
                    break;
                }
            }
            return isType;
        }
        /// <summary>
        /// Document kinds returned by GetTypeInvoice. The Acompte kinds stop checking early, and
        /// the Avoir kinds require billing references.
        /// </summary>
        public enum InvoiceTypeCodeEnum
        {
            Facture,     //380
            Avoir,
            DuplicataFacture,
            DuplicataAvoir,
            Acompte,        //386
            DuplicataAcompte,
        }
    }
}
