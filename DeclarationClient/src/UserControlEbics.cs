/*
 * Sends EBICS requests through a `WelviRixWrapper` COM wrapper, choosing the request from the
 * selected radio button. `Initialisation` must run before the send button is used, because every
 * action reads product identity and portal credentials from the stored form. Each action creates a
 * new wrapper, connects it, copies that identity onto it, sets its own properties and makes one
 * call. The bank order path then connects a second wrapper to read the history for the returned id
 * and shows one message per entry.
 */
using System;
using System.Windows.Forms;
using Eai.Sage.Wrapper.Command;


namespace DeclarationClient
{
    public partial class UserControlEbics : UserControl
    {
        /// <summary>
        /// Set only by `Initialisation`; both fields stay null until then, and each action
        /// dereferences `_form`.
        /// </summary>
        private EnvironnementConstantes _environnement;
        private DeclarationClientForm _form;


        public UserControlEbics()
        {
            InitializeComponent();
            
        }

        public void Initialisation(EnvironnementConstantes envi,DeclarationClientForm form)
        {
            this._environnement = envi;
            this._form = form;
        }

        #region Procedure Evennementielle

        /// <summary>
        /// The options are tested in order: bank definition, then bank order, each returning early.
        /// Only the payroll option gets a configured file dialog and uses the chosen file.
        /// </summary>
        private void _btnSend_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (_radioBanque.Checked)
            {
                this._defineBank();
                return;
            }

            if (this._radioButtonBankOrder.Checked)
            {
                this._defineBankOrder();
                return;
            }
            
            if (this.radioButtonOrderPaie.Checked)
            {
                openFileDialog.Filter = "Fichier (*.*)|*.*";
                openFileDialog.Title = "Sélectionnez le fichier";
                openFileDialog.Multiselect = false;
            }

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (radioButtonOrderPaie.Checked)
                {
                    // `Multiselect` is false and `ShowDialog` returned OK, so `FileNames` holds
                    // exactly the one selected path.
                    string source = openFileDialog.FileNames[0];
                    this._defineBankOrderPaie(source);
                }
            }


        }

        #endregion

        #region Implémentation

        /// <summary>
        /// If `ConnectCOMObjectEbics` returns false, nothing else runs and no message is shown.
        /// Otherwise a new bank info object gets a fixed name, code and BIC before `WizardBank` is
        /// called.
        /// </summary>
        private void _defineBank()
        {
            WelviRixWrapper direct = new WelviRixWrapper();
            if (direct.ConnectCOMObjectEbics())
            {
                direct.AIProductId = _form.AIProductId;
                direct.AIProductVersion = _form.AIProductVersion;
                direct.AIName = _form.AIName;
                direct.AISerialNumber = _form.AISerialNumber;
                direct.PIPortalName = "SageFrance";

                direct.PIEmail = _form.PIEmail;
                direct.PILogin = _form.PILogin;
                direct.PIPassword = _form.PIPassword;
                direct.PIPortalName = "SageFrance";
                direct.EbicsDefineBank = direct.CreateBankEbicsInfo();              
                direct.BEINomBanque = "BL Bank";
                direct.BEICodeBanque = "1";
                direct.BEICodeBic = "EBIXQUAL";
                direct.WizardBank();
            }
        }

        private void _defineBankOrder()
        {
            WelviRixWrapper direct = new WelviRixWrapper();
            // Starting from the empty-Guid string means a failed connection leaves `result` equal
            // to it, so the history lookup below is skipped.
            object result = Guid.Empty.ToString();
            if (direct.ConnectCOMObjectEbics())
            {
                direct.AIProductId = _form.AIProductId;
                direct.AIProductVersion = _form.AIProductVersion;
                direct.AIName = _form.AIName;
                direct.AISerialNumber = _form.AISerialNumber;
                direct.PIPortalName = "SageFrance";
                direct.PIEmail = _form.PIEmail;
                direct.PILogin = _form.PILogin;
                direct.PIPassword = _form.PIPassword;
                
                // The order type comes from `GetValueEnumEbics`, given the named enum type and the
                // form's `Siret` value. The form's `Societe` becomes the order parameter.
                direct.EOOrderType = direct.GetValueEnumEbics("Eai.Services.BankEbics.Protocol.BkEBankEbicsOrderType", _form.Siret);
                direct.EOParameter = _form.Societe;
                result = direct.ExecuteTransfert(direct.EbicsOrder);
            }
            // The string compare only matches the empty Guid text. Any other transfer result
            // starts a separate, freshly connected wrapper for the history.
            if (!Equals(result, Guid.Empty.ToString()))
            {
                WelviRixWrapper histo = new WelviRixWrapper();
                if (histo.ConnectCOMObjectEbics())
                {
                    histo.AIProductId = _form.AIProductId;
                    histo.AIProductVersion = _form.AIProductVersion;
                    histo.AIName = _form.AIName;
                    histo.AISerialNumber = _form.AISerialNumber;
                    histo.PIPortalName = "SageFrance";

                    histo.PIEmail = _form.PIEmail;
                    histo.PILogin = _form.PILogin;
                    histo.PIPassword = _form.PIPassword;

                    histo.EbicsHistoriquesInfo = histo.GetHistoriquesInfo(result);
                    // The null checks guard both the info object and its list. Assigning each
                    // entry to `EbicsHistoriqueInfo` makes `HINomBanque` read that entry, giving
                    // one message box per entry.
                    if (histo.EbicsHistoriquesInfo != null && histo.HISListHistorique != null)
                    {
                        foreach (object historique in histo.HISListHistorique)
                        {
                            histo.EbicsHistoriqueInfo = historique;
                            MessageBox.Show("HistoriqueInfo" + histo.HINomBanque);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The BIC comes from `Siret`, the service type from `Societe`, the comment from the form's
        /// window text, and the file path from the dialog. The value returned by
        /// `ExecuteTransfertPaie` is not used.
        /// </summary>
        private void _defineBankOrderPaie(string paie)
        {
            WelviRixWrapper direct = new WelviRixWrapper();
            if (direct.ConnectCOMObjectEbics())
            {
                direct.AIProductId = _form.AIProductId;
                direct.AIProductVersion = _form.AIProductVersion;
                direct.AIName = _form.AIName;
                direct.AISerialNumber = _form.AISerialNumber;
                direct.PIPortalName = "SageFrance";

                direct.PIEmail = _form.PIEmail;
                direct.PILogin = _form.PILogin;
                direct.PIPassword = _form.PIPassword;

                direct.OTPCodeBic = _form.Siret;
                direct.OTPServiceType = _form.Societe;
                direct.OTPComment = _form.Text;
                direct.OTPFileName = paie;
                direct.ExecuteTransfertPaie(direct.EbicsOrderPaye);
                
             }
        }
        #endregion


    }
}
