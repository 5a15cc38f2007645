namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")][DebuggerStepThrough()]
    [Serializable()]
    [XmlRoot(ElementName="OrderQuantity")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class OrderQuantityType : QuantityType
    {
        public OrderQuantityType()
        {
        }
    }
    [XmlRoot(ElementName="MinimumQuantity")]
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")][XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [Serializable()]
    [DebuggerStepThrough()]
    public class MinimumQuantityType : QuantityType
    {
        public MinimumQuantityType()
        {
        }
    }
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")][Serializable()]
    [DebuggerStepThrough()]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot(ElementName="MinimumOrderQuantity")]
    public class MinimumOrderQuantityType : QuantityType
    {
        public MinimumOrderQuantityType()
        {
        }
    }
    [Serializable()]
    [XmlRoot(ElementName="MaximumQuantity")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class MaximumQuantityType : QuantityType
    {
        public MaximumQuantityType()
        {
        }
    }
    [Serializable()]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [DebuggerStepThrough()]
    [XmlRoot(ElementName="MaximumOrderQuantity")]
    [DesignerCategory("code")]
    public class MaximumOrderQuantityType : QuantityType
    {
        public MaximumOrderQuantityType()
        {
        }
    }
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [DebuggerStepThrough()]
    [XmlRoot(ElementName="InvoicedQuantity")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    public class InvoicedQuantityType : QuantityType
    {
        public InvoicedQuantityType()
        {
        }
    }
    [Serializable()]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [XmlRoot(ElementName="DebitedQuantity")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class DebitedQuantityType : QuantityType
    {
        public DebitedQuantityType()
        {
        }
    }
    [Serializable()]
    [XmlRoot(ElementName="CustomsTariffQuantity")]
    [DebuggerStepThrough()]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class CustomsTariffQuantityType : QuantityType
    {
        public CustomsTariffQuantityType()
        {
        }
    }
    [Serializable()]
    [XmlRoot(ElementName="CreditedQuantity")]
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class CreditedQuantityType : QuantityType
    {
        public CreditedQuantityType()
        {
        }
    }
    [DesignerCategory("code")]
    [Serializable()]
    [DebuggerStepThrough()]
    [GeneratedCode("XsdGenerator", "1.0.0.0")][XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot(ElementName="ContentUnitQuantity")]
    public class ContentUnitQuantityType : QuantityType
    {
        public ContentUnitQuantityType()
        {
        }
    }
    [Serializable()]
    [XmlRoot(ElementName="ConsumerUnitQuantity")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class ConsumerUnitQuantityType : QuantityType
    {
        public ConsumerUnitQuantityType()
        {
        }
    }
    [DebuggerStepThrough()]
    [Serializable()]
    [DesignerCategory("code")]
    [GeneratedCode("XsdGenerator", "1.0.0.0")]
    [XmlRoot(ElementName="BackorderQuantity")]
    [XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class BackorderQuantityType : QuantityType
    {
        public BackorderQuantityType()
        {
        }
    }
}
