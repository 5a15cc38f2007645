/*
 * Lets a property grid edit a file path through a modal open-file dialog. EditValue gets the
 * per-property dialog settings from the grid, which it reads by reflection from the context's
 * OwnerGrid property. It shows the dialog and passes any chosen name through the grid's
 * CheckFileName before returning it. On cancel the old value stays. Properties whose configured
 * filter equals IMG_FILES_FILTER also get a small "IMG" marker drawn in the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using Valdera.Kernel.Core;
using Valdera.Kernel.Security;

namespace Valdera.Desktop.Design
{
	public class VallaraFileEditor : UITypeEditor
	{
		/// <summary>
		/// Default filter, written as label and pattern pairs separated by '|'. EditValue(fep) uses
		/// it unless fep supplies its own Filter.
		/// </summary>
		public const string FILTER = "All Files (*.*)|*.*|Compuserve GIF (*.gif)|*.gif |JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png";
		/// <summary>
		/// GetPaintValueSupported compares a property's filter with this exact string by ordinal
		/// equality. Only properties configured with this constant get the IMG marker.
		/// </summary>
		public const string IMG_FILES_FILTER = "Image Files (*.jpg;*.gif;*.png)|*.jpg;*.gif;*.png|JPEG (*.jpg)|*.jpg|Compuserve GIF (*.gif) |*.gif|PNG (*.png) |*.png";
		public const string TXT_FILES_FILTER = "TXT (*.txt)|*.txt";
		public const string HTML_FILES_FILTER = "HTML (*.html;*.htm)|*.html;*.htm";
		public const string FaviconFilter = "ICON (*.ico)|*.ico;*.ico|All Files (*.*)|*.*";

		public VallaraFileEditor()
		{
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the grid show an ellipsis button that calls EditValue. Without a context
			// instance, the base style applies.
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			IVallaraFileEditorProperties owner = _getIVallaraFileEditorProperties(context, null);
			VallaraFileEditorProperties fep = owner.GetFileEditorProperties(context.PropertyDescriptor.Name, context.Instance);
			if (IMG_FILES_FILTER.Equals(fep.Filter))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public override void PaintValue(PaintValueEventArgs pe)
		{
			base.PaintValue(new PaintValueEventArgs(pe.Context, Color.Black, pe.Graphics, pe.Bounds));
			// The font is disposed right after drawing. "IMG" is drawn at 1,1 in the Graphics
			// coordinates, not offset by pe.Bounds.
			Font f = new Font("Courier", 7);
			pe.Graphics.DrawString("IMG", f, Brushes.Black, 1.0F, 1.0F);
			f.Dispose();
		}

		/// <summary>
		/// Reads OwnerGrid by reflection from the context's runtime type. That grid must implement
		/// IVallaraFileEditorProperties, or a VallaraException is thrown.
		/// </summary>
		private IVallaraFileEditorProperties _getIVallaraFileEditorProperties(ITypeDescriptorContext context, IServiceProvider provider)
		{
			IVallaraFileEditorProperties owner = null;
			PropertyInfo pi = context.GetType().GetProperty("OwnerGrid");
			object grid = pi.GetValue(context, null);
			if (grid is IVallaraFileEditorProperties)
			{
				owner = (IVallaraFileEditorProperties)grid;
			}
			if (null == owner)
			{
				throw new VallaraException("can't find a datasource for this dropdown");
			}
			return owner;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IVallaraFileEditorProperties owner = _getIVallaraFileEditorProperties(context, provider);
			VallaraFileEditorProperties fep = owner.GetFileEditorProperties(context.PropertyDescriptor.Name, context.Instance);
			object o = EditValue(fep);
			// EditValue(fep) returns "" when the dialog is cancelled, so a cancel keeps the
			// original value.
			if (null != o && !o.Equals(""))
			{
				if (owner != null)
				{
					// CheckFileName may replace the chosen path, and its result, not the dialog's,
					// is what the grid stores.
					o = owner.CheckFileName(context.PropertyDescriptor.Name, (string)o);
				}
				return o;
			}
			return value;
		}

		public object EditValue(VallaraFileEditorProperties fep)
		{
			OpenFileDialog ofd = new OpenFileDialog();

			ofd.Filter = FILTER;
			ofd.DefaultExt = "*.*";
			ofd.RestoreDirectory = true;
			// These defaults hold for any setting fep leaves null. For example, Filter null with
			// DefaultExt "png" keeps FILTER but sets the extension.
			ofd.InitialDirectory = VallaraApplicationData.MyDocumentsFolder;

			if(fep != null)
			{
				string filter = fep.Filter;
				string defaultExt = fep.DefaultExt;
				string initialDirectory = fep.InitialDirectory;
				if(filter != null)
				{
					ofd.Filter = filter;
				}
				if(defaultExt != null)
				{
					ofd.DefaultExt = defaultExt;
				}
				if(initialDirectory != null)
				{
					ofd.InitialDirectory = initialDirectory;
				}
			}

			DialogResult dr = ofd.ShowDialog();
			// Any result other than Cancel counts as a selection.
			if (dr != DialogResult.Cancel)
			{
				return ofd.FileName;
			}
			return "";
		}
	}
}
