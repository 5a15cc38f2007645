/*
 * Declares the link entry between one BkESession and one BkEServiceBank, exposed as object
 * references alongside the InstanceSession and InstanceService Guids, plus an Indice integer.
 * UpdateSessionService fills the link from a session, a service and an index in one call, and
 * NomService, NomBanque and NomSession are getter-only text values read from it.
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
    public interface BkESessionService : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {
        #region CONSTRUCTOR
        /// <summary>
        /// Returns the link itself, so it can be used directly after being filled.
        /// </summary>
        BkESessionService UpdateSessionService(BkESession session, BkEServiceBank serviceEbics, int indice);
        #endregion CONSTRUCTOR
        #region ACCESSEURS
        System.Guid InstanceService
        {
            get;
            set;
        }

        System.Guid InstanceSession
        {
            get;
            set;
        }
        int Indice
        {
            get;
            set;
        }

        [Browsable(false)]
        BkEServiceBank ServiceBank
        {
            get;
            set;
        }

        [Browsable(false)]
        BkESession Session
        {
            get;
            set;
        }

        string NomService
        {
            get;
        }

        string NomBanque
        {
            get;
        }

        string NomSession
        {
            get;
        }

        System.Guid ClefPrimaire
        {
            get;
        }
        #endregion ACCESSEURS
    }
}
