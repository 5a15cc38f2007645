/*
 * Opens a FormMain window for the given company information, either through a blocking message
 * loop or by calling its CallDirect method, and exposes two localized resource strings.
 */
using System;
using System.Windows.Forms;
using Tools.FormTvaAx.Model;
using Tools.FormTvaAx.Desktop.Properties;

namespace Tools.FormTvaAx.Desktop
{
	public class FormTva
	{
		public void LaunchFormTva(IFormCompanyInformation information)
		{
			// Blocks until the form closes.
			Application.Run(new FormMain(information));
		}

		public void LaunchFormTvaWithoutForm(IFormCompanyInformation information)
		{
			FormMain frm = new FormMain(information);
			// No message loop is started here.
			frm.CallDirect();
		}


	}

	public static class FormTvaCommonStrings
	{
		public static String FormSolutionFileError
		{
			get { return Properties.Resources.FormSolutionFileError; }
		}

		public static String ErrorCaption
		{
			get { return Properties.Resources.ErrorCaption; }
		}


	}
}
