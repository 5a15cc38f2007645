/*
 * Picks a company file path, loads it, and passes the loaded company information to FormTva to run
 * without a form. The path is the first command-line argument when it is not blank; otherwise it
 * is a fixed file under the common application data folder. A missing file shows an error box and
 * ends the program.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Tools.FormTvaAx.Desktop;
using Tools.FormTvaAx.Model;
using Valdera.Kernel.Core;

namespace Tools.FormTvaAx.App
{
    public class FormTvaApp
    {
        /// <summary>
        /// Windows Forms calls such as MessageBox expect a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            IFormCompanyInformation company = null;

            string idAppli = null;
            if (args.Length > 0)
            {
                idAppli = args[0];
            }

            // Get CompanyFilePath
            string companyFile = null;
            if (!VallaraString.IsBlankOrEmpty(idAppli) )
            {
                // The argument is used directly as the file path.
                companyFile = idAppli;
            }
            else
            {
                string companiesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                companyFile = companiesFolder + @"\Sage\FormTvaAx\CompanyFile.xml";
            }

            // Load CompanyFile
            if ( File.Exists(companyFile))
            {
                company = FormCompanyInformation.Load(companyFile);
            }
            else
            {
                MessageBox.Show(string.Format(FormTvaCommonStrings.FormSolutionFileError, companyFile), FormTvaCommonStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here means FormTva never runs without a loaded company.
                return;
            }

            // Launch FormTva Without Form
            FormTva formTva = new FormTva();
            formTva.LaunchFormTvaWithoutForm(company);
        }
    }
}
