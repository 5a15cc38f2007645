namespace Valdaza.Kernel.Core.FileManager
{
    /// <summary>
    /// Represent a CID src entry.
    /// </summary>
    public sealed class CidEntry : FileEntry
    {
        #region main attributes
        /// <summary>
        /// A CID entry has no parent. Every path form is the cid itself, so GetImageInfo always
        /// takes its "cid:" branch only when the cid text contains that marker.
        /// </summary>
        string _cid = null;
        #endregion

        /// <summary>
        /// Builds a new CidEntry for the specified cid.
        /// </summary>
        /// <param name="cid">The cid.</param>
        public CidEntry(string cid)
        {
            _cid = cid;
        }

        /// <summary>
        /// Gets the file name, which is the cid.
        /// </summary>
        public override string FileName
        {
            get { return _cid; }
        }

        #region path implementations

        /// <summary>
        /// Gets the project path without extensions.
        /// </summary>
        /// <value>The project path.</value>
        public override string ProjectPath
        {
            get { return _cid; }
        }

        /// <summary>
        /// Gets the file's URL path.
        /// </summary>
        protected override string UrlPath
        {
            get { return _cid; }
        }

        /// <summary>
        /// Gets the path without extensions.
        /// </summary>
        /// <value>The path.</value>
        public override string LocalPath
        {
            get { return _cid; }
        }

        #endregion
    }
}
