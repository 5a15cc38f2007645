/*
 * Defines notification-server kinds, and operations to start, stop or query each kind.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
    public enum TypeNotificationServerBkE
    {
        /// <summary>
        /// Numbering starts at 1, so service is 2, journal is 3, and a default zero matches no
        /// kind.
        /// </summary>
        banque = 1,
        service,
        journal
    }
    public interface IBkENotificationServerObject
    {
        void StartNotificationServer(TypeNotificationServerBkE type);
        void StopNotificationServer(TypeNotificationServerBkE type);
        bool GetNotificationServer(TypeNotificationServerBkE type);
    }
}
