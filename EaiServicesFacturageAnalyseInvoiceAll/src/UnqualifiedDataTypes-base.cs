// The UBL 2 unqualified data types that the basic components beside them derive from, in the form
// of the generated classes of UnqualifiedDataTypes-2_2.cs: only the members the part uses.
using System;
using System.Xml.Serialization;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
	/// <summary>XML namespaces of the UBL 2 invoice</summary>
	internal static class UblNs
	{
		public const string Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
		public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
		public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
		public const string Udt = "urn:un:unece:uncefact:data:specification:UnqualifiedDataTypesSchemaModule:2";
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class IdentifierType {
		[XmlText()]
		public string Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class CodeType {
		[XmlText()]
		public string Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class AmountType {
		[XmlAttribute()]
		public string currencyID { get; set; }
		[XmlText()]
		public decimal Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class QuantityType {
		[XmlAttribute()]
		public string unitCode { get; set; }
		[XmlText()]
		public decimal Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class NumericType {
		[XmlText()]
		public decimal Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class DateType {
		[XmlText(DataType="date")]
		public DateTime Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace=UblNs.Udt)]
	public class IndicatorType {
		[XmlText()]
		public bool Value { get; set; }
	}
}
