namespace Eai.Shell.Model.Shared {
    using System;
    using Eai.Shell.Kernel;
    using Eai.Shell.Model.Main;

    /// <summary>
    /// Contexte de remoting pour notification e-mail.
    /// </summary>
    /// <remarks>Valdera class name is EaiNotificationEMail</remarks>
    public interface EaiNotificationEMail: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'SBMId' property.
        /// </summary>
        string SBMId { get; set;}

        /// <summary>
        /// Property holder for 'EMail' property.
        /// </summary>
        string EMail { get; set;}

        /// <summary>
        /// Property holder for 'Type' property.
        /// </summary>
        ServiceTypeEnum Type { get; set;}

        /// <summary>
        /// Property holder for 'Persistent' property.
        /// </summary>
        bool Persistent { get; set;}

        /// <summary>
        /// Property holder for 'IdentifiantRattachement' property.
        /// </summary>
        string IdentifiantRattachement { get; set;}
    }
}
