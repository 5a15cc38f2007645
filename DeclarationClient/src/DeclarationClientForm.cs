using System;
using System.Windows.Forms;

namespace DeclarationClient
{
    /// <summary>
    /// The client's window: the identification of the calling product, the portal account, the
    /// declarant and the period (read from and saved to the .exe.config through
    /// EnvironnementConstantes), and a tab per user control. The controls read these values back
    /// through the properties below at each send.
    /// </summary>
    public partial class DeclarationClientForm : Form
    {
        private EnvironnementConstantes _environnement;

        public DeclarationClientForm()
        {
            InitializeComponent();
        }

        private void DeclarationClientForm_Load(object sender, EventArgs e)
        {
            _environnement = new EnvironnementConstantes();
            _textBoxCodeProduit.Text = _environnement.CodeProduit;
            _textBoxVersionProduit.Text = _environnement.VersionProduit;
            _textBoxNomProduit.Text = _environnement.NomProduit;
            _textBoxNumeroSerie.Text = _environnement.NumeroSerie;
            _textBoxLogin.Text = _environnement.Login;
            _textBoxPwd.Text = _environnement.Pwd;
            _textBoxEmails.Text = _environnement.Emails;
            _textBoxSiret.Text = _environnement.Siret;
            _textBoxSociete.Text = _environnement.Societe;
            _textBoxPeriodeDu.Text = _environnement.PeriodeDu;
            _textBoxPeriodeAu.Text = _environnement.PeriodeAu;

            _userControlDeclaratif.Initialisation(_environnement, this);
            _userControlArchive.Initialisation(_environnement, this);
            _userControlEbics.Initialisation(_environnement, this);
            _userControlFacture.Initialisation(_environnement, this);
        }

        /// <summary>
        /// The values shown are written back to the .exe.config, with the invoice panel's own.
        /// </summary>
        private void DeclarationClientForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _environnement.CodeProduit = _textBoxCodeProduit.Text;
            _environnement.VersionProduit = _textBoxVersionProduit.Text;
            _environnement.NomProduit = _textBoxNomProduit.Text;
            _environnement.NumeroSerie = _textBoxNumeroSerie.Text;
            _environnement.Login = _textBoxLogin.Text;
            _environnement.Pwd = _textBoxPwd.Text;
            _environnement.Emails = _textBoxEmails.Text;
            _environnement.Siret = _textBoxSiret.Text;
            _environnement.Societe = _textBoxSociete.Text;
            _environnement.PeriodeDu = _textBoxPeriodeDu.Text;
            _environnement.PeriodeAu = _textBoxPeriodeAu.Text;
            _userControlFacture.Write();
            _environnement.Write();
        }

        public string AIProductId
        {
            get { return _textBoxCodeProduit.Text; }
        }

        public string AIProductVersion
        {
            get { return _textBoxVersionProduit.Text; }
        }

        public string AIName
        {
            get { return _textBoxNomProduit.Text; }
        }

        public string AISerialNumber
        {
            get { return _textBoxNumeroSerie.Text; }
        }

        public string PILogin
        {
            get { return _textBoxLogin.Text; }
        }

        public string PIPassword
        {
            get { return _textBoxPwd.Text; }
        }

        public string PIEmail
        {
            get { return _textBoxEmails.Text; }
        }

        public string Siret
        {
            get { return _textBoxSiret.Text; }
        }

        public string Societe
        {
            get { return _textBoxSociete.Text; }
        }

        /// <summary>
        /// The period bounds as typed, "yyyy-MM-dd".
        /// </summary>
        public string PeriodDu
        {
            get { return _textBoxPeriodeDu.Text; }
        }

        public string PeriodAu
        {
            get { return _textBoxPeriodeAu.Text; }
        }

        /// <summary>
        /// Replaces the value that follows the first occurrence of tag, up to the next end, e.g.
        /// ModifyTag(text, "S10.G01.00.002,'", "ACME", "'") turns S10.G01.00.002,'OLD' into
        /// S10.G01.00.002,'ACME'. A text without the tag is returned unchanged.
        /// </summary>
        public string ModifyTag(string text, string tag, string value, string end)
        {
            int start = text.IndexOf(tag, StringComparison.Ordinal);
            if (start == -1)
                return text;
            start += tag.Length;
            int stop = text.IndexOf(end, start, StringComparison.Ordinal);
            if (stop == -1)
                return text;
            return text.Substring(0, start) + value + text.Substring(stop);
        }

        /// <summary>
        /// Same as ModifyTag for every occurrence of tag.
        /// </summary>
        public string ModifyAllTag(string text, string tag, string value, string end)
        {
            int start = text.IndexOf(tag, StringComparison.Ordinal);
            while (start != -1)
            {
                start += tag.Length;
                int stop = text.IndexOf(end, start, StringComparison.Ordinal);
                if (stop == -1)
                    break;
                text = text.Substring(0, start) + value + text.Substring(stop);
                start = text.IndexOf(tag, start + value.Length, StringComparison.Ordinal);
            }
            return text;
        }
    }
}
