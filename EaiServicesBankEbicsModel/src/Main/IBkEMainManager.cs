using Sage.Common.Tools.Services;
using Eai.Services.BankEbics.Model.Bank;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Main;

namespace Eai.Services.BankEbics.Model.Main
{
    /// <summary>
    /// IBkEMainManager.
    /// Contrat implemente par BkEMainManager.
    /// Contrat exposant les managers d'instances de ce package et services diffusees sur les ServiceContainer.
    /// </summary>
    public interface IBkEMainManager : VallaraMainManager, ISctServiceContainerProvider
    {
        #region Accesseurs
        /// <summary>
        /// Retourne l'instance de IBkEBankManager.
        /// </summary>
        IBkEBankManager BankManager
        {
            // Entry point to the bank manager; IBkEBankManager.MainManager points back.
            get;
        }
        /// <summary>
        /// Gets the EaiMainManager that holds this BkEMainManager.
        /// </summary>
        IEaiMainManager EaiMainManager
        {
            // Parent manager that holds this one, one level above it.
            get;
        }
        #endregion
    }
}
