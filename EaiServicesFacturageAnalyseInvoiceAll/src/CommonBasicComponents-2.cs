// The UBL 2 basic components (CommonBasicComponents-2) that the XmlInclude lists of NameType and
// TextType name, in the form of the generated classes beside them.
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="AccountingCost")]
	public class AccountingCostType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="AdditionalInformation")]
	public class AdditionalInformationType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="AgencyName")]
	public class AgencyNameType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="AllowanceChargeReason")]
	public class AllowanceChargeReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ApprovalStatus")]
	public class ApprovalStatusType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="BackorderReason")]
	public class BackorderReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="BlockName")]
	public class BlockNameType : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="BuildingNumber")]
	public class BuildingNumberType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CancellationNote")]
	public class CancellationNoteType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CanonicalizationMethod")]
	public class CanonicalizationMethodType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CategoryName")]
	public class CategoryNameType : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CertificateType")]
	public class CertificateTypeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Channel")]
	public class ChannelType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CodeValue")]
	public class CodeValueType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Condition")]
	public class ConditionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Conditions")]
	public class ConditionsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ContractSubdivision")]
	public class ContractSubdivisionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ContractType")]
	public class ContractTypeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CountrySubentity")]
	public class CountrySubentityType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="CustomerReference")]
	public class CustomerReferenceType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="DamageRemarks")]
	public class DamageRemarksType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="DataSendingCapability")]
	public class DataSendingCapabilityType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="DeliveryInstructions")]
	public class DeliveryInstructionsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Department")]
	public class DepartmentType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Description")]
	public class DescriptionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="District")]
	public class DistrictType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="DocumentHash")]
	public class DocumentHashType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="DocumentType")]
	public class DocumentTypeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ElectronicMail")]
	public class ElectronicMailType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ExemptionReason")]
	public class ExemptionReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Extension")]
	public class ExtensionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="FamilyName")]
	public class FamilyNameType : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Floor")]
	public class FloorType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="HandlingInstructions")]
	public class HandlingInstructionsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Information")]
	public class InformationType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="InhouseMail")]
	public class InhouseMailType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="InstructionNote")]
	public class InstructionNoteType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Instruction")]
	public class InstructionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Instructions")]
	public class InstructionsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="InvoicingPartyReference")]
	public class InvoicingPartyReferenceType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="JobTitle")]
	public class JobTitleType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Keyword")]
	public class KeywordType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Line")]
	public class LineType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Location")]
	public class LocationType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="LossRisk")]
	public class LossRiskType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Mail")]
	public class MailType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="MarkAttention")]
	public class MarkAttentionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="MarkCare")]
	public class MarkCareType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Marks")]
	public class MarksType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="MiddleName")]
	public class MiddleNameType : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="NameSuffix")]
	public class NameSuffixType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="NameType1")]
	public class NameType1 : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Nationality")]
	public class NationalityType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Note")]
	public class NoteType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="OrderableUnit")]
	public class OrderableUnitType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="OrganizationDepartment")]
	public class OrganizationDepartmentType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="OtherInstruction")]
	public class OtherInstructionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="OutstandingReason")]
	public class OutstandingReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PackingMaterial")]
	public class PackingMaterialType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PayerReference")]
	public class PayerReferenceType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PaymentNote")]
	public class PaymentNoteType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PaymentOrderReference")]
	public class PaymentOrderReferenceType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PlacardEndorsement")]
	public class PlacardEndorsementType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PlacardNotation")]
	public class PlacardNotationType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PlotIdentification")]
	public class PlotIdentificationType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PostalZone")]
	public class PostalZoneType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Postbox")]
	public class PostboxType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PriceChangeReason")]
	public class PriceChangeReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PriceType")]
	public class PriceTypeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="PrintQualifier")]
	public class PrintQualifierType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Priority")]
	public class PriorityType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Qualifier")]
	public class QualifierType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Reason")]
	public class ReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Reference")]
	public class ReferenceType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Region")]
	public class RegionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="RegistrationName")]
	public class RegistrationNameType : NameType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="RegistrationNationality")]
	public class RegistrationNationalityType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="RejectReason")]
	public class RejectReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="RejectionNote")]
	public class RejectionNoteType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Remarks")]
	public class RemarksType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Room")]
	public class RoomType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="SealingPartyType")]
	public class SealingPartyTypeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="ShippingMarks")]
	public class ShippingMarksType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="SignatureMethod")]
	public class SignatureMethodType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="SpecialInstructions")]
	public class SpecialInstructionsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="SpecialTerms")]
	public class SpecialTermsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="StatusReason")]
	public class StatusReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="SummaryDescription")]
	public class SummaryDescriptionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="TariffDescription")]
	public class TariffDescriptionType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="TaxExemptionReason")]
	public class TaxExemptionReasonType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Telefax")]
	public class TelefaxType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Terms")]
	public class TermsType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="TierRange")]
	public class TierRangeType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="TimingComplaint")]
	public class TimingComplaintType : TextType {
	}
	
	[Serializable]
	[XmlType(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	[GeneratedCode("XsdGenerator", "1.0.0.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlRoot(ElementName="Value")]
	public class ValueType : TextType {
	}
}
