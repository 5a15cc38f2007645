/*
 * A WinForms control that runs invoice operations through a COM wrapper: fetching an invoice
 * document, reading or setting its state, listing received invoices and posting an XML invoice
 * file. Initialisation must run first, because it stores the environment and the parent form used
 * by every action, fills the fields from saved settings and loads the per-file counter table from
 * incrementFacture.xml. DoAction or the Order button calls _doAction, which connects the wrapper,
 * picks a branch from the radio buttons and shows results in message boxes, a temporary XML file
 * or the Guid list. Write copies the fields back into the environment and saves the counter table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Eai.Sage.Wrapper.Command;
using System.Threading;
using System.Xml.Schema;
using System.Xml;


namespace DeclarationClient
{
    /// <summary>
    /// Exposes its Guid combo box and two text fields to the hosting form, and keeps the counter
    /// table for auto-incremented invoice numbers across runs.
    /// </summary>
    public class UserControlFacture : UserControl
    {
        /// <summary>
        /// Hashtable that XmlSerializer can read and write as a "dictionary" root holding one Item
        /// element per entry, with Key and Value as attributes. Values are read back as strings, so
        /// non-string values do not keep their type after a round trip.
        /// </summary>
        [XmlRoot("dictionary")]
        public class MonDico:Hashtable, IXmlSerializable {
            /// <summary>
            /// Parameterless constructor, which XmlSerializer needs to create the instance before
            /// calling ReadXml.
            /// </summary>
            public MonDico()
            {

            }

            /// <summary>
            /// IXmlSerializable implementations return null here; no schema is supplied.
            /// </summary>
            public XmlSchema GetSchema()
            { 
                return null; 
            }

            /// <summary>
            /// Reads the Item children of the current dictionary element into this table, and
            /// leaves the reader after the closing tag.
            /// </summary>
            public void ReadXml(System.Xml.XmlReader reader)
            {
                // The flag is taken before Read, because Read moves the reader off the start
                // element.
                bool wasEmpty = reader.IsEmptyElement;
                reader.Read();

                // A self-closing dictionary element has no end tag, so returning here skips the
                // ReadEndElement call below.
                if (wasEmpty) 
                    return;

                // The first Item's attributes are read where the reader stands. Each later pass
                // first calls ReadStartElement to move past the current Item and then reads the
                // next one's attributes.
                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    if (this.Count > 0)
                        reader.ReadStartElement("Item");

                    // Read element
                    string key = reader.GetAttribute("Key");

                    // A node without a Key attribute, such as a non-Item node, stops the loop
                    // before anything is stored.
                    if (key == null) break;

                    string valeur = reader.GetAttribute("Value");
                    // The indexer overwrites an existing key instead of throwing as Add would, so
                    // a repeated key keeps its last value.
                    this[key] = valeur;

                    // Skips whitespace and similar nodes so that the loop test sees the next
                    // element or the closing tag.
                    reader.MoveToContent();
                }

               
                //  Advance from end element
                reader.ReadEndElement(); 
            }

            /// <summary>
            /// Writes only the Item elements. XmlSerializer writes the surrounding dictionary
            /// element itself.
            /// </summary>
            public void WriteXml(System.Xml.XmlWriter writer)
            {
                foreach (DictionaryEntry entry in this)
                {
                    writer.WriteStartElement("Item");

                    // Keys and values are stored as their ToString text, which is the form ReadXml
                    // reads back.
                    writer.WriteAttributeString("Key", entry.Key.ToString());            
                    writer.WriteAttributeString("Value", entry.Value.ToString());

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Container for designer components, released in Dispose.
        /// </summary>
        private IContainer components = null;
        private TextBox _txtNumero;
        private Button _btnReset;
        private RadioButton _btnGetFacture;
        private RadioButton _btnSetStatus;
        private RadioButton _btnGetStatus;
        private ComboBox _cbxInvoiceState;
        private ComboBox _cbxInvoiceGuid;
        private RadioButton _btnRadioNumFacture;
        private RadioButton _btnRadioID;
        private TextBox _txtIdeSoc;
        private GroupBox groupBox1;
        private Label label3;
        private Label label2;
        private Label label1;
        private Button _btnSetOrder;
        private GroupBox groupBox2;
        private ComboBox _cbxType;
        private Label label4;
        private TextBox _txtLogCom;
        private Label label5;
        private RadioButton _btnGetAllInHost;
        private RadioButton _btnSendInvoices;
        private CheckBox _chkAutoIncrement;
        private TextBox _txtCommentaire;
        private Label label6;
        private CheckBox _chkAvoir;

        /// <summary>
        /// Saved settings, read in Initialisation and written back in Write.
        /// </summary>
        private EnvironnementConstantes _environnement;
        /// <summary>
        /// Parent form that supplies the product, portal and company values copied into the wrapper
        /// on each action.
        /// </summary>
        private DeclarationClientForm _form;
        /// <summary>
        /// Maps the full path of each posted invoice file to the last invoice number generated for
        /// it, so each new send of the same file continues from that number.
        /// </summary>
        private MonDico _tableIteration;
        /// <summary>
        /// Folder that holds incrementFacture.xml, taken from the working directory at
        /// Initialisation.
        /// </summary>
        private string _dossierIncrement;

        /// <summary>
        /// Standard Dispose pattern: managed components are released only when called with
        /// disposing true.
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
        /// Designer layout. The five action radio buttons sit in groupBox2 and the ID or number
        /// choice sits in groupBox1, so each set is exclusive on its own. _btnRadioID is checked
        /// before its CheckedChanged handler is attached, so the handler does not run for that
        /// initial state.
        /// </summary>
        private void InitializeComponent()
        {
            this._txtNumero = new TextBox();
            this._btnReset = new Button();
            this._btnGetFacture = new RadioButton();
            this._btnSetStatus = new RadioButton();
            this._btnGetStatus = new RadioButton();
            this._cbxInvoiceState = new ComboBox();
            this._cbxInvoiceGuid = new ComboBox();
            this._btnRadioNumFacture = new RadioButton();
            this._btnRadioID = new RadioButton();
            this._txtIdeSoc = new TextBox();
            this.groupBox1 = new GroupBox();
            this._chkAutoIncrement = new CheckBox();
            this._txtLogCom = new TextBox();
            this.label5 = new Label();
            this._cbxType = new ComboBox();
            this.label4 = new Label();
            this.groupBox2 = new GroupBox();
            this._txtCommentaire = new TextBox();
            this.label6 = new Label();
            this._chkAvoir = new CheckBox();
            this._btnSendInvoices = new RadioButton();
            this._btnGetAllInHost = new RadioButton();
            this._btnSetOrder = new Button();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _txtNumero
            // 
            this._txtNumero.Location = new Point(204, 33);
            this._txtNumero.Name = "_txtNumero";
            this._txtNumero.Size = new Size(131, 20);
            this._txtNumero.TabIndex = 17;
            // 
            // _btnReset
            // 
            this._btnReset.Location = new Point(345, 214);
            this._btnReset.Name = "_btnReset";
            this._btnReset.Size = new Size(75, 23);
            this._btnReset.TabIndex = 16;
            this._btnReset.Text = "Reset Identifiant";
            this._btnReset.UseVisualStyleBackColor = true;
            this._btnReset.Click += new EventHandler(this._btnReset_Click);
            // 
            // _btnGetFacture
            // 
            this._btnGetFacture.AutoSize = true;
            this._btnGetFacture.Checked = true;
            this._btnGetFacture.Location = new Point(155, 19);
            this._btnGetFacture.Name = "_btnGetFacture";
            this._btnGetFacture.Size = new Size(198, 17);
            this._btnGetFacture.TabIndex = 15;
            this._btnGetFacture.TabStop = true;
            this._btnGetFacture.Text = "Récuperer le document de la facture";
            this._btnGetFacture.UseVisualStyleBackColor = true;
            // 
            // _btnSetStatus
            // 
            this._btnSetStatus.AutoSize = true;
            this._btnSetStatus.Location = new Point(12, 68);
            this._btnSetStatus.Name = "_btnSetStatus";
            this._btnSetStatus.Size = new Size(146, 17);
            this._btnSetStatus.TabIndex = 14;
            this._btnSetStatus.Text = "Mettre les factures a l'état";
            this._btnSetStatus.UseVisualStyleBackColor = true;
            // 
            // _btnGetStatus
            // 
            this._btnGetStatus.AutoSize = true;
            this._btnGetStatus.Location = new Point(371, 19);
            this._btnGetStatus.Name = "_btnGetStatus";
            this._btnGetStatus.Size = new Size(117, 17);
            this._btnGetStatus.TabIndex = 13;
            this._btnGetStatus.Text = "Récuperer le status";
            this._btnGetStatus.UseVisualStyleBackColor = true;
            // 
            // _cbxInvoiceState
            // 
            this._cbxInvoiceState.FormattingEnabled = true;
            this._cbxInvoiceState.Items.AddRange(new object[] {
            "InvoiceAccepted",
            "InvoiceRejected",
            "PaymentAccepted",
            "ImportedInHost",
            "AcknowledgedByDestination"});
            this._cbxInvoiceState.Location = new Point(181, 56);
            this._cbxInvoiceState.Name = "_cbxInvoiceState";
            this._cbxInvoiceState.Size = new Size(143, 21);
            this._cbxInvoiceState.TabIndex = 11;
            // 
            // _cbxInvoiceGuid
            // 
            this._cbxInvoiceGuid.FormattingEnabled = true;
            this._cbxInvoiceGuid.Location = new Point(108, 56);
            this._cbxInvoiceGuid.Name = "_cbxInvoiceGuid";
            this._cbxInvoiceGuid.Size = new Size(429, 21);
            this._cbxInvoiceGuid.TabIndex = 10;
            // 
            // _btnRadioNumFacture
            // 
            this._btnRadioNumFacture.AutoSize = true;
            this._btnRadioNumFacture.Location = new Point(13, 34);
            this._btnRadioNumFacture.Name = "_btnRadioNumFacture";
            this._btnRadioNumFacture.Size = new Size(130, 17);
            this._btnRadioNumFacture.TabIndex = 9;
            this._btnRadioNumFacture.Text = "Par numéro de facture";
            this._btnRadioNumFacture.UseVisualStyleBackColor = true;
            // 
            // _btnRadioID
            // 
            this._btnRadioID.AutoSize = true;
            this._btnRadioID.Checked = true;
            this._btnRadioID.Location = new Point(12, 57);
            this._btnRadioID.Name = "_btnRadioID";
            this._btnRadioID.Size = new Size(55, 17);
            this._btnRadioID.TabIndex = 8;
            this._btnRadioID.TabStop = true;
            this._btnRadioID.Text = "Par ID";
            this._btnRadioID.UseVisualStyleBackColor = true;
            this._btnRadioID.CheckedChanged += new EventHandler(this._btnRadioID_CheckedChanged);
            // 
            // _txtIdeSoc
            // 
            this._txtIdeSoc.Location = new Point(403, 12);
            this._txtIdeSoc.Name = "_txtIdeSoc";
            this._txtIdeSoc.Size = new Size(130, 20);
            this._txtIdeSoc.TabIndex = 7;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._chkAutoIncrement);
            this.groupBox1.Controls.Add(this._txtLogCom);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this._cbxType);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this._btnSetOrder);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._txtNumero);
            this.groupBox1.Controls.Add(this._btnReset);
            this.groupBox1.Controls.Add(this._cbxInvoiceGuid);
            this.groupBox1.Controls.Add(this._btnRadioNumFacture);
            this.groupBox1.Controls.Add(this._btnRadioID);
            this.groupBox1.Controls.Add(this._txtIdeSoc);
            this.groupBox1.Location = new Point(4, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(551, 241);
            this.groupBox1.TabIndex = 33;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Facture management";
            // 
            // _chkAutoIncrement
            // 
            this._chkAutoIncrement.AutoSize = true;
            this._chkAutoIncrement.Location = new Point(12, 218);
            this._chkAutoIncrement.Name = "_chkAutoIncrement";
            this._chkAutoIncrement.Size = new Size(206, 17);
            this._chkAutoIncrement.TabIndex = 27;
            this._chkAutoIncrement.Text = "Incrémenter les numeros de la facture.";
            this._chkAutoIncrement.UseVisualStyleBackColor = true;
            // 
            // _txtLogCom
            // 
            this._txtLogCom.Location = new Point(116, 12);
            this._txtLogCom.Name = "_txtLogCom";
            this._txtLogCom.Size = new Size(185, 20);
            this._txtLogCom.TabIndex = 26;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(10, 15);
            this.label5.Name = "label5";
            this.label5.Size = new Size(90, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Login Commercial";
            // 
            // _cbxType
            // 
            this._cbxType.FormattingEnabled = true;
            this._cbxType.Items.AddRange(new object[] {
            "Facture",
            "Avoir",
            "DuplicataFacture",
            "DuplicataAvoir",
            "Acompte",
            "DuplicataAcompte"});
            this._cbxType.Location = new Point(403, 33);
            this._cbxType.Name = "_cbxType";
            this._cbxType.Size = new Size(131, 21);
            this._cbxType.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(369, 36);
            this.label4.Name = "label4";
            this.label4.Size = new Size(27, 13);
            this.label4.TabIndex = 23;
            this.label4.Text = "type";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._txtCommentaire);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this._chkAvoir);
            this.groupBox2.Controls.Add(this._btnSendInvoices);
            this.groupBox2.Controls.Add(this._btnGetAllInHost);
            this.groupBox2.Controls.Add(this._btnGetFacture);
            this.groupBox2.Controls.Add(this._btnSetStatus);
            this.groupBox2.Controls.Add(this._btnGetStatus);
            this.groupBox2.Controls.Add(this._cbxInvoiceState);
            this.groupBox2.Location = new Point(1, 75);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(544, 133);
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Ordre";
            // 
            // _txtCommentaire
            // 
            this._txtCommentaire.Location = new Point(87, 95);
            this._txtCommentaire.Name = "_txtCommentaire";
            this._txtCommentaire.Size = new Size(130, 20);
            this._txtCommentaire.TabIndex = 21;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(9, 98);
            this.label6.Name = "label6";
            this.label6.Size = new Size(68, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "Commentaire";
            // 
            // _chkAvoir
            // 
            this._chkAvoir.AutoSize = true;
            this._chkAvoir.Location = new Point(236, 97);
            this._chkAvoir.Name = "_chkAvoir";
            this._chkAvoir.Size = new Size(98, 17);
            this._chkAvoir.TabIndex = 19;
            this._chkAvoir.Text = "Demande avoir";
            this._chkAvoir.UseVisualStyleBackColor = true;
            // 
            // _btnSendInvoices
            // 
            this._btnSendInvoices.AutoSize = true;
            this._btnSendInvoices.Location = new Point(12, 19);
            this._btnSendInvoices.Name = "_btnSendInvoices";
            this._btnSendInvoices.Size = new Size(118, 17);
            this._btnSendInvoices.TabIndex = 18;
            this._btnSendInvoices.TabStop = true;
            this._btnSendInvoices.Text = "Envoye les factures";
            this._btnSendInvoices.UseVisualStyleBackColor = true;
            // 
            // _btnGetAllInHost
            // 
            this._btnGetAllInHost.AutoSize = true;
            this._btnGetAllInHost.Location = new Point(12, 49);
            this._btnGetAllInHost.Name = "_btnGetAllInHost";
            this._btnGetAllInHost.Size = new Size(132, 17);
            this._btnGetAllInHost.TabIndex = 17;
            this._btnGetAllInHost.TabStop = true;
            this._btnGetAllInHost.Text = "Recuperer les factures";
            this._btnGetAllInHost.UseVisualStyleBackColor = true;
            // 
            // _btnSetOrder
            // 
            this._btnSetOrder.Location = new Point(458, 214);
            this._btnSetOrder.Name = "_btnSetOrder";
            this._btnSetOrder.Size = new Size(75, 23);
            this._btnSetOrder.TabIndex = 21;
            this._btnSetOrder.Text = "Order";
            this._btnSetOrder.UseVisualStyleBackColor = true;
            this._btnSetOrder.Click += new EventHandler(this._btnSetOrder_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(73, 59);
            this.label3.Name = "label3";
            this.label3.Size = new Size(29, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Guid";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(154, 36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(44, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Numero";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(307, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(90, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Identifiant societe";
            // 
            // UserControlFacture
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UserControlFacture";
            this.Size = new Size(558, 259);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only builds the controls. Initialisation must be called before any action or Write.
        /// </summary>
        public UserControlFacture()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates an empty counter table and then tries to replace it with the saved one. If the
        /// file is missing or unreadable, the table stays empty. The environment and the form are
        /// stored here for _doAction and Write.
        /// </summary>
        public void Initialisation(EnvironnementConstantes envi, DeclarationClientForm form)
        {
            _tableIteration = new MonDico();
            _dossierIncrement = System.Environment.CurrentDirectory;
            _deserialiseHashTable();
            _environnement = envi;
            _form = form;

            _txtIdeSoc.Text = _environnement.FactureIdentifSociete;
            _txtNumero.Text = _environnement.FactureNumero;
            _txtLogCom.Text = _environnement.FactureLogin;
            // The saved type is applied only when it is present, so an empty setting leaves the
            // combo unselected.
            if (!String.IsNullOrEmpty(_environnement.TypeFacture))
            {
                this._cbxType.SelectedItem = _environnement.TypeFacture;
            }
            string[] separateurs = new string[] { ";" };
            // Reverses the format written by Write: "a;b;" gives ["a","b"]. Empty entries from the
            // trailing separator are dropped.
            string[] guids= _environnement.GuidsFacture.Split(separateurs, StringSplitOptions.RemoveEmptyEntries);
            _cbxInvoiceGuid.Items.AddRange(guids);
        }

        /// <summary>
        /// Gives the host direct access to the Guid list, so items added elsewhere are also saved
        /// by Write.
        /// </summary>
        public ComboBox comboInvoiceGuid 
        {
            get 
            { 
                return this._cbxInvoiceGuid;
            }
        }

        private void _btnSetOrder_Click(object sender, EventArgs e)
        {
            _doAction();   
        }

        /// <summary>
        /// Runs the checked action. By ID, it targets the text of the Guid combo; by invoice
        /// number, it targets the number and type fields. Long operations follow a Started/Ended
        /// pair: Started returns "CmdOk" and a command identifier, and Ended is polled every 2
        /// seconds on the calling thread until it reports ended. The flags set in each branch
        /// decide what the shared tail displays.
        /// </summary>
        private void _doAction()
        {
           

            // A new wrapper is created and connected on every call, and no connection is kept
            // between actions.
            WelviRixWrapper wrapper = new WelviRixWrapper();

            // If the COM connection fails, a message is shown and nothing else runs.
            if (wrapper.ConnectCOMObjectFacturage())
            {
                // Identity and portal values come from the parent form, so _form must be set by
                // Initialisation before this runs.
                wrapper.AIProductId = _form.AIProductId;

                wrapper.AIProductVersion = _form.AIProductVersion;

                wrapper.AIName = _form.AIName;

                wrapper.AISerialNumber = _form.AISerialNumber;

                wrapper.PIPortalName = "SageFrance";

                wrapper.PIEmail = _form.PIEmail;

                wrapper.PILogin = _form.PILogin;

                wrapper.PIPassword = _form.PIPassword;

                wrapper.FactPartyId = _form.Siret;

                wrapper.FactPartyName = _form.Societe;

                // The body is cleared here and set again only on the send path, from the selected
                // file.
                wrapper.FactBodyInfo = null;

                wrapper.FactCommentInfo = "";

                // The operating company code is fetched from the wrapper by enum type name and
                // member name.
                wrapper.FactOpCoCodeInfo = wrapper.GetValueEnumFacturage("Eai.Services.Facturage.Protocol.OpCoCodeEnum", "SageFrance");
            }
            else
            {
                MessageBox.Show("Objet com absent");
                return;
            }

	        string     pv_loginCom	                 = this._txtLogCom.Text;
	        // This can be null when no state is selected; it is passed as is to the state and
	        // listing calls.
	        string     pv_invoiceState	             = (string)this._cbxInvoiceState.SelectedItem;
	        string     pv_invoceGuid = "";
	        string     pv_identifiantSocie = this._txtIdeSoc.Text;

            Object ret = null;


            string identifiant_commande = "";
            bool ended = false;
            string state = "";
            bool showState = false;
            string resultText = "";
            bool showDocument = false;

            string document = "";
            string numFacture = "";

            bool getRecu = false;

            string commentaire = _txtCommentaire.Text;
            bool avoir =_chkAvoir.Checked;
            


            // Branches on how the invoice is identified: the Guid from the combo, or the invoice
            // number together with the type.
            if (_btnRadioID.Checked)
            {
                // Text is used rather than SelectedItem, so a Guid typed by hand also works.
                pv_invoceGuid = this._cbxInvoiceGuid.Text;
                
                // This call returns the document directly, without a Started/Ended pair.
                if (_btnGetFacture.Checked)
                {
                    document= (string)wrapper.GetInvoiceDocument(pv_loginCom,
                                                          pv_identifiantSocie,
                                                          pv_invoceGuid);
                    showDocument = true;
                }
                else if (_btnGetStatus.Checked)
                {
                    // Starts the state query. Polling happens only when the start returns "CmdOk";
                    // otherwise ret keeps the start's code, and the tail shows that code.
                    ret = wrapper.GetInvoiceStateByIdStarted(pv_loginCom,
                                                       pv_identifiantSocie,
                                                       pv_invoceGuid,
                                                       out identifiant_commande);

                    if (ret.ToString().Equals("CmdOk"))
                    {
                        do
                        {
                            // The wait comes before each Ended call, so the first poll happens 2
                            // seconds after the start.
                            Thread.Sleep(2000);
                            ret=wrapper.GetInvoiceStateByIdEnded(identifiant_commande,
                                                           pv_loginCom,
                                                           pv_identifiantSocie,
                                                           pv_invoceGuid,
                                                           out ended,
                                                           out state,
                                                           out commentaire,
                                                           out avoir);

                        } while (ended == false);
                    }
                    // The comment and credit-note flag are copied back into the fields only on
                    // success. On failure the fields keep what the user typed.
                    if (ret.ToString().Equals("CmdOk"))
                    {
                        this._txtCommentaire.Text = commentaire;
                        this._chkAvoir.Checked = avoir;
                    }
                    showState = true;
                    resultText = state;
                }
                else if (_btnSetStatus.Checked)
                {
                    // Sends the chosen state together with the comment and the credit-note flag
                    // from the fields.
                    ret =wrapper.SetInvoiceStateStarted(pv_loginCom,
                                                        pv_identifiantSocie,
                                                        pv_invoceGuid,
                                                        pv_invoiceState,
                                                        commentaire,
                                                        avoir,
                                                        out identifiant_commande);

                     if ( ret.ToString().Equals("CmdOk"))
                     {
                         do
                         {
                             Thread.Sleep(2000);
                             ret = wrapper.SetInvoiceStateEnded(identifiant_commande,
                                                          pv_loginCom,
                                                          pv_identifiantSocie,
                                                          pv_invoceGuid,
                                                          pv_invoiceState,
                                                          out ended);
                         } while (ended == false);
                     }
                     // resultText is the final return code, so a successful run shows "Etat :
                     // CmdOk".
                     showState = true;
                     resultText = ret.ToString();
                }
                else if (_btnGetAllInHost.Checked)
                {
                    // Here pv_invoiceState is passed to the listing call to select which invoices
                    // are returned.
                    pv_identifiantSocie = this._txtIdeSoc.Text;
                    // Unlike the other polls, this loop calls Ended first and sleeps afterwards,
                    // so each round ends with a 2-second wait.
                    ret= wrapper.GetAllInvoiceInStarted(pv_loginCom,
                                                        pv_identifiantSocie,
                                                        pv_invoiceState,                                                        
                                                        out identifiant_commande);
                    string receivedIds = "";
                    if (ret.ToString().Equals("CmdOk"))
                    {
                        do
                        {

                            ret = wrapper.GetAllInvoiceInEnded(identifiant_commande,
                                                         pv_loginCom,
                                                         pv_identifiantSocie,
                                                         pv_invoiceState,
                                                         out ended,
                                                         out receivedIds,
                                                         out document);
                            Thread.Sleep(2000);
                        } while (ended == false);

                    }

                    getRecu = true;
                    showState = true;
                    // receivedIds holds the received identifiers separated by ';'. getRecu makes the
                    // end of the method add them to the Guid list.
                    resultText = receivedIds.ToString();
                    showDocument = true;



                }
                else if (_btnSendInvoices.Checked)
                {
                   
                    // Send path: the user picks one XML file, and cancelling the dialog does
                    // nothing.
                    OpenFileDialog dlgSelectionFiles = new OpenFileDialog();
                    dlgSelectionFiles.Filter = "Fichiers XML (*.xml)|*.xml";
                    dlgSelectionFiles.Title = "Sélectionnez la facture";
                    dlgSelectionFiles.Multiselect = false;
                            
                    
                    if (dlgSelectionFiles.ShowDialog(this) == DialogResult.OK)
                    {
                        string fileName = dlgSelectionFiles.FileName;

                        string body = null;
                        // The file is first decoded as UTF-8. If it contains the U+FFFD
                        // replacement character, which marks bytes that are not valid UTF-8, it is
                        // read again with the system default code page.
                        if (new StreamReader(fileName, Encoding.UTF8 ).ReadToEnd().IndexOf('�') == -1)
                        {
                            body = new StreamReader(fileName, Encoding.UTF8).ReadToEnd();
                        }
                        else
                        {
                            body = new StreamReader(fileName, Encoding.Default).ReadToEnd();
                        }
                        // The body may have its invoice number rewritten when auto-increment is
                        // checked, before it goes into the wrapper's invoice info.
                        wrapper.FactBodyInfo= this._itereFacture(fileName, body);

                        string message="";
                        // PostInvoice returns the new identifier and fills message. The message is
                        // shown only when it is not empty.
                        string returnguids = wrapper.PostInvoice(pv_loginCom,
                                                                 pv_identifiantSocie,
                                                                 wrapper.FacturageInfo,
                                                                 ref message);
                        if (!String.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message);
                        }

                        // The returned identifier is added to the list even if the message
                        // reported a problem.
                        this._cbxInvoiceGuid.Items.Add(returnguids);
                    }
                    
                }

            }
            else
            {
                // The number branch uses the invoice number and type instead of a Guid.
                numFacture = this._txtNumero.Text;
                pv_loginCom = this._txtLogCom.Text;
                // SelectedItem is null when no type is chosen, and that null is passed on.
                string typeInvoice = (string)this._cbxType.SelectedItem;


                
                // As in the ID branch, the document comes back from a single call.
                if (_btnGetFacture.Checked)
                {
                    document = (string)wrapper.GetInvoiceInDocument(pv_loginCom,
                                                          pv_identifiantSocie,
                                                            numFacture,
                                                            typeInvoice);
                    showDocument = true;

                }
                else if (_btnGetStatus.Checked)
                {
                    // Same start, poll and copy-back sequence as the ID branch, keyed by number
                    // and type.
                    ret= wrapper.GetInvoiceStateByInvoiceNumberStarted(pv_loginCom,
                                                           pv_identifiantSocie,
                                                           numFacture,
                                                           typeInvoice,
                                                           out identifiant_commande);

                    if (ret.ToString().Equals("CmdOk"))
                    {
                        do
                        {
                            Thread.Sleep(2000);
                            ret = wrapper.GetInvoiceStateByInvoiceNumberEnded(identifiant_commande,
                                                              pv_loginCom,
                                                              pv_identifiantSocie,
                                                              numFacture,
                                                              typeInvoice,
                                                              out ended,
                                                              out state,
                                                              out commentaire,
                                                              out avoir);
                        } while (ended == false);
                    }


                    // As above, the fields are updated only when the final code is "CmdOk".
                    if (ret.ToString().Equals("CmdOk"))
                    {
                        this._txtCommentaire.Text = commentaire;
                        this._chkAvoir.Checked = avoir;
                    }

                    showState = true;
                    resultText = state;
                }
                else if (_btnSetStatus.Checked)
                {
                    // Sets the state by number and type and then polls until the command ends. The
                    // final code becomes the displayed result.
                    ret = wrapper.SetInvoiceInStateStarted(pv_loginCom,
                                                        pv_identifiantSocie,
                                                        numFacture,
                                                        typeInvoice,
                                                        pv_invoiceState,
                                                        commentaire,
                                                        avoir,
                                                        out identifiant_commande);

                    if (ret.ToString().Equals("CmdOk"))
                    {
                        do
                        {
                            Thread.Sleep(2000);
                            ret = wrapper.SetInvoiceInStateEnded(identifiant_commande,
                                                         pv_loginCom,
                                                         pv_identifiantSocie,
                                                         numFacture,
                                                         typeInvoice,
                                                         pv_invoiceState,
                                                         out ended);
                        } while (ended == false);

                    }
                    // showState routes the final code to the tail. On success, resultText holds
                    // "CmdOk".
                    showState = true;
                    resultText = ret.ToString();
                }
                else if (_btnGetAllInHost.Checked)
                {

                    // Listing does not depend on the identification mode, so this matches the ID
                    // branch apart from the order of flag assignments.
                    ret= wrapper.GetAllInvoiceInStarted(pv_loginCom,
                                                        pv_identifiantSocie,
                                                        pv_invoiceState,
                                                        out identifiant_commande);
                    string receivedIds="";
                    if (ret.ToString().Equals("CmdOk"))
                    {
                        // Same polling as in the ID branch. The ';'-separated result ends up in
                        // resultText for the Guid list.
                        do
                        {      
                            ret = wrapper.GetAllInvoiceInEnded(identifiant_commande,
                                                         pv_loginCom,
                                                         pv_identifiantSocie,
                                                         pv_invoiceState,
                                                         out ended,
                                                         out receivedIds,
                                                         out document);
                           Thread.Sleep(2000); 
                        } while (ended == false);

                    }
                    showState = true;
                    resultText = receivedIds;
                    showDocument = true;
                    getRecu = true;

                }
                else if (_btnSendInvoices.Checked)
                {
                    // Same file selection, encoding check and optional renumbering as the ID
                    // branch.
                    OpenFileDialog dlgSelectionFiles = new OpenFileDialog();
                    dlgSelectionFiles.Filter = "Fichiers XML (*.xml)|*.xml";
                    dlgSelectionFiles.Title = "Sélectionnez la facture";
                    dlgSelectionFiles.Multiselect = false;


                    if (dlgSelectionFiles.ShowDialog(this) == DialogResult.OK)
                    {
                        string fileName = dlgSelectionFiles.FileName;

                        string body = null;
                        // If a UTF-8 read yields the replacement character, the default code page
                        // is used instead.
                        if (new StreamReader(fileName, Encoding.UTF8).ReadToEnd().IndexOf('�') == -1)
                        {
                            body = new StreamReader(fileName, Encoding.UTF8).ReadToEnd();
                        }
                        else
                        {
                            body = new StreamReader(fileName, Encoding.Default).ReadToEnd();
                        }
                        // When auto-increment is on, this stores the new number in the counter
                        // table for the next send.
                        wrapper.FactBodyInfo = this._itereFacture(fileName, body);
                        
                                                                                
                        // The portal message lands in resultText. showState stays false on this path, so the
                        // message is shown only once, here.
                        string returnguids = wrapper.PostInvoice(pv_loginCom,
                                                                     pv_identifiantSocie,
                                                                     wrapper.FacturageInfo,
                                                                     ref resultText);

                        this._cbxInvoiceGuid.Items.Add(returnguids);

                        if (!String.IsNullOrEmpty(resultText))                         
                        {
                            MessageBox.Show(resultText);
                        }
                    }
                
                }
               
                

            }

             // showState marks the status actions. On "CmdOk" the state or result text is shown,
             // otherwise the raw return code.
             if (showState)
            {
                // Each status branch sets ret from a wrapper call, so ret is always assigned when
                // showState is true.
                if (ret.ToString().Equals("CmdOk"))
                {
                    MessageBox.Show("Etat : " + resultText);
                }
                else
                {
                    MessageBox.Show("Etat : " + ret.ToString());
                }
            }
             // showDocument marks actions that may return a document. An empty document opens nothing.
             if (showDocument && !String.IsNullOrEmpty(document))
             {
                 // The document is written as UTF-8 bytes to a temporary .xml file, which is then
                 // opened.
                 _show(Encoding.UTF8.GetBytes(document), "xml");
             }

             // resultText holds ';'-separated identifiers here. Empty entries are dropped before they
             // are added to the list.
             if (getRecu)
             {
                 string[] separateurs = new string[] { ";" };
                 string[] guids = resultText.Split(separateurs, StringSplitOptions.RemoveEmptyEntries);
                 _cbxInvoiceGuid.Items.AddRange(guids);
             }

        }

        /// <summary>
        /// Reset has no effect; the handler body is empty.
        /// </summary>
        private void _btnReset_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Enables only the inputs that matter in each mode: the Guid combo for ID, or the number
        /// and type fields for invoice number.
        /// </summary>
        private void _btnRadioID_CheckedChanged(object sender, EventArgs e)
        {
            if (_btnRadioID.Checked)
            {
                this._txtNumero.Enabled = false;
                this._cbxType.Enabled = false;
                this._cbxInvoiceGuid.Enabled = true;
            }
            else
            {
                this._txtNumero.Enabled = true;
                this._cbxType.Enabled = true;
                this._cbxInvoiceGuid.Enabled = false;
            }
           
        }
        /// <summary>
        /// Path.GetTempFileName creates an empty temporary file. Appending the extension gives a
        /// second path, which is created and filled here and then opened through the shell file
        /// association for that extension.
        /// </summary>
        private void _show(byte[] data, string @extension)
        {
            string fullPath = Path.GetTempFileName() + "." + @extension;
            using (FileStream fs = new FileStream(fullPath, FileMode.Create))
            {
                fs.Write(data, 0, data.Length);
                fs.Close();
                // The process starts after the bytes are written, so the viewer opens a complete
                // file.
                ProcessStartInfo pi = new ProcessStartInfo(fullPath);
                Process.Start(pi);
            }
        }

        /// <summary>
        /// Public entry point for the host, so it can run the same action as the Order button.
        /// </summary>
        public void DoAction()
        {
            _doAction();
        }


        /// <summary>
        /// Writes the field values back into the environment and saves the counter table.
        /// Initialisation must have run first, because the environment and the table are set there.
        /// </summary>
        public void Write()
        {
            // Each Guid is followed by ';', so items "a" and "b" give "a;b;", which Initialisation
            // splits back into two items.
            string concater ="";
            foreach (object item in _cbxInvoiceGuid.Items)
            {
                concater += (string)item + ";";
            }
            this._environnement.GuidsFacture = concater;
            this._environnement.FactureLogin = this._txtLogCom.Text;
            this._environnement.FactureIdentifSociete = this._txtIdeSoc.Text;
            this._environnement.FactureNumero = this._txtNumero.Text;
            // Stores null when no type is selected. Initialisation then skips restoring it,
            // because of its empty check.
            this._environnement.TypeFacture =(string) this._cbxType.SelectedItem;

            // Any counter changes from sends in this session are saved to disk only here.
            _serialiseHashTable();
        }

        /// <summary>
        /// Reads the login field each time it is called, so the host sees what is currently typed.
        /// </summary>
        public string FactureLogin
        {
            get 
            {
                return this._txtLogCom.Text;
            }
        }

        /// <summary>
        /// Reads the current company identifier text on each call.
        /// </summary>
        public string IdentifSociete
        {
            get
            {
                return this._txtIdeSoc.Text;
            }
        }

        /// <summary>
        /// When auto-increment is checked, replaces the text of the first cbc:ID element in the
        /// body with a generated number and returns the new body. Otherwise the body is returned
        /// unchanged. The body must contain both the opening and closing cbc:ID tags, or Substring
        /// throws.
        /// </summary>
        private string _itereFacture(string fileName, string body)
        {
           string retour =body;
           if (this._chkAutoIncrement.Checked )
           {
                 
              // The offset 8 used below is the length of "<cbc:ID>", so start + 8 is the first
              // character of the number.
              int start = body.IndexOf("<cbc:ID>");
              int end = body.IndexOf("</cbc:ID>");
              string num =body.Substring(start + 8, end - start - 8);



              // A file sent before continues from its stored number, not from the number in the
              // file. For example, a stored "INV-00000006" becomes "INV-00000007".
              if (_tableIteration.ContainsKey(fileName))
              {
                  num = (string)_tableIteration[fileName];
                  // The counter is the text after the last dash. Only that part is incremented,
                  // and it is padded to 8 digits.
                  int lastDashIndex = num.LastIndexOf("-");
                  string occurence = num.Substring(lastDashIndex + 1);
                  int i = 0;
                  try
                  {
                      // Int16.Parse fails on non-digit text and on values above 32767. Either
                      // failure appends "-0001" to the whole number instead.
                      i = Int16.Parse(occurence);
                      i++;
                      num = num.Substring(0, lastDashIndex) + "-" + i.ToString("D" + 8);
                  }
                  catch
                  {
                      num += "-0001";
                  }
                  _tableIteration[fileName] = num;
              }
              else
              {
                  // First send of this file: the number from the file is the starting point, and
                  // the result is stored under the file path.
                  int lastDashIndex = num.LastIndexOf("-");
                  if (lastDashIndex == -1)
                  {
                      // With no dash, "-0001" is appended and the value is stored for the next
                      // send of the same file.
                      num += "-0001";
                      _tableIteration.Add(fileName, num);
                  }
                  else
                  {
                      // For example, "INV-0005" gives an occurrence of "0005", which parses to 5.
                      // The next value is 6, so the number becomes "INV-00000006".
                      string occurence = num.Substring(lastDashIndex + 1);
                     
                      int i = 0;
                        try
                        {
                            i = Int16.Parse(occurence);
                            i++;
                            num = num.Substring(0, lastDashIndex) + "-" + i.ToString("D" + 8);
                        }
                        catch
                        {
                            // For example, "INV-A" cannot be parsed, so it becomes "INV-A-0001".
                            num += "-0001";
                        }
                      _tableIteration.Add(fileName, num);
                  }
              }

              // Keeps everything up to and including "<cbc:ID>", inserts the new number and
              // resumes at "</cbc:ID>", so both tags stay in place.
              retour = body.Substring(0, start + 8) + num + body.Substring(end);
           }

           return retour;
        }

        private void _serialiseHashTable()
        {
          

            // The path depends on the process working directory captured at initialisation, not on the executable location.
            string fileName =_dossierIncrement +"\\incrementFacture.xml";

            using (FileStream filestream =new FileStream(fileName, FileMode.Create))
            {
                // Uses MonDico's own WriteXml, which writes one Item per file path with its last
                // number.
                XmlSerializer serializer = new XmlSerializer(typeof(MonDico));
                serializer.Serialize(filestream, _tableIteration);
                filestream.Close();
            }
        }

        /// <summary>
        /// Replaces _tableIteration with the saved table when the file can be read. Errors are
        /// swallowed, so a missing or corrupt file leaves the empty table created by
        /// Initialisation.
        /// </summary>
        private void _deserialiseHashTable()
        {
            
            // This reads the current directory directly. Within Initialisation that is the same
            // folder stored in _dossierIncrement just before the call.
            string fileName =System.Environment.CurrentDirectory + "\\incrementFacture.xml";
            try
            {
                using (FileStream filestream = new FileStream(fileName, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MonDico));
                    _tableIteration = (MonDico)serializer.Deserialize(filestream);
                    filestream.Close();
                }


            }
            catch
            {
            }
        }






    }

}
