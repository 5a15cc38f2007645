// Classes of the pain.008.001.01 schema (direct debit initiation, version 1) with the members the
// viewer reads; other elements of a file are skipped by the serializer.
namespace PluginViewer.SEPA.Xsd.pain00800101
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot binds Document to the pain.008.001.01 namespace; a file whose root element has any
    /// other namespace is rejected when deserialized as this type.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    [XmlRoot(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01", IsNullable = false)]
    public class Document
    {
        /// <summary>
        /// The message element's name contains dots, which a C# property name cannot, so the name
        /// is given here; the property shares the name of its type.
        /// </summary>
        [XmlElement("pain.008.001.01")]
        public pain00800101 pain00800101 { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class pain00800101
    {
        public GroupHeader1 GrpHdr { get; set; }
        /// <summary>
        /// Each PmtInf child is one collection block, in file order.
        /// </summary>
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation2[] PmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class GroupHeader1
    {
        public string MsgId { get; set; }
        /// <summary>
        /// Read as an xs:dateTime, with its time of day.
        /// </summary>
        public System.DateTime CreDtTm { get; set; }
        public PartyIdentification8 InitgPty { get; set; }
    }

    /// <summary>
    /// Name and identification of a party; here it serves for the initiating party, the creditor
    /// and each debtor.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class PartyIdentification8
    {
        public string Nm { get; set; }
        public Party2Choice Id { get; set; }
    }

    /// <summary>An organisation (OrgId) or up to four person identifications (PrvtId).</summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class Party2Choice
    {
        /// <summary>
        /// Each OrgId or PrvtId child becomes one entry in file order, typed
        /// OrganisationIdentification2 or PersonIdentification3.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification2))]
        [XmlElement("PrvtId", typeof(PersonIdentification3))]
        public object[] Items { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class OrganisationIdentification2
    {
        /// <summary>
        /// Each is optional and stays null when the file omits it.
        /// </summary>
        public string BIC { get; set; }
        public string BEI { get; set; }
    }

    /// <summary>
    /// Its members match the eight element names of PersonIdentification3.Item one for one, as
    /// XmlChoiceIdentifier requires.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01", IncludeInSchema = false)]
    public enum ItemChoiceType { AlnRegnNb, CstmrNb, DrvrsLicNb, IdntyCardNb, MplyrIdNb, PsptNb, SclSctyNb, TaxIdNb }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class PersonIdentification3
    {
        /// <summary>
        /// The eight identifiers all arrive as string, so ItemElementName, set in the same read, is
        /// what says which one it is.
        /// </summary>
        [XmlElement("AlnRegnNb", typeof(string))]
        [XmlElement("CstmrNb", typeof(string))]
        [XmlElement("DrvrsLicNb", typeof(string))]
        [XmlElement("IdntyCardNb", typeof(string))]
        [XmlElement("MplyrIdNb", typeof(string))]
        [XmlElement("PsptNb", typeof(string))]
        [XmlElement("SclSctyNb", typeof(string))]
        [XmlElement("TaxIdNb", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML; the serializer fills it from the element name of
        /// Item.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    /// <summary>
    /// One collection block: the creditor, its account and agent, the collection date, and the
    /// debits drawn on each debtor.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class PaymentInstructionInformation2
    {
        /// <summary>
        /// Read as an xs:date in yyyy-MM-dd form, not as a date and time.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime ReqdColltnDt { get; set; }
        public PartyIdentification8 Cdtr { get; set; }
        public CashAccount3 CdtrAcct { get; set; }
        public BranchAndFinancialInstitutionIdentification3 CdtrAgt { get; set; }
        /// <summary>
        /// Each repeated DrctDbtTxInf child becomes one array entry, with no wrapping element.
        /// </summary>
        [XmlElement("DrctDbtTxInf")]
        public DirectDebitTransactionInformation1[] DrctDbtTxInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class CashAccount3
    {
        public AccountIdentification3Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01", IncludeInSchema = false)]
    public enum ItemChoiceType1 { BBAN, IBAN, PrtryAcct, UPIC }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class AccountIdentification3Choice
    {
        /// <summary>
        /// IBAN, BBAN and UPIC all arrive as string and only ItemElementName tells them apart;
        /// PrtryAcct arrives as a SimpleIdentificationInformation2, whose Id holds the account.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("BBAN", typeof(string))]
        [XmlElement("UPIC", typeof(string))]
        [XmlElement("PrtryAcct", typeof(SimpleIdentificationInformation2))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class SimpleIdentificationInformation2
    {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class BranchAndFinancialInstitutionIdentification3
    {
        public FinancialInstitutionIdentification5Choice FinInstnId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class FinancialInstitutionIdentification5Choice
    {
        /// <summary>
        /// A string for BIC or a GenericIdentification3 for PrtryId; test the runtime type before
        /// casting.
        /// </summary>
        [XmlElement("BIC", typeof(string))]
        [XmlElement("PrtryId", typeof(GenericIdentification3))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class GenericIdentification3
    {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class DirectDebitTransactionInformation1
    {
        /// <summary>
        /// Debtor-side data of one debit; the creditor is on the enclosing
        /// PaymentInstructionInformation2.
        /// </summary>
        public PaymentIdentification1 PmtId { get; set; }
        /// <summary>
        /// The amount is a direct child of the transaction, not wrapped in an Amt choice.
        /// </summary>
        public CurrencyAndAmount InstdAmt { get; set; }
        public DirectDebitTransaction1 DrctDbtTx { get; set; }
        public BranchAndFinancialInstitutionIdentification3 DbtrAgt { get; set; }
        public PartyIdentification8 Dbtr { get; set; }
        public CashAccount3 DbtrAcct { get; set; }
        public RemittanceInformation1 RmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class PaymentIdentification1
    {
        public string InstrId { get; set; }
        public string EndToEndId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class CurrencyAndAmount
    {
        /// <summary>
        /// Ccy comes from the attribute and Value from the element text: Ccy "EUR" with text 80.00
        /// gives Value 80.00.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }
        /// <summary>
        /// Parsed as xs:decimal regardless of the machine's culture, so the text must use a dot; a
        /// comma makes the read fail.
        /// </summary>
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class DirectDebitTransaction1
    {
        public MandateRelatedInformation1 MndtRltdInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class MandateRelatedInformation1
    {
        /// <summary>
        /// Mandate identifier of the debit, reached through DrctDbtTx and then MndtRltdInf.
        /// </summary>
        public string MndtId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.01")]
    public class RemittanceInformation1
    {
        /// <summary>
        /// Each Ustrd line becomes one array entry in file order.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
    }
}
