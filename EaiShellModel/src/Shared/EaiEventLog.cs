namespace Eai.Shell.Model.Shared {
    using System;
    using Eai.Shell.Model.Main;
    using Valdera.Kernel.DateTime;

    /// <summary>
    /// Contexte de remoting pour event log
    /// </summary>
    /// <remarks>Valdera class name is EaiEventLog</remarks>
    public interface EaiEventLog: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'SBMId' property.
        /// </summary>
        string SBMId { get; set;}

        /// <summary>
        /// Property holder for 'Severity' property.
        /// </summary>
        EaiEventLogSeverityEnum Severity { get; set;}

        /// <summary>
        /// Property holder for 'CodeEvent' property.
        /// </summary>
        string CodeEvent { get; set;}

        /// <summary>
        /// Property holder for 'ItemIdentification' property.
        /// </summary>
        string ItemIdentification { get; set;}

        /// <summary>
        /// Property holder for 'Service' property.
        /// </summary>
        string Service { get; set;}

        /// <summary>
        /// Property holder for 'Description' property.
        /// </summary>
        string Description { get; set;}

        /// <summary>
        /// Property holder for 'CreationDate' property.
        /// </summary>
        VallaraDate CreationDate { get; set;}

        /// <summary>
        /// Property holder for 'CreationTime' property.
        /// </summary>
        VallaraTime CreationTime { get; set;}

        /// <summary>
        /// Property holder for 'IsArchive' property.
        /// </summary>
        bool IsArchive { get; set;}

        /// <summary>
        /// Property holder for 'SaveFolder' property.
        /// </summary>
        string SaveFolder { get; set;}

        /// <summary>
        /// Property DateTime accesseur sur DateTime issu de Date et Time.
        /// </summary>
        System.DateTime CreationDateTime { get; }
    }
}
