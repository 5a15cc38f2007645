// Types of the pain.002.001.02 schema that the classes beside this file use, with the members the
// viewer reads (other elements of a file are skipped by the serializer).
namespace PluginViewer.SEPA.Xsd.pain00200102
{
    using System.Xml.Serialization;

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public enum AddressType2Code { ADDR, PBOX, HOME, BIZZ, MLTO, DLVY }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public enum DocumentType3Code { RADM, RPIN, FXDR, DISP, PUOR, SCOR }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02", IncludeInSchema = false)]
    public enum ItemChoiceType2 { NtwkFileNm, OrgnlMsgId }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public class BranchAndFinancialInstitutionIdentification3
    {
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public class Party2Choice
    {
    }

    /// <summary>The original message a status report answers and its group status.</summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public class OriginalGroupInformation1
    {
        [XmlElement("NtwkFileNm", typeof(string))]
        [XmlElement("OrgnlMsgId", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }

        public string OrgnlMsgNmId { get; set; }
        public string GrpSts { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.02")]
    public class PaymentTransactionInformation1
    {
        public string OrgnlInstrId { get; set; }
        public string OrgnlEndToEndId { get; set; }
        public string TxSts { get; set; }
    }
}
