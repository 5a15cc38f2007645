using Valdera.Kernel.Meta;

namespace Eai.Services.BankEbics.Model.Bank
{
    /// <summary>
    /// Process that carries out transmissions for a bank manager.
    /// </summary>
    public interface IBkETransmission : IProcess
    {
        /// <summary>
        /// Gets the Bank instance of this Transmission.
        /// </summary>
        IBkEBankManager Manager
        {
            // Owning manager; IBkEBankManager.Transmission points back.
            get;
        }
    }
}
