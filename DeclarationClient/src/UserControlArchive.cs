/*
 * Sends XML files picked by the user as archives: Initialisation stores the environment and the
 * parent form, and each click on the send button posts every chosen file through its own new
 * wrapper, using connection and credential values read from that form. Initialisation must run
 * before a click, since sending reads _form.
 */
using System;
using System.Windows.Forms;
using Eai.Sage.Wrapper.Command;

namespace DeclarationClient
{
    public partial class UserControlArchive : UserControl
    {
        EnvironnementConstantes _environnement;
        DeclarationClientForm _form;
        int _counter;
        public UserControlArchive()
        {
            InitializeComponent();
        }

        public void Initialisation(EnvironnementConstantes envi, DeclarationClientForm form)
        {
            _environnement = envi;
            _form = form;
        }

        private void _brtnSend_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg =new OpenFileDialog();
            dlg.Filter = "Fichiers XML (*.xml)|*.xml";
            dlg.Title = "Sélectionnez les fichiers";
            dlg.Multiselect = true;
            // The dialog opens whatever the radio button's state, but the chosen files are sent
            // only when the Archives option is checked.
            if ((dlg.ShowDialog(this) == DialogResult.OK) && (_btnArchive.Checked == true))
            {
                foreach (string fileName in dlg.FileNames)
                {
                    _sendArchive(fileName);
                }
            }
        }

        private void _sendArchive(string fileName)
        {
            // A fresh wrapper per file means each file gets its own connection and settings.
            WelviRixWrapper wrapper = new WelviRixWrapper();
            Random r = new Random();
            // If the connection fails, this file is skipped without any message.
            if (wrapper.ConnectCOMObjectArchive(_form.Siret,_form.Societe))
            {
                wrapper.AIProductId = _form.AIProductId;
                wrapper.AIProductVersion = _form.AIProductVersion;
                wrapper.AIName = _form.AIName;
                wrapper.AISerialNumber = _form.AISerialNumber;
                wrapper.PIPortalName = "SageFrance";
                wrapper.PIEmail = _form.PIEmail;
                wrapper.PILogin = _form.PILogin;
                wrapper.PIPassword = _form.PIPassword;

                wrapper.AIPeriod = wrapper.CreatePeriodArchive(_form.PeriodDu, _form.PeriodAu);
                wrapper.AITargetTOC = fileName;
                wrapper.AICommentaire = "Test direct";
                // The source is the file's folder, e.g. "C:\data\a.xml" gives "C:\data".
                wrapper.AISourceArchive=fileName.Substring(0,fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                wrapper.PostArchive();
            }
        }
    }
}
