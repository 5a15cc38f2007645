/*
 * Declares a stored signature record holding the signature file, type, user id, serial number,
 * issuer, checksum and whether a real certificate was used. It is tied to a transfer by a nullable
 * id and to a BkESignataire and a BkEHistoriqueConnexion by reference.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using System.ComponentModel;
using Eai.Services.BankEbics.Model.Main;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;

namespace Eai.Services.BankEbics.Model.Bank
{
    public interface BkESignature : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {

        #region ACCESSEURS

        /// <summary>
        /// Nullable, so a signature may exist without a transfer id.
        /// </summary>
        System.Guid? IdentifiantTransfert
        {
            get;
            set;
        }


        string FileSignature
        {
            get;
            set;
        }

        string Type
        {
            get;
            set;
        }
        string UserID
        {
            get;
            set;
        }

        string SerialNumber
        {
            get;
            set;
        }

        string Issuer
        {
            get;
            set;
        }
        bool IsSignWithRealCertificat
        {
            get;
            set;
        }
        string Checksum
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable id kept next to the Signataire reference, so a signature can carry no signatory
        /// id.
        /// </summary>
        System.Guid? IdSignataire
        {
            get;
            set;
        }

        [Browsable(false)]
        BkESignataire Signataire
        {
            get;
            set;
        }

        [Browsable(false)]
        BkEHistoriqueConnexion HistoriqueConnexion
        {
            get;
            set;
        }

        System.Guid ClefPrimaire
        {
            get;
        }

        #endregion ACCESSEURS
    }
}
