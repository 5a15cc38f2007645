/*
 * Declares a named session with a retry count and start and end times, linked to bank services
 * through a getter-only list of BkESessionService entries that GetFromSessionService searches by
 * Guid.
 */
using System;
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Eai.Services.BankEbics.Model.Main;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;
using Valdera.Kernel.DateTime;

namespace Eai.Services.BankEbics.Model.Bank
{
    public interface BkESession : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {
        #region CONSTRUCTOR
        /// <summary>
        /// Sets the name, repetition count and both times in one call and returns the session for
        /// further use.
        /// </summary>
        BkESession UpdateSession(string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin);
        #endregion CONSTRUCTOR
        #region ACCESSEURS

        string NomSession
        {
            get;
            set;
        }
        int NbTentative
        {
            get;
            set;
        }
        VallaraTime HeureDeb
        {
            get;
            set;
        }
        VallaraTime HeureFin
        {
            get;
            set;
        }

        BkESessionService GetFromSessionService(System.Guid instanceSession);

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkESessionService> SessionService
        {
            get;
        }
        
        /// <summary>
        /// Read-only Guid, so the key cannot be changed through this interface.
        /// </summary>
        System.Guid ClefPrimaire
        {
            get;
        }
        #endregion ACCESSEURS
    }
}
