namespace Eai.Shell.Model.Shared {
    using Sage.Shared.Core;

    /// <summary>
    /// Niveau de la sévérité d'un message d'alerte.
    /// </summary>
    /// <remarks>Valdera class name is EaiEventLog.Severity</remarks>
    [EnumSqlType(typeof(long), ResourceManagerHolder = typeof(EaiSharedBaseStrings))]
    [EnumOrderedMembers(true)]
    public enum EaiEventLogSeverityEnum : long {
        /// <summary>
        /// message d'information
        /// </summary>
        /// <remarks>Member label is 'Information'</remarks>
        [EnumMemberPosition(0)]
        Information = 1,
        /// <summary>
        /// message de warning
        /// </summary>
        /// <remarks>Member label is 'Warning'</remarks>
        [EnumMemberPosition(1)]
        Warning = 2,
        /// <summary>
        /// message d'erreur
        /// </summary>
        /// <remarks>Member label is 'Error'</remarks>
        [EnumMemberPosition(2)]
        Error = 3,
        /// <summary>
        /// message d'information archive
        /// </summary>
        /// <remarks>Member label is 'ArchiveInformation'</remarks>
        [EnumMemberPosition(3)]
        ArchiveInformation = 17,
        /// <summary>
        /// message d'avertissement archive
        /// </summary>
        /// <remarks>Member label is 'ArchiveWarning'</remarks>
        [EnumMemberPosition(4)]
        ArchiveWarning = 18,
        /// <summary>
        /// message d'erreur archive
        /// </summary>
        /// <remarks>Member label is 'ArchiveError'</remarks>
        [EnumMemberPosition(5)]
        ArchiveError = 19,
        /// <summary>
        /// Valeur manquante
        /// </summary>
        /// <remarks>Member label is 'None'</remarks>
        [EnumMemberPosition(6)]
        None = 0,
        /// <summary>
        /// message d'information commerce
        /// </summary>
        /// <remarks>Member label is 'CommerceInformation'</remarks>
        [EnumMemberPosition(7)]
        CommerceInformation = 20,
        /// <summary>
        /// message d'avertissement commerce
        /// </summary>
        /// <remarks>Member label is 'CommerceWarning'</remarks>
        [EnumMemberPosition(8)]
        CommerceWarning = 21,
        /// <summary>
        /// messge d'erreur commerce
        /// </summary>
        /// <remarks>Member label is 'CommerceError'</remarks>
        [EnumMemberPosition(9)]
        CommerceError = 22
    }
}
