/*
 * Reads grid columns for rows backed by an XmlElement, turning attribute text into the typed
 * values the declaration grids expect. Present attributes are converted by property name; absent
 * ones fall back to alias attribute names, to a value on the parent element, or to values computed
 * from other fields through recursive GetField calls. IconIndex is handed to the data source's
 * computed field instead.
 */
using System;
using System.Xml;
using System.Globalization;

using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Model;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Desktop
{
	// *******************************************************************************
	// EaiPurgeGridRow
	// *******************************************************************************
	public class EaiPurgeGridRow : EaiGridRow
	{
		// *******************************************************************************
		// EaiPurgeGridRow
		// *******************************************************************************
		public EaiPurgeGridRow(EaiGridDataSource ds, object[] key) : base(ds, key)
		{
		}
		
		// *******************************************************************************
		// GetField
		// *******************************************************************************
		public override object GetField(string propName)
		{
			XmlElement element = (XmlElement)UnderlyingObject;
			if (propName == "IconIndex")
			{
				// Checked before the element test, so the icon is computed even when the row has
				// no XmlElement.
				return _ds.ComputeField(this, propName);
			}

			if (element != null)
			{
				if (element.HasAttribute(propName))
				{
					string val = element.GetAttribute(propName);
					if (propName == "IsFinalStatus" || propName == "IsTest" || propName == "IsXmlFormat" || propName == "FileResponse")
					{	
						// bool.Parse accepts only true or false text, ignoring case, and throws on
						// anything else, such as an empty attribute.
						return bool.Parse(val);
					}
					else if (propName == "Type")
					{
						// Enum names are matched ignoring case; text that names no member throws.
						return Enum.Parse(typeof(EdiDeclarationDeclarationTypeEnum), val, true);
					}
					else if (propName == "Status")
					{
						return Enum.Parse(typeof(DeclarationBizlogStatusEnum), val, true);
					}
					else if (propName == "PeriodBegin" || propName == "PeriodEnd")
					{
						return VallaraDate.FromEditString(val);
					}
					else if (propName == "CreationStamp" || propName == "LastModificationStamp")
					{
						// Stamps are returned as raw text, not parsed into dates.
						return val;
					}
					else
					{
						return val;
					}
				}
				else
				{
					if (propName == "CreationDeclaration")
					{
						// Get <DECLARATION CreationStamp="'20050629123041'>
						return ((XmlElement)element.ParentNode).GetAttribute("CreationStamp");
					}
					if (propName == "DeclarationId")
					{
						// Names that differ only in capitals are resolved by asking again under
						// the attribute's spelling; if that attribute is absent too, no alias
						// matches and null comes back.
						return GetField("DeclarationID");
					}
					if (propName == "TaxDebtorId")
					{
						return GetField("TaxDebtorID");
					}
					if (propName == "RecipientId")
					{
						return GetField("RecipientID");
					}
					if (propName == "LastModificationStamp")
					{
						return GetField("LastModification");
					}
					if (propName == "NotificationEmail")
					{
						return GetField("NotificationEMail");
					}
					if (propName == "TypeLabel")
					{
						object type = GetField("Type");
						if (type == null) return EdiDeclarationDeclarationTypeEnum.UnknownDeclaration;
						// With no Type attribute the enum value UnknownDeclaration itself is
						// returned, not a label from the manager.
						return ((IEdiDeclarationManager)_ds.VallaraManager).ConvertStringDeclarationTypeEnumToLabel((EdiDeclarationDeclarationTypeEnum)type);
					}
					if (propName == "HasStatusDetails")
					{
						return false;
					}
					if (propName == "PeriodCalcule")
					{
						VallaraDate dateBegin = (VallaraDate) GetField("PeriodBegin");
						if (dateBegin != null)
						{
							VallaraDate dateEnd = (VallaraDate) GetField("PeriodEnd");
							if (dateEnd != null)
								return dateBegin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo) + " au " + dateEnd.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo);
							else
								return dateBegin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo) + " au " + dateBegin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo);
						}
						else
							return "";
					}
					if (propName == "IsTestLabel")
					{
						object isTest = GetField("IsTest");
						// A missing IsTest attribute counts as not a test, so the label is Réel.
						if (isTest != null && (bool)isTest)
							return "Test";
						else
							return "Réel";
					}
				}
			}

			// Null is the result for a null element and for any absent attribute with no fallback.
			return null;
		}

		public override void SetField(string name, object value)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
