// Classes of the pain.008.001.02 schema (customer direct debit initiation, version 2) with the
// members the viewer reads; other elements of a file are skipped by the serializer.
namespace PluginViewer.SEPA.Xsd.pain00800102
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot and XmlType place Document in the pain.008.001.02 namespace, so XmlSerializer
    /// accepts only a root Document element in exactly that namespace. A file whose root is in
    /// another pain version's namespace is rejected when read.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    [XmlRoot(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02", IsNullable = false)]
    public class Document
    {
        /// <summary>
        /// There is no XmlElement attribute here, so the element name comes from the property name;
        /// renaming the property changes which element is read.
        /// </summary>
        public CustomerDirectDebitInitiationV02 CstmrDrctDbtInitn { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class CustomerDirectDebitInitiationV02
    {
        public GroupHeader39 GrpHdr { get; set; }
        /// <summary>
        /// With XmlElement, each PmtInf is read as a repeated sibling element, in file order.
        /// Without it, the serializer would expect one wrapper element holding child elements named
        /// after the item type.
        /// </summary>
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation4[] PmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class GroupHeader39
    {
        public string MsgId { get; set; }
        /// <summary>
        /// Without a DataType, the value is read as xs:dateTime. If the element is absent, the
        /// property keeps default(DateTime).
        /// </summary>
        public System.DateTime CreDtTm { get; set; }
        public PartyIdentification32 InitgPty { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class PartyIdentification32
    {
        public string Nm { get; set; }
        public Party6Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class Party6Choice
    {
        /// <summary>
        /// This is a schema choice: the element name picks the runtime type of Item. OrgId gives
        /// OrganisationIdentification4, PrvtId gives PersonIdentification5, and neither leaves Item
        /// null, so readers must type-test Item before using it.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification4))]
        [XmlElement("PrvtId", typeof(PersonIdentification5))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class OrganisationIdentification4
    {
        public string BICOrBEI { get; set; }
    }

    /// <summary>
    /// This class has no members, so only the presence of PrvtId is recorded and its content is
    /// skipped.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class PersonIdentification5
    {
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class PaymentInstructionInformation4
    {
        /// <summary>
        /// DataType date reads an xs:date with no time part; for example, 2012-05-01 gives midnight
        /// of that day.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime ReqdColltnDt { get; set; }
        public PartyIdentification32 Cdtr { get; set; }
        public CashAccount16 CdtrAcct { get; set; }
        /// <summary>
        /// The creditor agent and the debtor agent of each transaction share this identification
        /// type.
        /// </summary>
        public BranchAndFinancialInstitutionIdentification4 CdtrAgt { get; set; }
        [XmlElement("DrctDbtTxInf")]
        public DirectDebitTransactionInformation9[] DrctDbtTxInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class CashAccount16
    {
        public AccountIdentification4Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class AccountIdentification4Choice
    {
        /// <summary>
        /// This is the same choice pattern as Party6Choice: an IBAN element makes Item a plain
        /// string, while Othr makes it a GenericAccountIdentification1 whose Id holds the account.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class BranchAndFinancialInstitutionIdentification4
    {
        public FinancialInstitutionIdentification7 FinInstnId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class FinancialInstitutionIdentification7
    {
        public string BIC { get; set; }
        /// <summary>
        /// Either BIC or Othr may be present; the one that is absent stays null.
        /// </summary>
        public GenericFinancialIdentification1 Othr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class GenericFinancialIdentification1
    {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class DirectDebitTransactionInformation9
    {
        public PaymentIdentification1 PmtId { get; set; }
        public ActiveOrHistoricCurrencyAndAmount InstdAmt { get; set; }
        public DirectDebitTransaction6 DrctDbtTx { get; set; }
        public BranchAndFinancialInstitutionIdentification4 DbtrAgt { get; set; }
        public PartyIdentification32 Dbtr { get; set; }
        public CashAccount16 DbtrAcct { get; set; }
        public RemittanceInformation5 RmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class PaymentIdentification1
    {
        public string InstrId { get; set; }
        public string EndToEndId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class ActiveOrHistoricCurrencyAndAmount
    {
        /// <summary>
        /// Ccy is read from the attribute of the amount element, not from a child element.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }
        /// <summary>
        /// XmlText takes the element's text as an xs:decimal, with a dot separator whatever the
        /// culture. For example, an InstdAmt element with Ccy EUR and text 12.50 gives Ccy "EUR"
        /// and Value 12.50m.
        /// </summary>
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class DirectDebitTransaction6
    {
        public MandateRelatedInformation6 MndtRltdInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class MandateRelatedInformation6
    {
        /// <summary>
        /// The mandate id sits two levels down, under DrctDbtTx and then MndtRltdInf; if either
        /// level is missing, the parent property is null.
        /// </summary>
        public string MndtId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")]
    public class RemittanceInformation5
    {
        /// <summary>
        /// Repeated Ustrd lines are kept as separate entries in file order and are not joined.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
    }
}
