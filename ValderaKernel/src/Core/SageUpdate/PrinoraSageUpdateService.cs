/*
 * Wraps an auto-update client. Settings come from configuration and can be overridden through
 * properties. The first call to Connect, AvailableUpdates or AvailableFeeds checks the update
 * service and wraps each returned update and feed. Each wrapper is stored in a dictionary keyed by
 * the client's own update object, so the client's progress, log and completion events can be
 * turned back into wrappers before the caller's callbacks run. AsyncDownloadUpdates fills a
 * pending list that completion events drain, and the all-downloads callback fires when that list
 * empties. InstallUpdates chains the downloaded files through one hidden cmd process and can then
 * exit the application.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sage.Ssdp.Security.Client;
using System.Diagnostics;
using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Core.SageUpdate
{
  public class PrinoraSageUpdateService
  {
    /// <summary>
    /// Raised once per finished download, whether it succeeded or not, before the check for whether
    /// all downloads are done.
    /// </summary>
    public delegate void DownloadCompletedCallbackDef(int requestId, PrinoraSageUpdateSoftware update, bool success, string message);
    /// <summary>
    /// The cancel flag is passed by reference straight through from the client's event, so a
    /// callback that sets it hands the value back to the client.
    /// </summary>
    public delegate void ProgressUpdatedCallbackDef(int requestId, PrinoraSageUpdateSoftware update, int progress, int bytesReceived, ref bool cancel);
    public delegate void LogMessageCallbackDef(string logMessage);
    /// <summary>
    /// Receives only the downloads whose completion reported success, in the order they completed.
    /// </summary>
    public delegate void AllDownloadsCompletedCallbackDef(PrinoraSageUpdateSoftware[] successfullDownloads);

    #region members
    /// <summary>
    /// These values are read from configuration when the instance is constructed. Because
    /// _initialize returns early once a client exists, changing them after a successful connection
    /// no longer affects that client.
    /// </summary>
    private string                               _productId          = SctConfiguration.GetStringValue(  VallaraConfigurationKeys.SageUpdateProductId,      null );
    private string                               _versionId          = SctConfiguration.GetStringValue(  VallaraConfigurationKeys.SageUpdateVersionId,      null );
    private bool                                 _useProxy           = SctConfiguration.GetBooleanValue( VallaraConfigurationKeys.SageUpdateUseProxy,       true );
    private string                               _downloadFolder     = SctConfiguration.GetStringValue(  VallaraConfigurationKeys.SageUpdateDownloadFolder, null );
    private string                               _serviceURI         = SctConfiguration.GetStringValue(  VallaraConfigurationKeys.SageUpdateServiceURI,      "https://update.example/au/services/UpdateService");
    private AutoUpdateClient                     _updateClient       = null;
    private PrinoraSageUpdateSoftware[]              _availableUpdates   = null;
    /// <summary>
    /// Sent with every update check; it starts at the client's default date unless
    /// FeedsOffsetDateTime is set before connecting.
    /// </summary>
    private System.DateTime                      _feedsOffsetDateTime = AutoUpdateClient.DEFAULT_DATE;
    private PrinoraSageUpdateFeed[]                  _availableFeeds     = null;
    /// <summary>
    /// Filled during _initialize so that the event handlers can map each client update object back
    /// to the wrapper created for it.
    /// </summary>
    private Dictionary<ISoftwareUpdate,PrinoraSageUpdateSoftware> _wrapperByObject = new Dictionary<ISoftwareUpdate,PrinoraSageUpdateSoftware>();
    private DownloadCompletedCallbackDef         _downloadCompletedCallback = null;
    private ProgressUpdatedCallbackDef           _progressUpdatedCallback = null;
    private LogMessageCallbackDef                _logMessageCallback = null;
    private AllDownloadsCompletedCallbackDef     _allDownloadsCompletedCallbackDef = null;

    private List<PrinoraSageUpdateSoftware> _successfullDownloads = new List<PrinoraSageUpdateSoftware>();
    /// <summary>
    /// Downloads started by AsyncDownloadUpdates that have not yet raised a completion event.
    /// </summary>
    private List<PrinoraSageUpdateSoftware> _pendingUpdates = new List<PrinoraSageUpdateSoftware>();
    #endregion

    #region properties
    public System.DateTime FeedsOffsetDateTime
    {
      get { return _feedsOffsetDateTime; }
      set { _feedsOffsetDateTime = value; }
    }

    public string ProductId
    {
      get { return _productId; }
      set { _productId = value; }
    }

    public string VersionId
    {
      get { return _versionId; }
      set { _versionId = value; }
    }

    public bool UseProxy
    {
      get { return _useProxy; }
      set { _useProxy = value; }
    }

    public string DownloadFolder
    {
      get { return _downloadFolder; }
      set { _downloadFolder = value; }
    }

    public string ServiceURI
    {
      get { return _serviceURI; }
      set { _serviceURI = value; }
    }

    /// <summary>
    /// Reading this can trigger the first connection, so it may throw VallaraException when the ids
    /// are missing or the service cannot be reached.
    /// </summary>
    public PrinoraSageUpdateSoftware[] AvailableUpdates
    {
      get
      {
        _initialize();
        return _availableUpdates;
      }
    }

    public PrinoraSageUpdateFeed[] AvailableFeeds
    {
      get
      {
        _initialize();
        return _availableFeeds;
      }
    }

    public DownloadCompletedCallbackDef DownloadCompletedCallback
    {
      get { return _downloadCompletedCallback; }
      set { _downloadCompletedCallback = value; }
    }

    public ProgressUpdatedCallbackDef ProgressUpdatedCallback
    {
      get { return _progressUpdatedCallback; }
      set { _progressUpdatedCallback = value; }
    }

    public LogMessageCallbackDef LogMessageCallback
    {
      get { return _logMessageCallback; }
      set { _logMessageCallback = value; }
    }
    #endregion

    #region methods
    public void Connect()
    {
      _initialize();
    }

    /// <summary>
    /// Downloads every update found by the last check.
    /// </summary>
    public void AsyncDownloadUpdates(AllDownloadsCompletedCallbackDef allDownloadsCompletedCallbackDef)
    {
      AsyncDownloadUpdates(allDownloadsCompletedCallbackDef, _availableUpdates);
    }

    public void AsyncDownloadUpdates(AllDownloadsCompletedCallbackDef allDownloadsCompletedCallbackDef
      , params PrinoraSageUpdateSoftware[] updates )
    {
      // The folder is read on every call, so it can be changed between download batches.
      if (string.IsNullOrEmpty(_downloadFolder) == true) throw new VallaraException("Download folder was not provided !! ");

      _updateClient.DownloadDir = _downloadFolder;

      // Results from an earlier batch are discarded so the all-downloads callback reports only
      // this batch.
      _successfullDownloads.Clear();
      _allDownloadsCompletedCallbackDef = allDownloadsCompletedCallbackDef;

      foreach(PrinoraSageUpdateSoftware su in updates)
      {
        // Each update is added to the pending list before its download starts. This ensures the
        // completion handler finds it there even if the event arrives quickly.
        _pendingUpdates.Add(su);
        _updateClient.DownloadUpdateAsync(su.SoftwareUpdate);
      }
    }

    public void InstallUpdates(bool closeCurrentProcess, params PrinoraSageUpdateSoftware[] updates)
    {
      Thread installer_thread = new Thread(
        delegate()
        {
          // Runs on a separate thread so that the caller can exit without waiting for the command
          // line to be built and started.
          string[] updatesAbsoluteFileNames = new string[updates.Length];
        
          for (int i = 0 ; i < updates.Length ; i++)
          {
            string fileName = updates[i].FileName;
            // If any file name contains a double quote or percent sign, the thread ends without
            // starting any installer.
            if (fileName != null && fileName.IndexOfAny(new char[] { '"', '%' }) >= 0) return;
            updatesAbsoluteFileNames[i] = string.Format("\"{0}\"", fileName);
          }
        
          // For files a.exe and b.exe this gives "a.exe" && "b.exe". With the /c prefix, cmd runs
          // b.exe only if a.exe exits successfully.
          string exe_parameters = string.Join(" && ", updatesAbsoluteFileNames);
        
          exe_parameters = "/c " + exe_parameters;
          
          Process installer_process = new Process();
          installer_process.StartInfo = new ProcessStartInfo("cmd", exe_parameters);
          installer_process.StartInfo.RedirectStandardOutput = false;
          // UseShellExecute must be false for CreateNoWindow to take effect, so the cmd window
          // stays hidden.
          installer_process.StartInfo.UseShellExecute        = false;
          installer_process.StartInfo.CreateNoWindow         = true;
          installer_process.Start();
        }
      );
      installer_thread.Start();
      
      if (closeCurrentProcess)
      {
        // Gives the installer thread a half-second head start before the Windows Forms application
        // is asked to exit.
        Thread.Sleep(500);
        System.Windows.Forms.Application.Exit();
      }
    }
    #endregion
    
    #region Private methods
    /// <summary>
    /// Builds the client once. All connection properties and callbacks should therefore be set
    /// before the first call to Connect or to either Available property.
    /// </summary>
    private void _initialize()
    {
      // A non-null client means an earlier check succeeded, so later calls reuse its cached
      // results.
      if (_updateClient != null) return;

      if (string.IsNullOrEmpty(_productId) == true) throw new VallaraException("ProductId was not provided !! ");
      if (string.IsNullOrEmpty(_versionId) == true) throw new VallaraException("Version was not provided !! ");

      _updateClient = new AutoUpdateClient();
      _updateClient.UseProxy = _useProxy;
      _updateClient.UseDefaultProxy = true; // will use proper proxy
      _updateClient.UseDefaultProxyCredentials = true; 

      _updateClient.ProxyAddress = SctConfiguration.GetStringValue(VallaraConfigurationKeys.SageUpdateProxyAddress, "172.31.44.5:4480");
      _updateClient.ProxyCredentialDomain = SctConfiguration.GetStringValue(VallaraConfigurationKeys.SageUpdateProxyCredentialDomain, "EXAMPLEDOMAIN");
      _updateClient.ProxyCredentialUsername = SctConfiguration.GetStringValue(VallaraConfigurationKeys.SageUpdateProxyCredentialUsername, "proxyuser");
      _updateClient.ProxyCredentialPassword = SctConfiguration.GetStringValue(VallaraConfigurationKeys.SageUpdateProxyCredentialPassword, "PROXY_PASSWORD");

      // An empty or null URI leaves the client's own service address in place.
      if (string.IsNullOrEmpty(_serviceURI) == false ) _updateClient.UpdateServiceUri = _serviceURI;

      // Describes the installed product to the service; the single attribute is sent with it
      // unchanged on every check.
      AppInstall app = new AppInstall()
      {
        ProductId = this.ProductId,
        VersionId = this.VersionId,
        Attributes = new Sage.Ssdp.Security.Client.IAttribute[]
        {
          new Sage.Ssdp.Security.Client.Attribute()
          {
            Key = "SSDPinvoke",
            Value = "manual"
          }
        }
      };

      ICheckForUpdateResponse updatesResponse = null;
      try
      {
        updatesResponse = _updateClient.CheckForUpdatesExWithFeeds(app, _feedsOffsetDateTime);
      }
      catch( Exception ex )
      {
        // The client is reset so the next access retries the whole initialization instead of
        // reusing a client with no results.
        _updateClient = null;
        throw new VallaraException(ex, "Could not connect to AutoUpdate server : " + ex.Message);
      }

      ISoftwareUpdate[] softwaresUpdates = updatesResponse.Updates;

      // An empty array rather than null lets callers iterate the result without a null check.
      if (softwaresUpdates == null || softwaresUpdates.Length == 0 ) _availableUpdates = new PrinoraSageUpdateSoftware[]{};
      else
      {
        _availableUpdates = new PrinoraSageUpdateSoftware[softwaresUpdates.Length];
        for (int i = 0 ; i < softwaresUpdates.Length ; i++)
        {
          _availableUpdates[i] = new PrinoraSageUpdateSoftware( softwaresUpdates[i] );
          _wrapperByObject[ softwaresUpdates[i] ] = _availableUpdates[i];
        }
      }

      IAttribute[] feeds = updatesResponse.Feeds;
      if (feeds == null || feeds.Length == 0 ) _availableFeeds = new PrinoraSageUpdateFeed[]{};
      else
      {
        _availableFeeds = new PrinoraSageUpdateFeed[feeds.Length];
        for (int i = 0 ; i < _availableFeeds.Length ; i++) _availableFeeds[i] = new PrinoraSageUpdateFeed( feeds[i] );
      }
      
      // The handlers are attached only after a successful check. Since a successful check happens
      // at most once per instance, each handler is attached once.
      _updateClient.DownloadCompleted += new Sage.Ssdp.Security.Client.AutoUpdateEvents.DownloadCompletedEventTarget(_updateClient_DownloadCompleted);
      _updateClient.LogMessage        += new Sage.Ssdp.Security.Client.AutoUpdateEvents.LogMessageEventTarget(_updateClient_LogMessage);
      _updateClient.ProgressUpdated   += new Sage.Ssdp.Security.Client.AutoUpdateEvents.ProgressUpdatedEventTarget(_updateClient_ProgressUpdated);
    }

    private bool _checkIfFinished()
    {
      return _pendingUpdates.Count == 0;
    }

    private void _updateClient_ProgressUpdated(int requestId, ISoftwareUpdate update, int progress, int bytesReceived, ref bool cancel)
    {
      if( _progressUpdatedCallback != null )
      {
        // The lookup throws if the client reports an update that was not among those wrapped
        // during _initialize.
        PrinoraSageUpdateSoftware sageUpdate = _wrapperByObject[update];
        _progressUpdatedCallback( requestId, sageUpdate, progress, bytesReceived, ref cancel);
      }
    }

    private void _updateClient_LogMessage(string logMessage)
    {
      if( _logMessageCallback == null ) return;
      _logMessageCallback(logMessage);
    }

    private void _updateClient_DownloadCompleted(int requestId, ISoftwareUpdate update, bool success, string message)
    {
      PrinoraSageUpdateSoftware sageUpdate = _wrapperByObject[update];
      // Removing the entry shrinks the pending count. With three queued downloads, the third
      // completion brings it to zero and triggers the batch callback.
      _pendingUpdates.Remove(sageUpdate);

      if (success)
      {
        _successfullDownloads.Add(sageUpdate);
      }

      // The per-download callback runs before the batch callback, so it sees each result first.
      if( _downloadCompletedCallback != null ) _downloadCompletedCallback( requestId, sageUpdate, success, message );

      if (_checkIfFinished() && _allDownloadsCompletedCallbackDef != null)
      {
        _allDownloadsCompletedCallbackDef(_successfullDownloads.ToArray());
      }
    }
    #endregion
  }
}
