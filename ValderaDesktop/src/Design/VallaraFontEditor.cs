/*
 * Grid editor that asks for a drop-down style on properties with an instance but supplies no
 * drop-down content. EditValue only stores the editor service and returns the value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valdera.Desktop.Design
{
	public class VallaraFontEditor : UITypeEditor
	{
		private IWindowsFormsEditorService _formsEditorService;

		public VallaraFontEditor()
		{
		}

		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
			{
				context.GetService(typeof(IWindowsFormsEditorService));
			}
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}

		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null)
			{
				// List_Click closes the drop-down through this stored service, so it only works
				// after EditValue has run.
				_formsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				return value;
			}
			return value;
		}

		protected void List_Click(object pSender, EventArgs pArgs)
		{
			_formsEditorService.CloseDropDown();
		}
	}
}
