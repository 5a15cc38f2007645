/*
 * Builds a status purge list from the XML document owned by a parent purge grid: for each
 * requested SBMId it finds the matching DECLARATION and takes its STATUS children as rows. Rows
 * are read through EaiPurgeGridRow, and FindObject finds a status by first locating its
 * declaration and then matching six attributes on the STATUS element. No copy of the document is
 * kept; Document reads through the parent.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections;

using Valdera.Kernel.Meta;
using Eai.Shell.Winform;
using Eai.Shell.Model;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Desktop
{
	public class EaiPurgeStatusGridDataSource : EaiGridDataSource
	{
		/// <summary>
		/// Source of the XML document for both construction and lookups.
		/// </summary>
		private EaiPurgeGridDataSource _parent;

		public EaiPurgeStatusGridDataSource(IEdiDeclarationManager manager, EaiPurgeGridDataSource parent, IList ids) : base(typeof(Eai.Services.Declarations.Bizlog.Declaration.EdiStatusDetailObject), manager)
		{
			_parent = parent;
			AddComputedField("IconIndex", typeof(int), new ComputeEaiGridPropertyValueDelegate(GetIconIndex));

			ArrayList src = new ArrayList();

			if (_parent.Document.DocumentElement != null)
			{
				// Rows follow the order of ids, then document order within each declaration; an id
				// listed twice adds its statuses twice, and an id with no matching declaration
				// adds nothing.
				foreach (string id in ids)
				{
					// Each id is placed inside a quoted XPath literal, so it must not contain a
					// single quote; each entry of ids must be a string or the loop throws.
					XmlNode declaration = _parent.Document.DocumentElement.SelectSingleNode("DECLARATION[@SBMId='" + id + "']");
					if (declaration != null)
					{
						XmlNodeList list = declaration.SelectNodes("STATUS");
						for (int i=0; i<list.Count; i++)
						{
							src.Add(list[i]);
						}
					}
				}
				// When the document has no root element the data source is not set and the grid
				// stays empty.
				SetDataSource(src);
			}
		}

		public System.Xml.XmlDocument Document
		{
			get
			{
				return _parent.Document;
			}
		}


		// *************************************************************
		// GetIconIndex
		// *************************************************************
		private object GetIconIndex(EaiGridRow row, string name)
		{
			// With XML-backed rows the data may not be an EdiDeclaration, so decl can be null
			// here; such a row takes the plain icon (0).
			EdiDeclaration decl = row.Data as EdiDeclaration;
			return decl == null ? 0 : EaiDeclGridDataSource.ComputeImageIndex(decl);
		}

		protected override EaiGridRow CreateRow(object[] key)
		{
			return new EaiPurgeGridRow(this, key);
		}

		// *************************************************************
		// CreateSubList
		// *************************************************************
		public override EaiGridDataSource CreateSubList(EaiGridRow row, PropertyInfo pi)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		// *************************************************************
		// GetIndexValue
		// *************************************************************
		public override object[] GetIndexValue(object o)
		{
			if (o is EaiGridRow)
			{
				return ((EaiGridRow)o).Key;
			}
			XmlElement e = (XmlElement) o;

			// The key has seven entries in GetIndexNames order; FindObject reads key[0] as the
			// declaration SBMId.
			return new object[] { e.GetAttribute("DeclarationID"),
									e.GetAttribute("TaxDebtorID"),
									e.GetAttribute("RecipientID"),
									e.GetAttribute("FacilityId"),
									e.GetAttribute("PeriodBegin"),
									e.GetAttribute("PeriodEnd"),
									e.GetAttribute("StatusId") };
		}

		// *************************************************************
		// FindObject
		// *************************************************************
		public override object FindObject(object[] key)
		{
			string id = (string)key[0];
			XmlNode parent = _parent.Document.SelectSingleNode(string.Format("DECLARATIONS/DECLARATION[@SBMId ='{0}']", id));
			// A declaration absent from the document gives null before any status lookup.
			if (parent == null)
			{
				return null;
			}
			// Key parts are inserted as quoted XPath literals, so key[1] through key[6] must not
			// contain a single quote.
			string format = "STATUS[@TaxDebtorID='{0}' and @RecipientID='{1}' and @FacilityId='{2}' and @PeriodBegin='{3}' and @PeriodEnd='{4}' and @StatusId='{5}']";
			// Format slots 0 to 5 take key[1] to key[6], so the key order must match
			// GetIndexNames; with no match SelectSingleNode returns null.
			string xpath = string.Format(format, key[1], key[2], key[3], key[4], key[5], key[6]);
			parent = parent.SelectSingleNode(xpath);
			return parent;
		}

		// *************************************************************
		// GetIndexNames
		// *************************************************************
		public override string[] GetIndexNames()
		{
			// Seven names, in the same order GetIndexValue builds the key.
			return new string[] {
									"DeclarationID",
									"TaxDebtorID", 
									"RecipientID",
									EaiDeclSrcProperties.FacilityId,
									EaiDeclSrcProperties.PeriodBegin,
									EaiDeclSrcProperties.PeriodEnd,
									EaiDeclSrcProperties.StatusId
							};
		}
	}
}
