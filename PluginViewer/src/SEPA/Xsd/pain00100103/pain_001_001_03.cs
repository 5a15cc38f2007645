// Classes of the pain.001.001.03 schema (customer credit transfer initiation, version 3) with the
// members the viewer reads; other elements of a file are skipped by the serializer.
namespace PluginViewer.SEPA.Xsd.pain00100103
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot ties the Document element to this namespace URI, so a serializer built for this type
    /// accepts only files whose root element carries exactly this namespace; a file of another
    /// message version fails at the root.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    [XmlRoot(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03", IsNullable = false)]
    public class Document
    {
        public CustomerCreditTransferInitiationV03 CstmrCdtTrfInitn { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class CustomerCreditTransferInitiationV03
    {
        public GroupHeader32 GrpHdr { get; set; }
        /// <summary>
        /// Each PmtInf child is one payment block, kept in file order.
        /// </summary>
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation3[] PmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class GroupHeader32
    {
        public string MsgId { get; set; }
        public System.DateTime CreDtTm { get; set; }
        /// <summary>
        /// Kept as the file's text and not parsed as a number.
        /// </summary>
        public string NbOfTxs { get; set; }
        public decimal CtrlSum { get; set; }
        /// <summary>
        /// The serializer sets this true only when CtrlSum was in the file; false means CtrlSum is
        /// absent and its 0 is not a real total.
        /// </summary>
        [XmlIgnore]
        public bool CtrlSumSpecified { get; set; }
        public PartyIdentification32 InitgPty { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class PartyIdentification32
    {
        public string Nm { get; set; }
        public Party6Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class Party6Choice
    {
        /// <summary>
        /// A single Item: an OrganisationIdentification4 for OrgId or a PersonIdentification5 for
        /// PrvtId; test the runtime type before casting.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification4))]
        [XmlElement("PrvtId", typeof(PersonIdentification5))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class OrganisationIdentification4
    {
        public string BICOrBEI { get; set; }
    }

    /// <summary>
    /// With no members, a PrvtId is recognised but none of its content is kept.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class PersonIdentification5
    {
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class PaymentInstructionInformation3
    {
        public string PmtInfId { get; set; }
        /// <summary>
        /// Read as an xs:date in yyyy-MM-dd form, not as a date and time.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime ReqdExctnDt { get; set; }
        public PartyIdentification32 Dbtr { get; set; }
        public CashAccount16 DbtrAcct { get; set; }
        [XmlElement("CdtTrfTxInf")]
        public CreditTransferTransactionInformation10[] CdtTrfTxInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class CashAccount16
    {
        public AccountIdentification4Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class AccountIdentification4Choice
    {
        /// <summary>
        /// No choice identifier is needed here: a string Item is the IBAN, a
        /// GenericAccountIdentification1 is an Othr account whose Id holds the number.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class CreditTransferTransactionInformation10
    {
        public PaymentIdentification1 PmtId { get; set; }
        public AmountType3Choice Amt { get; set; }
        public PartyIdentification32 Cdtr { get; set; }
        public CashAccount16 CdtrAcct { get; set; }
        public RemittanceInformation5 RmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class PaymentIdentification1
    {
        public string InstrId { get; set; }
        public string EndToEndId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class AmountType3Choice
    {
        /// <summary>
        /// Only InstdAmt is mapped, so a present Item is an ActiveOrHistoricCurrencyAndAmount.
        /// </summary>
        [XmlElement("InstdAmt", typeof(ActiveOrHistoricCurrencyAndAmount))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class ActiveOrHistoricCurrencyAndAmount
    {
        /// <summary>
        /// The currency comes from the Ccy attribute and the amount from the element text: an
        /// InstdAmt with Ccy EUR and text 1250.50 gives Ccy "EUR" and Value 1250.50.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }
        /// <summary>
        /// Parsed as xs:decimal whatever the machine's culture, so the text must use a dot; a comma
        /// makes the read fail.
        /// </summary>
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03")]
    public class RemittanceInformation5
    {
        /// <summary>
        /// Each Ustrd line becomes one array entry in file order.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
    }
}
