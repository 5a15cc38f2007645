/*
 * Collects plugin messages in three separate lists: errors, info and enum errors. The constructor
 * creates each list empty, and each Add method appends to its own list. The getters return the
 * live lists, so callers see every message added and can also change the lists.
 */
using System.Collections;

using Eai.Shell.Plugins;

namespace Eai.Services.Facturage.AnalyseInvoiceAll
{
    public class PluginInvoiceResult : EaiPluginsExtension, IPluginInvoiceResult
    {
        private ArrayList _logError;
        private ArrayList _logInfo;
        private ArrayList _logEnumError;
       
        #region Constructors

        public PluginInvoiceResult(EaiPluginsLoader loader) : base(loader)
        {
            this._logError = new ArrayList();
            this._logInfo = new ArrayList();
            this._logEnumError = new ArrayList();
        }
        #endregion

      
        #region Logger

        public ArrayList LogError
        {
            get { return _logError; }
        }

        public ArrayList LogInfo
        {
            get { return _logInfo; }
        }


        public ArrayList LogEnumError
        {
            get { return _logEnumError; }
        }

        /// <summary>
        /// Messages keep their insertion order, and duplicates and null labels are stored as given.
        /// </summary>
        public void AddLogError(string label)
        {
            _logError.Add(label);
        }

        public void AddLogInfo(string label)
        {
            _logInfo.Add(label);
        }

        public void AddLogEnumError(string label)
        {
            _logEnumError.Add(label);
        }

        #endregion

    }
}
