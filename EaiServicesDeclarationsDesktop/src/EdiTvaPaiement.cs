/*
 * Holds the payment details of a VAT declaration as plain settable properties: a payment mode, the
 * parts of a bank account identifier, a transfer count and an amount. IsValidRibCode checks the
 * domestic account parts. Every string starts as "" rather than null, so a new instance fails that
 * check until the bank, branch, account and key are filled in.
 */
using System;
using Valdera.Kernel.Core;

namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaPaiement
    {
        EdiTvaModePaiement mModePaiement;
        string mRibBanque;
        string mRibGuichet;
        string mRibCompte;
        string mRibCle;
        string mRibIban;
        string mRibCodeBic;
        int mNbVirements;
        double mMontant;

        /// <summary>
        /// The mode starts at EdiTvaModePaiement.Aucun, and the transfer count and amount start at
        /// zero.
        /// </summary>
        public EdiTvaPaiement()
        {
            this.mModePaiement = EdiTvaModePaiement.Aucun;
            this.mRibBanque = "";
            this.mRibGuichet = "";
            this.mRibCompte = "";
            this.mRibCle = "";
            this.mNbVirements = 0;
            this.mMontant = 0;
            this.mRibIban = "";
            this.mRibCodeBic = "";
        }

        public EdiTvaModePaiement ModePaiement
        {
            set
            {
                this.mModePaiement = value;
            }
            get
            {
                return this.mModePaiement;
            }
        }

        public string RibBanque
        {
            set
            {
                this.mRibBanque = value;
            }
            get
            {
                return this.mRibBanque;
            }
        }

        public string RibGuichet
        {
            set
            {
                this.mRibGuichet = value;
            }
            get
            {
                return this.mRibGuichet;
            }
        }

        public string RibCompte
        {
            set
            {
                this.mRibCompte = value;
            }
            get
            {
                return this.mRibCompte;
            }
        }

        public string RibCle
        {
            set
            {
                this.mRibCle = value;
            }
            get
            {
                return this.mRibCle;
            }
        }

        public int NbVirements
        {
            set
            {
                this.mNbVirements = value;
            }
            get
            {
                return this.mNbVirements;
            }
        }

        public double Montant
        {
            set
            {
                this.mMontant = value;
            }
            get
            {
                return this.mMontant;
            }
        }

        public string RibIban
        {
            set
            {
                this.mRibIban = value;
            }
            get
            {
                return this.mRibIban;
            }
        }

        public string RibCodeBic
        {
            set
            {
                this.mRibCodeBic = value;
            }
            get
            {
                return this.mRibCodeBic;
            }
        }
#region Méthodes internes
        /// <summary>
        /// Returns true only when bank, branch, account and key are all non-empty, fit their
        /// lengths once zero-padded, and pass VallaraString.VerifyFrenchRIB. IBAN and BIC take no
        /// part in the check. It works on local copies, so the stored values keep their unpadded
        /// form.
        /// </summary>
        internal Boolean IsValidRibCode()
        {
            string banque = this.mRibBanque;
            string guichet = this.mRibGuichet;
            string compte = this.mRibCompte;
            string cle = this.mRibCle;

            //on complète pour bien avoir le nombre de caractères
            if (String.IsNullOrEmpty(banque))
                return false;

            // PadLeft only lengthens a string, so "123" becomes "00123" while a six-character
            // value stays six characters and fails the length test. The empty check above must
            // come first because PadLeft on null would throw.
            banque = banque.PadLeft(5,'0');
            if (banque.Length != 5 || !VallaraString.IsDigitsOnly(banque))
                return false;

            if (String.IsNullOrEmpty(guichet))
                return false;

            guichet = guichet.PadLeft(5, '0');
            if (guichet.Length != 5 || !VallaraString.IsDigitsOnly(guichet))
                return false;

            if (String.IsNullOrEmpty(compte))
                return false;

            // The account number is checked for length only here, not for digits.
            compte = compte.PadLeft(11, '0');
            if (compte.Length != 11)
                return false;

            if (String.IsNullOrEmpty(cle))
                return false;

            cle = cle.PadLeft(2, '0');
            if (cle.Length != 2 || !VallaraString.IsDigitsOnly(cle))
                return false;

            // Receives the padded parts, for example "00123" rather than "123".
            if (!VallaraString.VerifyFrenchRIB(banque, guichet, compte, cle))
                return false;

            return true;
        }
#endregion
    }
}
