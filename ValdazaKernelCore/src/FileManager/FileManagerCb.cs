namespace Valdaza.Kernel.Core.FileManager {
    using Valdaza.Kernel.Core.Server;
    using Sage.Shared.Core;
	
	/// <summary>
	/// Summary description for FileManager.
	/// </summary>
    public interface FileManagerCb
    {
        void AddFile(FileEntry file);
        void RemoveFile(FileEntry file);

        void ModFile(FileEntry file);
        void RefreshProjectTree(bool hasValdazaChange);
    }

    /// <summary>
    /// Unused2 keeps slot 2 and its stored string so that rows already saved still convert. Its
    /// value must not be reused.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaMappingMode : byte // ValdazaMappingModeDomain
    {
        /// <summary>
        /// If empty string -> Default
        /// </summary>
        [EnumMemberSqlValue("None")]
        None = 1,

        /// <summary>
        /// This is DeferredUpdate, used with handlers, this use unloaded flyweight container that can be updated when file date is changed.
        /// </summary>
        [EnumMemberSqlValue("Unused_2")]
        Unused2 = 2,

        /// <summary>
        /// Load at StartSite. Not compatible with .NET
        /// </summary>
        [EnumMemberSqlValue("SyncOnStart")]
        SyncOnStart = 3,

        /// <summary>
        /// First time has to be initialized into DB, then DB is used
        /// </summary>
        [EnumMemberSqlValue("MapToHandler")]
        MapToHandler = 4,

        /// <summary>
        /// Now build in .net, but a priori no change possible
        /// </summary>
        [EnumMemberSqlValue("EmbeddedResource")]
        EmbeddedResource = 5,
    }
}
