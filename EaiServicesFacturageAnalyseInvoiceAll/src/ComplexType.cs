namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable()]
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [XmlRoot(ElementName="MarkCareIndicator")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [DebuggerStepThrough()]
    public class MarkCareIndicatorType
    {
        private bool valueField;

        [XmlText()]
        public bool Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [DesignerCategory("code")]
    [Serializable()]
    [XmlRoot(ElementName="MarkAttentionIndicator")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    public class MarkAttentionIndicatorType
    {
        private bool valueField;

        [XmlText()]
        public bool Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot(ElementName="LogoReferenceID")]
    [DebuggerStepThrough()]
    [Serializable()]
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    public class LogoReferenceIDType : IdentifierType
    {
        public LogoReferenceIDType()
        {
        }
    }
}
