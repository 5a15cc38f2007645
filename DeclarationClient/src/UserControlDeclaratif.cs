/*
 * Lets a user pick a declaration type and a product, then sends one or more declaration files
 * through a WelviRixWrapper, or asks for a RIB-return result without any file. Initialisation must
 * run first, because both send paths read company identity, credentials and the period from the
 * hosting DeclarationClientForm. A click on the send button chooses a file-dialog filter from the
 * selected type and hands each chosen file to _sendDeclaration. That method configures a fresh
 * wrapper, maps the radio buttons to a TypeDeclarationEnum, loads and optionally rewrites the file
 * content, posts it once per requested iteration and refreshes the sent-count label. The counter
 * behind that label lives in the control, so it grows across files and clicks.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Eai.Sage.Wrapper.Command;
using System.Text;
using Components.Declaratif.Dsij.SehHelper;

namespace DeclarationClient
{
    public partial class UserControlDeclaratif : UserControl
    {
        /// <summary>
        /// Stored by Initialisation; no code here reads it.
        /// </summary>
        private EnvironnementConstantes _environnement;
        /// <summary>
        /// Source of SIRET, company name, product identity, portal credentials, period bounds and
        /// the ModifyTag helpers; it stays null until Initialisation runs.
        /// </summary>
        private DeclarationClientForm _form;
        /// <summary>
        /// Running total of post attempts since the control was created; it is never reset, so it
        /// adds up across every file and every click.
        /// </summary>
        private int _counter = 0;
        public UserControlDeclaratif()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Has to be called before the user can click send, otherwise the wrapper setup
        /// dereferences a null _form.
        /// </summary>
        public void Initialisation(
            EnvironnementConstantes envi
            , DeclarationClientForm form
            )
        {
            _environnement = envi;
            _form = form;
        }
        /// <summary>
        /// Envoi de la 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnSend_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // RIB return takes no file: it builds its own wrapper and queries the result for the
            // identifier typed in _textBox2, which label2 presents as the declaration id for a RIB
            // return, then returns before any dialog is shown.
            if (_radioRIBRetour.Checked)
            {
                WelviRixWrapper wrapper = new WelviRixWrapper();
                wrapper.ConnectCOMObjectDeclaratif(_form.Siret, _form.Societe);
                wrapper.AIProductId = _form.AIProductId;
                wrapper.AIProductVersion = _form.AIProductVersion;
                wrapper.AIName = _form.AIName;
                wrapper.AISerialNumber = _form.AISerialNumber;
                wrapper.PIEmail = _form.PIEmail;
                wrapper.PILogin = _form.PILogin;
                wrapper.PIPassword = _form.PIPassword;
                wrapper.DIComments = "Déclaration exemple";
                wrapper.DIDescription = "La description de ma déclaration";
                if (checkTest.Checked)
                {
                    wrapper.DITestFile = true;
                }
                // The product radio picks both the portal name and the operating-company code,
                // which the wrapper resolves by enum type name and member name.
                if (_radioButtonSagePilote.Checked)
                {
                    wrapper.DIOpCoCode = wrapper.GetValueEnumDeclaration("Eai.Services.Declarations.Protocol.OpCoCodeEnum", "SageFrance");
                    wrapper.PIPortalName = "SageFrance";
                }
                else
                {
                    wrapper.DIOpCoCode = wrapper.GetValueEnumDeclaration("Eai.Services.Declarations.Protocol.OpCoCodeEnum", "Ciel");
                    wrapper.PIPortalName = "Ciel";
                }
                int errorvalue = 0;
                wrapper.GetResultRibToIban(_textBox2.Text, ref errorvalue);
                return;
            }
            // The DADS-U, DUE and Assurance types accept several .txt files, IJSS accepts exactly
            // one file named SEH.xml, and every other type accepts several .xml files.
            if (_radioButtonDads.Checked)
            {
                ofd.Filter = "Fichiers TXT (*.txt)|*.txt";
                ofd.Title = "Sélectionnez les fichiers";
                ofd.Multiselect = true;
            }
            else if (_radioButtonDUE.Checked)
            {
                ofd.Filter = "Fichiers TXT (*.txt)|*.txt";
                ofd.Title = "Sélectionnez les fichiers";
                ofd.Multiselect = true;
            }
            else if (radioButtonDADSU_ASSUR.Checked)
            {
                ofd.Filter = "Fichiers TXT (*.txt)|*.txt";
                ofd.Title = "Sélectionnez les fichiers";
                ofd.Multiselect = true;
            }
            else if (_radioButtonIJSS.Checked)
            {
                // Multiselect is off because the IJSS branch below only reads FileName and builds
                // the message from that file's folder.
                ofd.Filter = "Fichier SEH.XML (SEH.xml)|SEH.xml";
                ofd.Title = "Sélectionnez le fichier SEH";
                ofd.Multiselect = false;
            }
            else
            {
                ofd.Filter = "Fichiers XML (*.xml)|*.xml";
                ofd.Title = "Sélectionnez les fichiers";
                ofd.Multiselect = true;
            }
            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                // The IJSS case sends the single chosen file and stops, so it never reaches the
                // multi-file loop.
                if(_radioButtonIJSS.Checked)
                {
                    _sendDeclaration(ofd.FileName);
                    return;
                }
                // Every type except Archives is listed here, so with Archives selected the dialog
                // opens but no file is sent.
                if (_radioRIBEnvoi.Checked
                    || _radioButtonIjssIns.Checked 
                    || _radioButtonTdfc.Checked
                    || _radioButtonDucs.Checked
                    || _radioButtonTva.Checked
                    || _radioButtonDads.Checked
                    || _radioButtonDUE.Checked
                    || _radioButtonAed.Checked
                    || radioButtonDADSU_ASSUR.Checked
                    || _btnPaiement.Checked)
                {
                    foreach (string strFileName in ofd.FileNames)
                    {
                        _sendDeclaration(strFileName);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one file as a declaration. It catches every exception and shows it in a message
        /// box, so a failure ends only this file and the caller goes on to the next file.
        /// </summary>
        private void _sendDeclaration(string strFileName)
        {
            try
            {
                // A new wrapper is created and connected for each file, so nothing set for one
                // file carries over to the next.
                WelviRixWrapper wrapper = new WelviRixWrapper();
                wrapper.ConnectCOMObjectDeclaratif(_form.Siret, _form.Societe);
                wrapper.AIProductId = _form.AIProductId;
                wrapper.AIProductVersion = _form.AIProductVersion;
                wrapper.AIName = _form.AIName;
                wrapper.AISerialNumber = _form.AISerialNumber;
                if (_radioButtonSagePilote.Checked)
                {
                    wrapper.PIPortalName = "SageFrance";
                    wrapper.DIOpCoCode = wrapper.GetValueEnumDeclaration("Eai.Services.Declarations.Protocol.OpCoCodeEnum", "SageFrance");
                }
                else
                {
                    wrapper.PIPortalName = "Ciel";
                    wrapper.DIOpCoCode = wrapper.GetValueEnumDeclaration("Eai.Services.Declarations.Protocol.OpCoCodeEnum", "Ciel");
                }
                wrapper.PIEmail = _form.PIEmail;
                wrapper.PILogin = _form.PILogin;
                wrapper.PIPassword = _form.PIPassword;
                wrapper.DIComments = "Déclaration exemple";
                wrapper.DIDescription = "La description de ma déclaration";
                if (checkTest.Checked)
                {
                    wrapper.DITestFile = true;
                }
                // DUCS and Archives are absent from this test, so with either one selected the
                // period and the tax-debtor info are not assigned here.
                if (_radioRIBEnvoi.Checked
                    || _radioButtonIjssIns.Checked 
                    || _radioButtonTva.Checked 
                    || _radioButtonTdfc.Checked 
                    || _radioButtonDads.Checked
                    || radioButtonDADSU_ASSUR.Checked
                    || _radioButtonAed.Checked
                    || _btnPaiement.Checked
                    || _radioButtonDUE.Checked
                    || _radioButtonIJSS.Checked
                    )
                {
                    wrapper.DIPeriod = wrapper.CreatePeriod(_form.PeriodDu, _form.PeriodAu);
                    wrapper.TaxDebtorInfo = wrapper.CreateTaxDebtorInfo(_form.Siret, _form.Societe);
                }
                // This is the folder of the running assembly, found by cutting at the last
                // directory separator.
                String dllPath = this.GetType().Assembly.Location;
                dllPath = dllPath.Substring(0, dllPath.LastIndexOf(Path.DirectorySeparatorChar));
                string strFile = strFileName;
                // The else-if chain below gives the first checked radio its enum value; Archives
                // matches no branch and stays Unknown.
                TypeDeclarationEnum typeDeclaration = TypeDeclarationEnum.Unknown;
                if (_radioButtonDucs.Checked)
                {
                    typeDeclaration = TypeDeclarationEnum.EdiDucs;
                }
                else
                    if (_radioButtonTva.Checked)
                    {
                        typeDeclaration = TypeDeclarationEnum.EdiTva;
                    }
                    else
                        if (_radioButtonTdfc.Checked)
                        {
                            typeDeclaration = TypeDeclarationEnum.EdiTdfc;
                            // For TDFC, text in _textBox2 names the output file, as label2 states;
                            // an empty box leaves DIOutputFileName unset.
                            if (!string.IsNullOrEmpty(_textBox2.Text))
                            {
                                wrapper.DIOutputFileName = _textBox2.Text;
                            }
                        }
                        else
                            if (_radioButtonDads.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiDads;
                            }
                            else if (_radioButtonDUE.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiDue;
                            }
                            else if (_radioButtonAed.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiAttestationEmployeur;
                            }
                            else if (_radioButtonIJSS.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiIjss;
                            }
                            else if (_radioButtonIjssIns.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiIjssInscription;
                            }
                            else if (radioButtonDADSU_ASSUR.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.Dadsu_Assur;
                            }
                            else if (_btnPaiement.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiPaiement;
                            }
                            else if (_radioRIBEnvoi.Checked)
                            {
                                typeDeclaration = TypeDeclarationEnum.EdiRibToIban;
                            }
                // A missing file only raises a message and leaves the counter and the label as
                // they were.
                if (File.Exists(strFile))
                {
                    int fileLoop = 1;
                    int errorMsg = 0;
                    // The iteration count comes from textBox1 and defaults to 1 when the box is
                    // empty. Non-numeric text makes Convert.ToInt32 throw, and the outer catch
                    // then reports it before anything is sent. A value of 0 or less posts nothing
                    // but still refreshes the label.
                    if (!string.IsNullOrEmpty(textBox1.Text))
                    {
                        fileLoop = Convert.ToInt32(textBox1.Text);
                    }

                    string strXmlDeclaration = null;
                    // The file is read again on every pass, so the random reference, the
                    // timestamps and "{i}" get fresh values each time.
                    for (int i = 0; i < fileLoop; i++)
                    {
                        // These types hold flat text records rather than XML, so they get the
                        // encoding probe and the header rewrite below instead of XmlDocument
                        // parsing.
                        if ((typeDeclaration == TypeDeclarationEnum.EdiDads)
                            || (typeDeclaration == TypeDeclarationEnum.Dadsu_Assur)
                            || (typeDeclaration == TypeDeclarationEnum.EdiAttestationEmployeur)
                            || (typeDeclaration == TypeDeclarationEnum.EdiAffacturage)
                            )
                        {
                            // A strict UTF-8 read turns invalid bytes into U+FFFD. If that
                            // character appears, the file is read again with the system default
                            // code page.
                            if (new StreamReader(strFile, System.Text.Encoding.UTF8).ReadToEnd().IndexOf('�') == -1)
                            {
                                strXmlDeclaration = new StreamReader(strFile, System.Text.Encoding.UTF8).ReadToEnd();
                            }
                            else
                            {
                                strXmlDeclaration = new StreamReader(strFile, System.Text.Encoding.Default).ReadToEnd();
                            }

                            // The "Sans transformation" box skips the rewrite and sends the file
                            // exactly as read.
                            if (!checkBox1.Checked)
                            {
                                Random r = new Random();
                                // The SIRET is split into its first 9 characters and the 5 after
                                // them, so _form.Siret needs at least 14 characters; a shorter
                                // value throws, and the outer catch shows the error.
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.001.001,'", _form.Siret.Substring(0, 9), "'");
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.001.002,'", _form.Siret.Substring(9, 5), "'");
                                // The company name is cut to 60 characters before it goes into
                                // S10.G01.00.002.
                                if (_form.Societe.Length > 60)
                                {
                                    strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.002,'", _form.Societe.Substring(0, 60), "'");
                                }
                                else
                                {
                                    strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.002,'", _form.Societe, "'");
                                }

                                DateTime now = DateTime.Now;

                                // The value is the last digit of the year, the day of the year on
                                // three digits and the first six digits of a random number padded
                                // to at least six. For example, year 2024, day 45 and r.Next() =
                                // 123456789 give "4" + "045" + "123456" = "4045123456".
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.004,'",
                                    ((now.Year % 10).ToString("d1")) + (now.DayOfYear.ToString("d3")) + r.Next().ToString("d6").Substring(0, 6), "'");
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.005,'", _form.AIName, "'");
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S10.G01.00.007,'", _form.AIProductVersion, "'");
                                // The period bounds are rearranged from positions 8-9, 5-6 and
                                // 0-3. For a value laid out as "2024-03-31" this yields
                                // "31032024", so PeriodDu and PeriodAu need at least 10
                                // characters.
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S20.G01.00.003,001,'", _form.PeriodDu.Substring(8, 2) + _form.PeriodDu.Substring(5, 2) + _form.PeriodDu.Substring(0, 4), "'");
                                strXmlDeclaration = _form.ModifyTag(strXmlDeclaration, "S20.G01.00.003,002,'", _form.PeriodAu.Substring(8, 2) + _form.PeriodAu.Substring(5, 2) + _form.PeriodAu.Substring(0, 4), "'");
                                strXmlDeclaration = _form.ModifyAllTag(strXmlDeclaration, "S41.G01.00.001,'", _form.PeriodDu.Substring(8, 2) + _form.PeriodDu.Substring(5, 2) + _form.PeriodDu.Substring(0, 4), "'");
                                strXmlDeclaration = _form.ModifyAllTag(strXmlDeclaration, "S41.G01.00.003,'", _form.PeriodAu.Substring(8, 2) + _form.PeriodAu.Substring(5, 2) + _form.PeriodAu.Substring(0, 4), "'");
                            }
                        }
                        else
                        {
                            // DUCS and DUE files are taken as raw UTF-8 text, with no probe and no
                            // placeholder substitution.
                            if (_radioButtonDucs.Checked
                                || _radioButtonDUE.Checked)
                            {
                                using (TextReader textReader = new StreamReader(strFile, Encoding.UTF8))
                                {
                                    strXmlDeclaration = textReader.ReadToEnd();
                                }
                            }
                            else if(_radioButtonIJSS.Checked)
                            {
                                // The IJSS message is assembled from the whole folder that holds
                                // the chosen SEH.xml, not from that file alone, then zipped into
                                // memory.
                                IjssMessage msg = IjssMessage.CreateFromDir(Path.GetDirectoryName(strFile));
                                using (MemoryStream memStream = new MemoryStream())
                                {
                                    msg.WriteZip(memStream);
                                    // The zipped IJSS message is converted to a string as ISO 8859-1,
                                    // one character per byte, as the program writes back a document
                                    // that is not XML.
                                    strXmlDeclaration = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(memStream.ToArray());
                                }
                            }
                            else
                            {
                                // IJSS registration uses the same UTF-8-or-default probe as the
                                // flat-text types, without any rewrite.
                                if (_radioButtonIjssIns.Checked)
                                {
                                    if (new StreamReader(strFile, System.Text.Encoding.UTF8).ReadToEnd().IndexOf('�') == -1)
                                    {
                                        strXmlDeclaration = new StreamReader(strFile, System.Text.Encoding.UTF8).ReadToEnd();
                                    }
                                    else
                                    {
                                        strXmlDeclaration = new StreamReader(strFile, System.Text.Encoding.Default).ReadToEnd();
                                    }
                                }
                                else
                                {
                                    // The remaining XML types are parsed, so a malformed file
                                    // throws and the outer catch stops this file, including any
                                    // iterations left.
                                    XmlDocument xml = new XmlDocument();
                                    xml.Load(strFile);
                                    strXmlDeclaration = xml.OuterXml ?? "";
                                    DateTime now = DateTime.Now;
                                    // The placeholders become the current date and time. For 15
                                    // March 2024 at 09:30, "{AAMMJJ}" gives "240315" and "{HHMM}"
                                    // gives "0930".
                                    strXmlDeclaration = strXmlDeclaration.Replace("{AAMMJJ}", now.ToString("yyMMdd"));
                                    strXmlDeclaration = strXmlDeclaration.Replace("{HHMM}", now.ToString("HHmm"));
                                    // "{i}" becomes the loop index padded on the left to 14
                                    // characters, so iteration 3 gives "00000000000003". This lets
                                    // each resend of the same template carry a different value.
                                    strXmlDeclaration = strXmlDeclaration.Replace("{i}", i.ToString().PadLeft(14, '0'));

                                }
                            }
                        }
                        // A failed post is counted in errorMsg and the loop moves on to the next
                        // iteration, so one rejected send does not cancel the rest.
                        try
                        {
                            // RIB submission goes through its own call and builds a fresh
                            // tax-debtor object here, because the TaxDebtorInfo set earlier is not
                            // read on this path.
                            if (typeDeclaration == TypeDeclarationEnum.EdiRibToIban)
                            {
                                int errValue = 0;
                                object taxDebt = wrapper.CreateTaxDebtorInfo(_form.Siret, _form.Societe);
                                wrapper.PostRibToIban(wrapper.DeclarationInfo, taxDebt, strXmlDeclaration, ref errValue);
                            }
                            else
                            {
                                // The enum member's name is the string passed as the declaration
                                // type, so renaming a member changes what is sent.
                                string result = wrapper.PostDeclaration(
                                        typeDeclaration.ToString(),
                                        wrapper.DeclarationInfo,
                                        wrapper.TaxDebtorInfo,
                                        strXmlDeclaration
                                    );
                                wrapper.GetDeclarationStatus(result);
                            }
                        }
                        catch (Exception exp)
                        {
                            MessageBox.Show(exp.Message);
                            errorMsg++;
                        }
                        // The counter goes up on every attempt, whether it succeeded or failed.
                        _counter++;
                    }
                    // The label shows successes over attempts. errorMsg counts only this call's
                    // failures, while _counter also includes earlier files and clicks.
                    _labelDeclaration.Text = "Nombre de déclarations Envoyées : " + (_counter - errorMsg).ToString() + "/" + _counter;
                }
                else
                {
                    MessageBox.Show("'" + strFile + "' doesn't exist");
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }
        /// <summary>
        /// Frees the designer's component container, when it exists, before the base control
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The member names are sent as text through ToString in PostDeclaration. No radio button
        /// in this control selects EdiAffacturage, EdiDna or EdiTds.
        /// </summary>
        public enum TypeDeclarationEnum
        {
            Dadsu_Assur,
            EdiAffacturage,
            EdiDads,
            EdiDna,
            EdiDucs,
            EdiDue,
            EdiIjss,
            EdiIjssInscription,
            EdiRibToIban,
            EdiTdfc,
            EdiTds,
            EdiTva,
            Unknown,
            EdiPaiement,
            EdiAttestationEmployeur,
        }
    }
}
