using System;
using Sage.Ssdp.Security.Client;

namespace Valdera.Kernel.Core.SageUpdate
{
    ///<summary>
    /// Wrapper for SoftwareUpdate
    ///</summary> 
    public class PrinoraSageUpdateSoftware
    {
        #region private fields

        /// <summary>
        /// Every property except FileName reads through to this instance on each access, so values
        /// follow its current state.
        /// </summary>
        private ISoftwareUpdate _softwareUpdate;
        private string _fileName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The wrapped update is dereferenced here, so passing null throws at construction rather
        /// than on the first property read.
        /// </summary>
        internal PrinoraSageUpdateSoftware(ISoftwareUpdate softwareUpdate)
        {
            _softwareUpdate = softwareUpdate;
            // FileName is copied once, so later changes on the wrapped update are not seen here.
            FileName = softwareUpdate.FileName;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gives code within this assembly access to the wrapped instance.
        /// </summary>
        internal ISoftwareUpdate SoftwareUpdate
        {
            get { return (_softwareUpdate); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The name of the deployment bundle.
        /// </summary>
        public String BundleName
        {
            get { return (_softwareUpdate.BundleName); }
        }

        /// <summary>
        /// [ISoftwareUpdate] A detailed description of the update.
        /// </summary>
        public String Description
        {
            get { return (_softwareUpdate.Description); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The complete length of the update, in bytes.
        /// </summary>
        public Int64 FileLength
        {
            get { return (_softwareUpdate.FileLength); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The update file name, without any path information.
        /// </summary>
        public String FileName
        {
            get => _fileName;
            // Setting this changes only the wrapper; the wrapped update keeps its own file name.
            set => _fileName = value;
        }

        /// <summary>
        /// [ISoftwareUpdate] A user-friendly name for the update.
        /// </summary>
        public String FriendlyName
        {
            get { return (_softwareUpdate.FriendlyName); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The MIME type of the update.
        /// </summary>
        public String MimeType
        {
            get { return (_softwareUpdate.MimeType); }
        }
        
        /// <summary>
        /// [ISoftwareUpdate] The product ID of the corporation, required to distribute the update.
        /// </summary>
        public String ProductId
        {
            get { return (_softwareUpdate.ProductId); }
        }

        /// <summary>
        /// [ISoftwareUpdate] A unique identifier for the update.
        /// </summary>
        public String UpdateId
        {
            get { return (_softwareUpdate.UpdateId); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The update type ID.
        /// </summary>
        public String UpdateTypeId
        {
            get { return (_softwareUpdate.UpdateTypeId); }
        }

        /// <summary>
        /// [ISoftwareUpdate] The release version.
        /// </summary>
        public String VersionId
        {
            get { return (_softwareUpdate.VersionId); }
        }

        #endregion

    }
}
