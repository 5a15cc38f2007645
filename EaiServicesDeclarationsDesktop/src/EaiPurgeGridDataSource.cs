/*
 * Shows a purge list read from an XML document rather than from live declaration objects: each
 * DECLARATION element under the root becomes a row, read through EaiPurgeGridRow. Rows are keyed
 * by the element's SBMId attribute, and FindObject looks the element back up in the same document.
 * The document is exposed so the status purge grid can read the STATUS children of chosen
 * declarations.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Desktop
{
	// *******************************************************************************
	// EaiPurgeGridDataSource
	// *******************************************************************************
	public class EaiPurgeGridDataSource : EaiGridDataSource
	{
		XmlDocument _doc;

		// *************************************************************
		// EaiPurgeGridDataSource
		// *************************************************************
		public EaiPurgeGridDataSource(IEdiDeclarationManager manager, XmlDocument doc) : base(typeof(Eai.Services.Declarations.Bizlog.Declaration.EdiDeclarationObject), manager)
		{
			_doc = doc;
			AddComputedField("IconIndex", typeof(int), new ComputeEaiGridPropertyValueDelegate(GetIconIndex));
			
			ArrayList src = new ArrayList();

			// With no root element the data source is never set, so the grid stays empty.
			if (doc.DocumentElement != null)
			{
				// The XPath is relative to the root, so DECLARATION elements are taken whatever
				// the root is named, in document order.
				XmlNodeList list = doc.DocumentElement.SelectNodes("DECLARATION");
				for (int i=0; i<list.Count; i++)
				{
					src.Add(list[i]);
				}
				this.SetDataSource(src);
			}
		}

		public System.Xml.XmlDocument Document
		{
			get
			{
				return _doc;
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
				// Rows already built keep the key they were made with; only raw XmlElements have
				// it read from the attribute, and a missing SBMId gives an empty string.
				return ((EaiGridRow)o).Key;
			}
			XmlElement e = (XmlElement) o;
			return new object[] {((XmlElement)o).GetAttribute("SBMId")};
		}
		
		// *************************************************************
		// FindObject
		// *************************************************************
		public override object FindObject(object[] key)
		{
			string sbmId = (string)key[0];
			// This path starts at the document node, so an element is found only under a root
			// named DECLARATIONS; the SBMId sits inside a quoted literal and must not contain a
			// single quote.
			return (XmlElement)_doc.SelectSingleNode(string.Format("DECLARATIONS/DECLARATION[@SBMId ='{0}']", sbmId));
		}
		
		// *************************************************************
		// GetIndexNames
		// *************************************************************
		public override string[] GetIndexNames()
		{
			return new string[]{ EaiDeclSrcProperties.SBMId };
		}
	}
}
