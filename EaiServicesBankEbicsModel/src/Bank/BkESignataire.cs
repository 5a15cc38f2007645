/*
 * Declares a signatory carrying certificate details (label, serial number, user, issuer, expiry
 * and CertificatA005File) and its links to EBICS banks, service banks and signature rules. Bank
 * links are created with AddBankEbics and found by source bank id with GetFromLinkBanks, while
 * AddServiceBank returns a signature rule. The related objects are exposed as getter-only lists
 * hidden from property browsing.
 */
using System;
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Eai.Services.BankEbics.Model.Main;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;


namespace Eai.Services.BankEbics.Model.Bank
{
    public interface BkESignataire : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {
        #region ACCESSEURS
        string Label
        {
            get;
            set;
        }
        string SerialNumberCert
        {
            get;
            set;
        }
        bool IsRealCertificat
        {
            get;
            set;
        }
        string Utilisateur
        {
            get;
            set;
        }
        Valdera.Kernel.DateTime.VallaraTimestamp DateExpiration
        {
            get;
            set;
        }
        string OrganismeCertificateur
        {
            get;
            set;
        }
        string CertificatA005File
        {
            get;
            set;
        }

        BkEBankEbicsToSignataireLink AddBankEbics(BkEBankEbics bankEbics);

        BkEBankEbicsToSignataireLink GetFromLinkBanks(System.Guid sourceBankEbicsInstanceId);

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkEBankEbics> BankEbics
        {
            get;
        }

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkEBankEbicsToSignataireLink> LinkBanks
        {
            get;
        }

        /// <summary>
        /// Takes the expiry as a string although DateExpiration is a VallaraTimestamp, so callers
        /// pass text, not a timestamp.
        /// </summary>
        void ModifyCertificat(string CN, string SN, string Expir, string Authorite, string certificatA005File);

        /// <summary>
        /// Both ids are non-nullable here, unlike BkEServiceBank.GetFromReglesDeSignature, where
        /// the second signatory id may be null.
        /// </summary>
        BkERegleDeSignature GetFromReglesDeSignature(System.Guid idSignataire1, System.Guid idService);

        System.Guid ClefPrimaire
        {
            get;
        }
        #endregion ACCESSEURS
        #region METHODS
        BkERegleDeSignature AddServiceBank(BkEServiceBank serviceBank);

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkEServiceBank> ServiceBank
        {
            get;
        }
        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkERegleDeSignature> ReglesDeSignature
        {
            get;
        }
        #endregion METHODS

    }
}
