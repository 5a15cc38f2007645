namespace Eai.Shell.Model.Shared
{
    #region Usings
    using System;
    using System.Collections.ObjectModel;
    #endregion

    /// <summary>
    /// EaiCertificatValueCollection
    /// </summary>
    [Serializable]
    public class EaiCertificatValueValueCollection : Collection<IEaiCertificatValue>
    {
        #region Constructor
        /// <summary>
        /// EaiCertificatValueCollection Constructor
        /// </summary>
        public EaiCertificatValueValueCollection()
        {
        }
        #endregion
    }
}
