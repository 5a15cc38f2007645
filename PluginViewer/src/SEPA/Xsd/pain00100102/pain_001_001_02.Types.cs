// Types of the pain.001.001.02 schema that the classes beside this file use, with the members the
// viewer reads (other elements of a file are skipped by the serializer).
namespace PluginViewer.SEPA.Xsd.pain00100102
{
    using System.Xml.Serialization;

    /// <summary>
    /// Enum values are matched by their exact member names, so element text outside these codes
    /// makes XmlSerializer throw when the file is read.
    /// </summary>
    public enum Grouping1Code { SNGL, GRPD, MIXD }

    public enum AddressType2Code { ADDR, PBOX, HOME, BIZZ, MLTO, DLVY }

    public enum DocumentType3Code { RADM, RPIN, FXDR, DISP, PUOR, SCOR }

    public enum DocumentType2Code { MSIN, CNFA, DNFA, CINV, CREN, DEBN, HIRI, SBIN, CMCN, SOAC, DISP }

    /// <summary>
    /// IncludeInSchema = false keeps this enum out of any schema exported from these classes; such
    /// enums only record which element of a choice was read.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType5 { CdtNoteAmt, DscntApldAmt, DuePyblAmt, RmtdAmt, TaxAmt }

    /// <summary>
    /// Members match the eight element names on PersonIdentification3.Item one for one, as
    /// XmlChoiceIdentifier requires; a missing or extra name makes building the serializer fail.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType { AlnRegnNb, CstmrNb, DrvrsLicNb, IdntyCardNb, MplyrIdNb, PsptNb, SclSctyNb, TaxIdNb }

    public class BranchAndFinancialInstitutionIdentification3
    {
        public FinancialInstitutionIdentification5Choice FinInstnId { get; set; }
    }

    public class FinancialInstitutionIdentification5Choice
    {
        /// <summary>
        /// A string when the element was BIC, a GenericIdentification3 when it was PrtryId; test
        /// the runtime type before casting.
        /// </summary>
        [XmlElement("BIC", typeof(string))]
        [XmlElement("PrtryId", typeof(GenericIdentification3))]
        public object Item { get; set; }
    }

    public class GenericIdentification3
    {
        public string Id { get; set; }
        public string Issr { get; set; }
    }

    /// <summary>An organisation (OrgId) or up to four person identifications (PrvtId).</summary>
    public class Party2Choice
    {
        /// <summary>
        /// Each OrgId or PrvtId child becomes one entry in document order, typed
        /// OrganisationIdentification2 or PersonIdentification3, so both kinds can be mixed in the
        /// array.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification2))]
        [XmlElement("PrvtId", typeof(PersonIdentification3))]
        public object[] Items { get; set; }
    }

    public class OrganisationIdentification2
    {
        /// <summary>
        /// Each identifier is its own optional element and stays null when the file omits it.
        /// </summary>
        public string BIC { get; set; }
        public string IBEI { get; set; }
        public string BEI { get; set; }
        public string EANGLN { get; set; }
        public string USCHU { get; set; }
        public string DUNS { get; set; }
        public string BkPtyId { get; set; }
        public string TaxIdNb { get; set; }
        public GenericIdentification3 PrtryId { get; set; }
    }

    public class PersonIdentification3
    {
        /// <summary>
        /// All eight elements map to string, so the value alone cannot say which identifier it is;
        /// ItemElementName, filled in the same read, names it.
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
        /// XmlIgnore keeps this out of the XML itself; the serializer sets it from the element name
        /// of Item.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    public class SimpleIdentificationInformation2
    {
        public string Id { get; set; }
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType1 { BBAN, IBAN, PrtryAcct, UPIC }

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

    public class CashAccount3
    {
        public AccountIdentification3Choice Id { get; set; }
        /// <summary>
        /// Optional; null when the file gives no currency for the account.
        /// </summary>
        public string Ccy { get; set; }
    }

    public class PaymentInstructionInformation1
    {
        public string PmtInfId { get; set; }
        /// <summary>
        /// DataType = "date" reads the text as an xs:date in yyyy-MM-dd form, not as a date and
        /// time.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime ReqdExctnDt { get; set; }
        public PartyIdentification8 Dbtr { get; set; }
        public CashAccount3 DbtrAcct { get; set; }
        public BranchAndFinancialInstitutionIdentification3 DbtrAgt { get; set; }
        /// <summary>
        /// Each repeated CdtTrfTxInf child becomes one array entry, in file order, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("CdtTrfTxInf")]
        public CreditTransferTransactionInformation1[] CdtTrfTxInf { get; set; }
    }

    public class PaymentIdentification1
    {
        public string InstrId { get; set; }
        public string EndToEndId { get; set; }
    }

    public class AmountType2Choice
    {
        /// <summary>
        /// InstdAmt is the only branch mapped, so a present Item holds that amount with its
        /// currency.
        /// </summary>
        [XmlElement("InstdAmt", typeof(CurrencyAndAmount))]
        public object Item { get; set; }
    }

    public class RemittanceInformation1
    {
        /// <summary>
        /// Each Ustrd line becomes one entry in file order; several lines of free text stay
        /// separate.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
    }

    public class CreditTransferTransactionInformation1
    {
        public PaymentIdentification1 PmtId { get; set; }
        public AmountType2Choice Amt { get; set; }
        public BranchAndFinancialInstitutionIdentification3 CdtrAgt { get; set; }
        public PartyIdentification8 Cdtr { get; set; }
        public CashAccount3 CdtrAcct { get; set; }
        public RemittanceInformation1 RmtInf { get; set; }
    }
}
