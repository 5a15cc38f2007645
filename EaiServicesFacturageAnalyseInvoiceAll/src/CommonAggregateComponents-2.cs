// The UBL 2 invoice (Invoice-2) and the aggregate components (CommonAggregateComponents-2) that the
// invoice check and the invoice report read: only the elements they use.
using System;
using System.Xml.Serialization;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
	/// <summary>
	/// Root of the invoice model. XmlRoot lets XmlSerializer read a document whose top element is
	/// Invoice in the UblNs.Invoice namespace; any other root element makes Deserialize throw
	/// InvalidOperationException. An element absent from the document leaves its property null, and
	/// an element with no matching property is skipped instead of failing, so readers must
	/// null-check every level.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Invoice)]
	[XmlRoot("Invoice", Namespace=UblNs.Invoice)]
	public class InvoiceType {
		/// <summary>
		/// Members default to their type's own namespace, here UblNs.Invoice, so each property
		/// names Cbc or Cac explicitly. Without these Namespace settings the elements would not
		/// match and would stay null.
		/// </summary>
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public IndicatorType CopyIndicator { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType IssueDate { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public CodeType InvoiceTypeCode { get; set; }
		/// <summary>
		/// Array properties carry XmlElement with the element name, so repeated elements sit
		/// directly under the parent with no wrapper. Two Note elements give an array of length 2;
		/// none gives null, not an empty array.
		/// </summary>
		[XmlElement("Note", Namespace=UblNs.Cbc)] public NoteType[] Note { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public CodeType DocumentCurrencyCode { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType LineCountNumeric { get; set; }
		[XmlElement("InvoicePeriod", Namespace=UblNs.Cac)] public PeriodType[] InvoicePeriod { get; set; }
		[XmlElement(Namespace=UblNs.Cac)] public OrderReferenceType OrderReference { get; set; }
		[XmlElement("BillingReference", Namespace=UblNs.Cac)] public BillingReferenceType[] BillingReference { get; set; }
		[XmlElement("DespatchDocumentReference", Namespace=UblNs.Cac)] public DocumentReferenceType[] DespatchDocumentReference { get; set; }
		[XmlElement(Namespace=UblNs.Cac)] public SupplierPartyType AccountingSupplierParty { get; set; }
		[XmlElement(Namespace=UblNs.Cac)] public CustomerPartyType AccountingCustomerParty { get; set; }
		[XmlElement(Namespace=UblNs.Cac)] public PartyType PayeeParty { get; set; }
		[XmlElement("Delivery", Namespace=UblNs.Cac)] public DeliveryType[] Delivery { get; set; }
		[XmlElement("PaymentMeans", Namespace=UblNs.Cac)] public PaymentMeansType[] PaymentMeans { get; set; }
		[XmlElement("PaymentTerms", Namespace=UblNs.Cac)] public PaymentTermsType[] PaymentTerms { get; set; }
		[XmlElement("PrepaidPayment", Namespace=UblNs.Cac)] public PaymentType[] PrepaidPayment { get; set; }
		[XmlElement("AllowanceCharge", Namespace=UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge { get; set; }
		[XmlElement("TaxTotal", Namespace=UblNs.Cac)] public TaxTotalType[] TaxTotal { get; set; }
		[XmlElement(Namespace=UblNs.Cac)] public MonetaryTotalType LegalMonetaryTotal { get; set; }
		[XmlElement("InvoiceLine", Namespace=UblNs.Cac)] public InvoiceLineType[] InvoiceLine { get; set; }
	}

	/// <summary>
	/// From here on the types are in UblNs.Cac. A property with no Namespace, such as Party, is
	/// read as a cac element, while basic values name UblNs.Cbc.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class SupplierPartyType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType CustomerAssignedAccountID { get; set; }
		public PartyType Party { get; set; }
		public ContactType AccountingContact { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class CustomerPartyType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType SupplierAssignedAccountID { get; set; }
		public PartyType Party { get; set; }
	}

	/// <summary>
	/// Party data used by the supplier, the customer and the payee. Identifications, names, tax
	/// schemes and legal entities are all repeated elements, read into arrays.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PartyType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType WebsiteURI { get; set; }
		[XmlElement("PartyIdentification")] public PartyIdentificationType[] PartyIdentification { get; set; }
		[XmlElement("PartyName")] public PartyNameType[] PartyName { get; set; }
		public AddressType PostalAddress { get; set; }
		[XmlElement("PartyTaxScheme")] public PartyTaxSchemeType[] PartyTaxScheme { get; set; }
		[XmlElement("PartyLegalEntity")] public PartyLegalEntityType[] PartyLegalEntity { get; set; }
		public ContactType Contact { get; set; }
	}

	/// <summary>
	/// One small wrapper class per repeated element mirrors the XML nesting.
	/// PartyIdentification/ID, PartyName/Name and CorporateRegistrationScheme/ID each take one
	/// extra step to reach the value.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PartyIdentificationType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PartyNameType {
		[XmlElement(Namespace=UblNs.Cbc)] public NameType Name { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PartyTaxSchemeType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType CompanyID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public TextType ExemptionReason { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PartyLegalEntityType {
		[XmlElement(Namespace=UblNs.Cbc)] public NameType RegistrationName { get; set; }
		public AddressType RegistrationAddress { get; set; }
		public CorporateRegistrationSchemeType CorporateRegistrationScheme { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class CorporateRegistrationSchemeType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
	}

	/// <summary>
	/// Used both for a party's postal address and for its legal entity's registration address.
	/// Free-form lines are repeated AddressLine elements, each holding one Line.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class AddressType {
		[XmlElement(Namespace=UblNs.Cbc)] public TextType Postbox { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NameType StreetName { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NameType CityName { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public TextType PostalZone { get; set; }
		[XmlElement("AddressLine")] public AddressLineType[] AddressLine { get; set; }
		public CountryType Country { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class AddressLineType {
		[XmlElement(Namespace=UblNs.Cbc)] public TextType Line { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class CountryType {
		[XmlElement(Namespace=UblNs.Cbc)] public CodeType IdentificationCode { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NameType Name { get; set; }
	}

	/// <summary>
	/// Shared by a party's Contact and by the supplier's AccountingContact.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class ContactType {
		[XmlElement(Namespace=UblNs.Cbc)] public TextType Telephone { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public TextType ElectronicMail { get; set; }
	}

	/// <summary>
	/// StartDate and EndDate are separate optional elements, and nothing here checks that one comes
	/// before the other.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PeriodType {
		[XmlElement(Namespace=UblNs.Cbc)] public DateType StartDate { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType EndDate { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class OrderReferenceType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType IssueDate { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class DocumentReferenceType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType IssueDate { get; set; }
	}

	/// <summary>
	/// Each BillingReference wraps one InvoiceDocumentReference, reusing the ID and issue date of
	/// DocumentReferenceType; several referenced documents mean several BillingReference entries.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class BillingReferenceType {
		public DocumentReferenceType InvoiceDocumentReference { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class DeliveryType {
		[XmlElement(Namespace=UblNs.Cbc)] public DateType ActualDeliveryDate { get; set; }
	}

	/// <summary>
	/// Each repeated PaymentMeans element becomes one entry with its own ID, due date, channel and
	/// payee account.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PaymentMeansType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public CodeType PaymentMeansCode { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType PaymentDueDate { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public CodeType PaymentChannelCode { get; set; }
		public FinancialAccountType PayeeFinancialAccount { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class FinancialAccountType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PaymentTermsType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType PaymentMeansID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType SettlementDiscountPercent { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType PenaltySurchargePercent { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType Amount { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PaymentType {
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType PaidAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public DateType PaidDate { get; set; }
	}

	/// <summary>
	/// Read both at invoice level and on each line. ChargeIndicator separates charges from
	/// allowances, and the nested TaxTotal reuses the invoice's TaxTotalType.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class AllowanceChargeType {
		[XmlElement(Namespace=UblNs.Cbc)] public IndicatorType ChargeIndicator { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType MultiplierFactorNumeric { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType Amount { get; set; }
		public TaxTotalType TaxTotal { get; set; }
	}

	/// <summary>
	/// Holds one tax amount and its breakdown. Each TaxSubtotal element becomes one entry with its
	/// taxable amount, tax amount, percent and category.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class TaxTotalType {
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType TaxAmount { get; set; }
		[XmlElement("TaxSubtotal")] public TaxSubtotalType[] TaxSubtotal { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class TaxSubtotalType {
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType TaxableAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType TaxAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType Percent { get; set; }
		public TaxCategoryType TaxCategory { get; set; }
	}

	/// <summary>
	/// Percent appears both here and on TaxSubtotalType. They are separate properties, and these
	/// classes set no link between them.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class TaxCategoryType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType Percent { get; set; }
		public TaxSchemeType TaxScheme { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class TaxSchemeType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
	}

	/// <summary>
	/// Every amount is optional and independent. XmlSerializer does no arithmetic, so totals such
	/// as TaxInclusiveAmount hold exactly the values written in the document, not values computed
	/// from the lines.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class MonetaryTotalType {
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType LineExtensionAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType TaxExclusiveAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType TaxInclusiveAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType AllowanceTotalAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType ChargeTotalAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType PrepaidAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType PayableRoundingAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType PayableAmount { get; set; }
	}

	/// <summary>
	/// One invoice line. Unlike InvoiceType.Note, its Note holds a single NoteType. Its allowances,
	/// deliveries and tax totals reuse the invoice-level types as repeated elements.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class InvoiceLineType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NoteType Note { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public InvoicedQuantityType InvoicedQuantity { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType LineExtensionAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public IndicatorType FreeOfChargeIndicator { get; set; }
		/// <summary>
		/// These three arrays name no Namespace, so they resolve to UblNs.Cac through the type's
		/// XmlType.
		/// </summary>
		[XmlElement("AllowanceCharge")] public AllowanceChargeType[] AllowanceCharge { get; set; }
		[XmlElement("Delivery")] public DeliveryType[] Delivery { get; set; }
		[XmlElement("TaxTotal")] public TaxTotalType[] TaxTotal { get; set; }
		public ItemType Item { get; set; }
		public PriceType Price { get; set; }
	}

	/// <summary>
	/// Description is repeated while Name is single. The buyer's and seller's item identifications
	/// share ItemIdentificationType, which carries only an ID.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class ItemType {
		[XmlElement("Description", Namespace=UblNs.Cbc)] public DescriptionType[] Description { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NameType Name { get; set; }
		public ItemIdentificationType BuyersItemIdentification { get; set; }
		public ItemIdentificationType SellersItemIdentification { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class ItemIdentificationType {
		[XmlElement(Namespace=UblNs.Cbc)] public IdentifierType ID { get; set; }
	}

	/// <summary>
	/// Holds PriceAmount and BaseQuantity side by side. The classes store both values as read and
	/// derive no unit price from them.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=UblNs.Cac)]
	public class PriceType {
		[XmlElement(Namespace=UblNs.Cbc)] public AmountType PriceAmount { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public QuantityType BaseQuantity { get; set; }
		[XmlElement(Namespace=UblNs.Cbc)] public NumericType OrderableUnitFactorRate { get; set; }
	}
}
