/*
 * Hosts the WebBrowser ActiveX control inside a WinForms user control and registers itself as that
 * control's OLE client site, so MSHTML calls back into this class for UI handling, services,
 * keyboard, drag and drop, and URL security decisions. LoadFromString, LoadEmptyDocument and
 * LoadURL each clear _htmDocument2, may show the wait control, start a load and then poll. When
 * the browser raises DocumentComplete, _etablishContext stores the document, hides the wait
 * control and hooks browser events; in edit mode it also hooks document events and turns on MSHTML
 * editing commands. Most public methods depend on _htmDocument2 being set first and either do
 * nothing or fail without it. Host callbacks report their decision to MSHTML by throwing
 * COMException carrying an HRESULT such as S_OK, S_FALSE or INET_E_DEFAULT_ACTION.
 */
namespace Valdera.Desktop.Web
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  using System.Threading;
  using System.Drawing;
  using System.Windows.Forms;
  using Microsoft.Win32;
  
  using AxSHDocVw;

  using mshtml;

  using Valdera.Desktop.Forms;
  using Valdera.Kernel.Core;
  using Valdera.Kernel.Util;

  using AcroPDFLib;

  /// <summary>
  /// Wrapper around IE browser
  /// The component implements the IE's internal entities so that you can
  /// host MSHTML (using the WebBrowser OCX), allowing it to host the document
  /// in either view-mode or HTMLEdit mode (designmode property set to true).
  /// </summary>
  public class VallaraHtmlComponent : System.Windows.Forms.UserControl, 
                                  MsHtmlInterop.IOleClientSite,
                                  MsHtmlInterop.IOleDocumentSite,
                                  MsHtmlInterop.IDocHostUIHandler, IBrowserHost,
                                  IWebBrowserEvents,
                                  OleLink.IServiceProvider,
                                  IHtmlDocumentEvents2,
                                  IHTMLEditHost, IHTMLEditDesigner,
                                  MsHtmlInterop.IDocHostShowUI, MsHtmlInterop.IDropTarget, MsHtmlInterop.IInternetSecurityManager

  {

    /// <summary>
    /// Builds a throwaway instance so that the control, its ActiveX host and the interop assemblies
    /// get loaded. A new instance has no document yet, so the Set2DPosition call returns inside
    /// _execMSHTMLCmd without sending anything.
    /// </summary>
    public static void EnsureDllLoad()
    {
      VallaraHtmlComponent lComponent = new VallaraHtmlComponent();
      lComponent.Set2DPosition(true);
    }

    #region Publics
    /// <summary>
    /// Feature ids passed to CoInternetSetFeatureEnabled; in this class only
    /// FEATURE_PROTOCOL_LOCKDOWN is passed, from _setFeatureEnabled.
    /// </summary>
    public enum INTERNETFEATURELIST 
    {
      FEATURE_OBJECT_CACHING = 0,
      FEATURE_ZONE_ELEVATION = 1,
      FEATURE_MIME_HANDLING = 2,
      FEATURE_MIME_SNIFFING = 3,
      FEATURE_WINDOW_RESTRICTIONS = 4,
      FEATURE_WEBOC_POPUPMANAGEMENT = 5,
      FEATURE_BEHAVIORS = 6,
      FEATURE_DISABLE_MK_PROTOCOL = 7,
      FEATURE_LOCALMACHINE_LOCKDOWN = 8,
      FEATURE_SECURITYBAND = 9,
      FEATURE_RESTRICT_ACTIVEXINSTALL = 10,
      FEATURE_VALIDATE_NAVIGATE_URL = 11,
      FEATURE_RESTRICT_FILEDOWNLOAD = 12,
      FEATURE_ADDON_MANAGEMENT = 13,
      FEATURE_PROTOCOL_LOCKDOWN = 14,
      FEATURE_HTTP_USERNAME_PASSWORD_DISABLE = 15,
      FEATURE_SAFE_BINDTOOBJECT = 16,
      FEATURE_UNC_SAVEDFILECHECK = 17,
      FEATURE_GET_URL_DOM_FILEPATH_UNENCODED = 18,
      FEATURE_ENTRY_COUNT = 19
    }

    /// <summary>
    /// PreserveSig=false turns a failing HRESULT into an exception. With fDeleteOnRelease set to
    /// true, the stream owns the HGlobal and frees it when the stream is released.
    /// </summary>
    [ DllImport("ole32.dll", PreserveSig=false) ]
    public static extern void CreateStreamOnHGlobal(System.IntPtr hGlobal, bool fDeleteOnRelease, 
                          out System.Runtime.InteropServices.UCOMIStream pStream);
    /// <summary>
    /// Returns the HRESULT directly; _setFeatureEnabled treats any nonzero value as failure.
    /// </summary>
    [DllImport("urlmon.DLL")]
    public static extern int CoInternetSetFeatureEnabled(INTERNETFEATURELIST featureEntry, int dwFlags, bool fEnable);

    [DllImport("urlmon.DLL")]
    public static extern int CoInternetIsFeatureEnabled(INTERNETFEATURELIST featureEntry, int dwFlags);

    private const uint URLZONE_LOCAL_MACHINE = 0;
    private const uint URLZONE_INTRANET = 1;
    private const uint URLZONE_TRUSTED = 2;
    private const uint URLZONE_INTERNET = 3;
    private const uint URLZONE_UNTRUSTED = 4;

    private const uint URLZONE_ESC_FLAG = 0x100;
    #endregion

    #region Privates
    private Guid _IID_TopLevelBrowser = new Guid("4C96BE40-915C-11CF-99D3-00AA004AE837");
    private Guid _IID_WebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
    /// <summary>
    /// QueryService compares this value against both the service id and the interface id before it
    /// hands out this object's IInternetSecurityManager implementation.
    /// </summary>
    private Guid _IID_SecurityManager = new Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b");
    private Guid _CLSID_SecurityManager = new Guid("7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4");

    // MSHTML command ids
    private const int IDM_EMPTYGLYPHTABLE = 2336;
    /// <summary>
    /// Command ids sent in the MSHTML command group through _execMSHTMLCmd by the Set… wrappers.
    /// </summary>
    private const int IDM_MULTIPLESELECTION = 2393;
    private const int IDM_2D_POSITION = 2394;
    private const int IDM_LIVERESIZE = 2398;
    private const int IDM_ATOMICSELECTION = 2399;
    private const int IDM_DISABLEEDITFOCUS_UI = 2404;
    private const int IDM_RESPECTVISIBILITY_INDESIGN = 2405;
    private const int IDM_OVERRIDE_CURSOR = 2420;

    // HRESULT values
    private const int S_OK = 0;
    /// <summary>
    /// Thrown as a COMException error code so that the callback returns S_FALSE, which tells MSHTML
    /// to go on with its default handling.
    /// </summary>
    private const int S_FALSE = 1;
    /// <summary>
    /// Thrown by the security manager methods so that URLMon falls back to its default zone and
    /// policy logic.
    /// </summary>
    private const int INET_E_DEFAULT_ACTION = unchecked((int)0x800C0011);

    // virtual keys
    private const uint VK_MENU = 18;
    /// <summary>
    /// Compared with lpMsg.wParam in TranslateAccelerator: Alt, the F key and F5.
    /// </summary>
    private const uint VK_F = 70;
    private const uint VK_F5 = 116;

    #region Variables Privates
    /// <summary>
    /// Null whenever the browser event sink is not advised; _disconnectFromWebBrowser relies on
    /// this to skip work.
    /// </summary>
    private AxHost.ConnectionPointCookie _browserCookie;
    /// <summary>
    /// Used together with _documentCp, which is non-null only while this object is advised on the
    /// document; the cookie is what Unadvise needs.
    /// </summary>
    private int _documentCookie;
    private System.Runtime.InteropServices.UCOMIConnectionPoint _documentCp;
    /// <summary>
    /// Set only by _etablishContext on DocumentComplete and cleared at the start of every load, so
    /// null means nothing is loaded or a load is in progress.
    /// </summary>
    protected mshtml.IHTMLDocument2 _htmDocument2;    
    #endregion

    /// <summary>
    /// Must be set before a load to take effect: _etablishContext reads it on DocumentComplete,
    /// TranslateAccelerator then consumes every key, and RaiseBeforeNavigate cancels every target
    /// except about:blank.
    /// </summary>
    protected bool _isEditMode;    

    /// <summary>
    /// Last single element selected as a control; kept up to date by SelectionChange.
    /// </summary>
    protected mshtml.IHTMLElement  _htmCurrentElement;

    private VallaraWaitControl _vallaraWaitControl1;
    protected AxSHDocVw.AxWebBrowser _axWebBrowser;
    /// <summary>
    /// While false, StartWaitComponent and HideWaitComponent return at once.
    /// </summary>
    private bool _useWaitComponent = false;
    /// <summary>
    /// Set by CallJS and cleared on DocumentComplete; it throttles script calls to one per loaded
    /// document.
    /// </summary>
    private bool _disableJSCall = false;    
    #endregion

    #region init
    #region Constructor / Destructor
    /// <summary>
    /// Constructor
    /// </summary>
    public VallaraHtmlComponent() : base()
    {
      // InitializeComponent must run first, because it creates _axWebBrowser, whose OCX is fetched
      // next.
      InitializeComponent();

      // The WebBrowser control and MSHTML are apartment-threaded COM objects, so the thread is
      // marked STA.
      Thread.CurrentThread.ApartmentState = ApartmentState.STA;

      //Set the site of the ActiveX control to this host.
      object ocx=_axWebBrowser.GetOcx();
      // Once this object is the client site, MSHTML queries it for IDocHostUIHandler,
      // IServiceProvider and the other interfaces this class implements, so the callbacks below
      // take effect.
      MsHtmlInterop.IOleObject ocxOleObj = (MsHtmlInterop.IOleObject) ocx;
      ocxOleObj.SetClientSite(this);

      // The protocol lockdown is requested again each time an instance is constructed.
      _setFeatureEnabled();

      _browserCookie=null;
      _documentCp=null;
      _isEditMode=false;
    }
    #endregion
    #endregion

    #region Public methods
    /// <summary>
    /// Puts an HTML string into the current document through IPersistStreamInit instead of
    /// navigating. It makes sure a document exists, copies the string into an ANSI HGlobal stream,
    /// trims the stream to the string bytes, rewinds, calls InitNew and Load, and then polls for
    /// completion.
    /// </summary>
    public void LoadFromString( string sDocument)
    {
      this.StartWaitComponent();
      _htmDocument2 = null;

     // In debug runs the raw markup is written to a fixed file path, replacing it on every call.
     if (VallaraCore.IsDebug)
      {
        using (StreamWriter writer = new StreamWriter("c:\\temp_sauv.html",false))
        {
          writer.WriteLine(sDocument);          
        }
      }


      IHTMLDocument2 htmDoc = (IHTMLDocument2)_axWebBrowser.Document;

      // With no document loaded yet, about:blank is navigated first so that there is an object to
      // call IPersistStreamInit on.
      if (htmDoc==null)
      {
        LoadEmptyDocument();
        htmDoc = (IHTMLDocument2)_axWebBrowser.Document;
      }

      // hack, to avoid what seems to be a bug in
      // IE's load from stream implementation....
      System.Runtime.InteropServices.UCOMIStream pStream=null;

      // StringToHGlobalAnsi allocates Length+1 bytes, which include the terminating null. For
      // example, "<p>" gives 4 bytes. Characters outside the ANSI code page are converted by that
      // call.
      CreateStreamOnHGlobal(Marshal.StringToHGlobalAnsi(sDocument), true, out pStream);

      if (pStream==null)
      {
        throw new Exception("Could not allocate document stream");  
      }

      UInt64 liSize=0;

      System.IntPtr hDummy=System.IntPtr.Zero;
    
      // lSize is 8, the size of the 64-bit position that Seek writes out.
      int lSize = Marshal.SizeOf(typeof(Int64));
      hDummy=Marshal.AllocHGlobal(lSize);
      if (hDummy==System.IntPtr.Zero)
      {
        throw new Exception("Could not load document");  
      }

      // Seeking to the end writes the new 64-bit position into hDummy; that position is the
      // current stream length. The buffer holds 64 bits, so ReadInt64 stays within the
      // allocation.
      pStream.Seek(0, 2 /*STREAM_SEEK_END*/, hDummy);
      liSize=(UInt64)Marshal.ReadInt64(hDummy);
      Marshal.FreeHGlobal(hDummy);
      
      // The stream length is taken from the HGlobal size, which can differ from the string bytes,
      // so it is forced to Length+1. A 3-character string ends up as a 4-byte stream.
      if ((long)liSize!=(sDocument.Length+1))
      {
        pStream.SetSize(sDocument.Length+1);      
      }
      // Rewinds to the start; without it, Load would begin reading at the end of the stream.
      pStream.Seek(0, 0 /*STREAM_SEEK_SET*/, IntPtr.Zero);  

      MsHtmlInterop.IPersistStreamInit psI=(MsHtmlInterop.IPersistStreamInit)htmDoc;
      if (psI!=null)
      {
        // InitNew resets the document before Load parses the stream. The wait afterwards lasts
        // until DocumentComplete sets _htmDocument2 and its readyState leaves "loading".
        psI.InitNew();
        psI.Load((MsHtmlInterop.IStream)pStream);
        psI=null;
        this._waitDocumentComplete();
      }
      else
      {
        throw new Exception("Could not load document");				
      }
      pStream=null;
    }


    /// <summary>
    /// Navigates to about:blank and blocks until the load settles. A COM error from Navigate goes
    /// through HandleComException, which only swallows the command-not-supported code.
    /// </summary>
    public void LoadEmptyDocument()
    {
        // Each optional Navigate argument is passed as a boxed IntPtr.Zero.
        object pvaUrl = System.IntPtr.Zero;
        object pvaFlags = System.IntPtr.Zero;
        object pvaTargetFrameName = System.IntPtr.Zero;
        object pvaPostData = System.IntPtr.Zero;
        
      this.StartWaitComponent();
      _htmDocument2 = null;

      try
      {
        _axWebBrowser.Navigate("about:blank",ref pvaUrl, ref pvaFlags, ref pvaTargetFrameName, ref pvaPostData);

        this._waitDocumentComplete();
      }
      catch (COMException com)
      {
        HandleComException( com ); 
      }
    }

    /// <summary>
    /// Same load pattern as LoadEmptyDocument, but exceptions from Navigate propagate unfiltered.
    /// Zero is passed as the flags, and an empty string as target frame, post data and headers.
    /// </summary>
    public void LoadURL( string url)
    {
      this._htmDocument2=null;
      Object Empty = 0;
      Object EmptyTrgt = "";
      this.StartWaitComponent();
      _axWebBrowser.Navigate( url, ref Empty , ref EmptyTrgt, ref EmptyTrgt, ref EmptyTrgt );
      this._waitDocumentComplete();
    }

    /// <summary>
    /// Hides UserControl.Focus with new, so it runs only when called through this type; focus goes
    /// straight to the browser control.
    /// </summary>
    public new void Focus()
    {
      _axWebBrowser.Focus();
    }

    /// <summary>
    /// Each of these wrappers sends one boolean MSHTML editing command to the loaded document; with
    /// no document loaded, _execMSHTMLCmd makes them do nothing.
    /// </summary>
    public void SetDisableEditFocusMode(bool mode)
    {
      _execMSHTMLCmd(IDM_DISABLEEDITFOCUS_UI, mode, null);
    }

    public void SetRespectVisibility(bool mode)
    {
      _execMSHTMLCmd(IDM_RESPECTVISIBILITY_INDESIGN, mode, null);
    }

    public void SetOverrideCursor(bool mode)
    {
      _execMSHTMLCmd(IDM_OVERRIDE_CURSOR, mode, null);
    }
    
    public void SetLiveResize(bool mode)
    {
      _execMSHTMLCmd(IDM_LIVERESIZE, mode, null);
    }

    public void Set2DPosition(bool mode)
    {
      _execMSHTMLCmd(IDM_2D_POSITION, mode, null);
    }

    public void SetMultipleSelection(bool mode)
    {
      _execMSHTMLCmd(IDM_MULTIPLESELECTION, mode, null);
    }

    public void SetAtomicSelection(bool mode)
    {
      _execMSHTMLCmd(IDM_ATOMICSELECTION, mode, null);            
    }

    public void ShowAllTags()
    {
    }

    public void HideAllTags()
    {
    }

    public void AddGlyph(string elementName,string url, int tagMode, int alignment, int posMode, int direction, int width, int height)
    {
    }

    public void EmptyGlyphTable()
    {
      // Sent without an input value; _execMSHTMLCmd turns the null into Type.Missing.
      _execMSHTMLCmd(IDM_EMPTYGLYPHTABLE, null, null);  
    }

    /// <summary>
    /// Null while a load is in progress, before DocumentComplete has run.
    /// </summary>
    public IHTMLDocument2 HtmlDocument
    {
      get
      {
        return this._htmDocument2;
      }
    }

    /// <summary>
    /// The default overload sets the throttle, so further calls are dropped until the next
    /// DocumentComplete.
    /// </summary>
    public void CallJS( string funcName, object[] argValues )
    {
      this.CallJS(funcName, argValues, true);  
    }

    public void CallJS( string funcName, object[] argValues, bool disableJSCall )
    {      
      // Script calls are made only when a PDF shim and an HTML document are present. While _disableJSCall is set,
      // further calls are dropped until the next DocumentComplete clears the flag, so with the
      // default overload at most one call goes through per loaded document.
      if (this.GetAcroDocShim()==null || _htmDocument2==null) return;

      if (_disableJSCall)
      {
        return;
      }

      if (disableJSCall)
      {
        _disableJSCall=true;
      }

      // Script is a late-bound COM dispatch object. InvokeMember with InvokeMethod calls the
      // global script function of that name, and a name the page does not define raises an
      // exception.
      _htmDocument2.Script.GetType().InvokeMember(funcName, System.Reflection.BindingFlags.InvokeMethod,null, _htmDocument2.Script,argValues);
    }

    /// <summary>
    /// With a document loaded, it scans only the direct children of body and returns the first
    /// child that implements IAcroAXDocShim. With no document, it tests the browser's Document
    /// object itself. Otherwise it returns null.
    /// </summary>
    public IAcroAXDocShim GetAcroDocShim()
    {
      if (_htmDocument2!=null)
      {
        IHTMLElementCollection children = (IHTMLElementCollection)_htmDocument2.body.children;
        foreach(IHTMLElement child in children)
        {
          if (child is IAcroAXDocShim) 
          {
            return (IAcroAXDocShim)child;
          }
        }
      }
      else
      {
        return _axWebBrowser.Document as IAcroAXDocShim;
      }
      return null;
    }

    /// <summary>
    /// Returns the window handle of the WinForms host control; getHWND2 instead returns the HWND
    /// property reported by the browser control, as an int.
    /// </summary>
    public IntPtr getHWND()
    {
      return this._axWebBrowser.Handle;
    }

    public int getHWND2()
    {
      return this._axWebBrowser.HWND;
    }


    public void SetEditMode()
    {
      // Requires a loaded document; the body becomes editable through contentEditable,
      // independently of _isEditMode.
      IHTMLElement3 htmBody = (IHTMLElement3) _htmDocument2.body;
      htmBody.contentEditable="true"; 
    }

    /// <summary>
    /// Registers a designer with the document's edit services, which MSHTML reaches through
    /// RemoteQueryService; the designer then receives editing events. An object that is not a
    /// designer only produces a message box. A document must be loaded.
    /// </summary>
    public void AddEditDesigner(object obj)
    {
      if (!(obj is IHTMLEditDesigner))
      {
        System.Windows.Forms.MessageBox.Show("warning, no designer");
        return;
      }

      MsHtmlInterop.IServiceProvider isp = 
        (MsHtmlInterop.IServiceProvider) this._htmDocument2;

      IHTMLEditDesigner designer = 
        (IHTMLEditDesigner) obj;

      if (isp != null)
      {
        object mshtml;
        isp.RemoteQueryService(ref OleLink.CGID.SHtmlEditServicesGuid, 
                    ref OleLink.CGID.IHtmlEditServicesGuid, 
                    out mshtml);
        IHTMLEditServices service = (IHTMLEditServices)mshtml;
        service.AddDesigner(designer);
      }
      else
      {
        System.Windows.Forms.MessageBox.Show("warning isp=null");
      }

    }

    /// <summary>
    /// Mirror of AddEditDesigner, except that a non-designer object is ignored silently.
    /// </summary>
    public void RemoveEditDesigner(object obj)
    {
      if (!(obj is IHTMLEditDesigner))
      {
        return;
      }

      MsHtmlInterop.IServiceProvider isp = 
        (MsHtmlInterop.IServiceProvider) this._htmDocument2;

      IHTMLEditDesigner designer = 
        (IHTMLEditDesigner) obj;

      if (isp != null)
      {
        object mshtml;
        isp.RemoteQueryService(ref OleLink.CGID.SHtmlEditServicesGuid, 
          ref OleLink.CGID.IHtmlEditServicesGuid, 
          out mshtml);
        IHTMLEditServices service = (IHTMLEditServices)mshtml;
        service.RemoveDesigner(designer);
      }
    }

    public void SetCursor(System.Windows.Forms.Cursor curs)
    {
      // Cursor.Current is assigned only when it differs from the requested cursor.
      if (curs!=Cursor.Current)
      {
        Cursor.Current = curs;
      }
    }

    public System.Windows.Forms.Cursor GetCursor()
    {
      return Cursor.Current;
    }

    public bool IsEditMode
    {
      get {return this._isEditMode;}
      set {_isEditMode=value;}
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Blocks the caller, calling DoEvents every 100 ms so the browser can raise DocumentComplete,
    /// which sets _htmDocument2. The loop stops once readyState is anything other than null or
    /// "loading", for example "interactive". Handlers such as DocumentComplete can therefore run
    /// inside this loop.
    /// </summary>
    protected void _waitDocumentComplete()
    {
      try
      {
        while ((_htmDocument2 == null) || (_htmDocument2.readyState == null
          || _htmDocument2.readyState.Equals("loading")))
        {
          // If the browser already has a document but DocumentComplete has not yet set
          // _htmDocument2, the method sleeps once and returns. A caller can thus continue before
          // the context is set up.
          if ((this._axWebBrowser.Document !=null)
            &&(this._htmDocument2==null))
          {
            VallaraCore.Sleep(100);
            break;
          }
          System.Windows.Forms.Application.DoEvents();
          System.Threading.Thread.Sleep(100);
        }
      }
      catch(Exception e)
      {
        VallaraLog.Exception(e);
        MessageBox.Show("error waiting for docComp : " + e.ToString());
      }
    }

    /// <summary>
    /// Runs on each DocumentComplete, in this order: capture the document, hide the wait control,
    /// wait until it is no longer loading, re-hook browser events, and in edit mode also hook
    /// document events and set the editing commands.
    /// </summary>
    private void _etablishContext()
    {
      this._htmDocument2 = this._axWebBrowser.Document as IHTMLDocument2;
	
      this.HideWaitComponent();

      // If the browser content is not an IHTMLDocument2, the method stops after hiding the wait
      // control, with _htmDocument2 left null.
      if (_htmDocument2==null)
      {
        return;
      }
      _waitDocumentComplete();
	
      _connectToWebBrowser();

      if (this._isEditMode)
      {
        _connectToDocument();

        // expando lets scripts and the host attach arbitrary properties to DOM objects.
        _htmDocument2.expando = true;

        // These commands go through _execMSHTMLCmd, which needs _htmDocument2; it was set above.
        Set2DPosition(true);
        SetMultipleSelection(false);
        SetAtomicSelection(true);
        SetLiveResize(true);
        SetRespectVisibility(true);
        SetDisableEditFocusMode(true); 
      }
    }

    #region protected overridden Dispose method:
    /// <summary>
    /// Override OnDispose for custom disposing behavior.
    /// </summary>
    /// <param name="disposing">
    /// A boolean value representing if Dispose has been called manually or
    /// by the garbage collector.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      // COM connections are undone only on an explicit Dispose, not on the finalizer path.
      if (disposing)
      {
        _disconnectFromWebBrowser();
        _disconnectFromWebDocument();
      }
      base.Dispose(disposing);
    }
    #endregion

    public void ConnectToWebBrowser()
    {
      _connectToWebBrowser();
    }

    private void _connectToWebBrowser()
    {
      // Drops any previous sink first, so repeated DocumentComplete events never leave more than
      // one advise active. A failure is only logged and leaves _browserCookie null.
      _disconnectFromWebBrowser();
      try
      {
        _browserCookie = new AxHost.ConnectionPointCookie(_axWebBrowser.GetOcx(), this, typeof(IWebBrowserEvents));

      }
      catch (Exception e)
      {
        VallaraLog.Error("VallaraHtmlComponent/ConnectToWebBrowser",e.Message);
      }
    }

    public Object GetOcx()
    {
      return _axWebBrowser.GetOcx();
    }

    private void _disconnectFromWebBrowser()
    {
      // A null cookie means there is nothing to undo. On failure the method logs and rethrows,
      // leaving the cookie set.
      if (_browserCookie == null) return;
      try
      {
        _browserCookie.Disconnect();
        _browserCookie=null;
      }
      catch (Exception e)
      {
        VallaraLog.Error("VallaraHtmlComponent/_disconnectFromWebBrowser",e.Message);
        throw (new Exception("can't disconnect from WebBrowser OCX",e));
      }
    }

    private void _connectToDocument()
    {
      // Advises this object as sink on the document connection point found by the GUID. Unlike the
      // browser connection, a failure here is rethrown.
      _disconnectFromWebDocument();
      try
      {
        System.Runtime.InteropServices.UCOMIConnectionPointContainer cpc=(System.Runtime.InteropServices.UCOMIConnectionPointContainer)_htmDocument2;
        Guid guid=new Guid("{3050F613-98B5-11CF-BB82-00AA00BDCE0B}" );
        cpc.FindConnectionPoint(ref guid, out _documentCp);
        _documentCp.Advise(this, out _documentCookie);

      }
      catch (Exception e)
      {
         VallaraLog.Error("VallaraHtmlComponent/_connectToDocument",e.Message);
        throw (new Exception("can't connect to htmlDocument",e));
      }
    }

    private void _disconnectFromWebDocument()
    {
      // Nothing to undo when no document connection exists; _documentCp goes back to null only
      // after Unadvise succeeds.
      if (_documentCp==null) return;
      try
      {
        _documentCp.Unadvise(_documentCookie);
        _documentCp=null;
      }
      catch (Exception e)
      {
       VallaraLog.Error("VallaraHtmlComponent/_disconnectFromWebDocument",e.Message);
        throw (new Exception("can't disconnect from htmlDocument",e));
      }
    }

    // basic helper to exec cmd
    private void _execMSHTMLCmd(int CmdId, object pvaIn, object pvaOut)
    {
      // With no document loaded the command is skipped without any error.
      if (_htmDocument2==null) return;

      // Null arguments become Type.Missing, which COM receives as an omitted optional parameter.
      if (pvaIn==null) pvaIn = System.Type.Missing;
      if (pvaOut==null) pvaOut = System.Type.Missing;

      MsHtmlInterop.IOleCommandTarget iocmd=(MsHtmlInterop.IOleCommandTarget)this._axWebBrowser.Document;
      
      try 
      { 
        // The command executes with option 0. HandleComException ignores the not-supported error
        // and logs and rethrows any other COM error.
        iocmd.Exec(ref OleLink.CGID.MSHTML,(uint)CmdId,0,ref pvaIn,ref pvaOut); 
      } 
      catch( COMException com) 
      { 
        HandleComException( com); 
      }
    }

    //**************************************************************************************
    // IServiceProvider implementation
    //**************************************************************************************
    public int QueryService(ref Guid guidService, ref Guid riid, out System.IntPtr ppserviceinterface)
    {
      const int E_NOINTERFACE = unchecked((int)0x80004002);

      // default to no interface/service
      ppserviceinterface = System.IntPtr.Zero;
      // Defaults to E_NOINTERFACE; only the two service and interface pairs below return S_OK.
      int hr = E_NOINTERFACE;
      // MSHTML asks for the edit host service; this object answers with its own IHTMLEditHost, so
      // SnapRect is called on it.
      if (guidService == OleLink.CGID.SID_SHTMLEditHost &&
        riid == OleLink.CGID.IID_IHTMLEditHost) 
      { 
        // return this implementation of IHTMLEditHost
        // as an IUnknown (marshallable to client)
        ppserviceinterface = Marshal.GetComInterfaceForObject(this, typeof(IHTMLEditHost));
      }
      if (guidService == this._IID_SecurityManager &&
        riid == this._IID_SecurityManager ) 
      { 
        ppserviceinterface = Marshal.GetComInterfaceForObject(this, 
          typeof(MsHtmlInterop.IInternetSecurityManager));
      }

      // Any other request leaves the pointer zero, and MSHTML uses its own default service.
      if (ppserviceinterface != System.IntPtr.Zero)
      {
        hr = 0; // S_OK
      }

      return hr;
    }

    //**************************************************************************************
    // IDocHostUIHandler implementation
    //**************************************************************************************

    public void ShowMessage(ref MsHtmlInterop._RemotableHandle hwnd, 
      string message, string caption, uint dwType,
      string helpFile, uint helpContext, out int result)
    {
      // we don't currently show the UI
      result = 0; // vbOKOnly;
    }

    // called to show the UI for the help engine (typically HTMLHELP host)
    public void ShowHelp(ref MsHtmlInterop._RemotableHandle hwnd, string helpFile, 
      uint command, uint data, MsHtmlInterop.tagPOINT mouse, object hit)
    {
      // we don't currently show the UI
    }

    /// <summary>
    /// Accepts the view without activating it.
    /// </summary>
    public void ActivateMe(MsHtmlInterop.IOleDocumentView view)
    {
      // disabled. does not seem to be needed
    }

    public void PreDrag()
    {
    }

    // ghost table resize snap
    public void SnapRect( IHTMLElement p1, ref tagRECT p2, _ELEMENT_CORNER p3)
    {
    }

    /// <summary>
    /// A managed exception becomes the method's HRESULT, so these designer callbacks return
    /// S_FALSE: not handled, and MSHTML goes on with default processing.
    /// </summary>
    public void PreHandleEvent( int inEvtDispID, IHTMLEventObj pIEventObj)
    {
      throw new COMException("",S_FALSE);        
    }

    public void PostHandleEvent( int inEvtDispID, IHTMLEventObj pIEventObj)
    {
      throw new COMException("",S_FALSE);        
    }

    public void TranslateAccelerator( int inEvtDispID, IHTMLEventObj pIEventObj)
    {
      throw new COMException("",S_FALSE);        
    }

    public void PostEditorEventNotify( int inEvtDispID, IHTMLEventObj pIEventObj)
    {
      throw new COMException("",S_FALSE); 
    }

    void MsHtmlInterop.IOleClientSite.SaveObject()
    {
    }

    /// <summary>
    /// No moniker and no container are offered to the hosted object.
    /// </summary>
    void MsHtmlInterop.IOleClientSite.GetMoniker(uint dwAssign, uint dwWhichMoniker, out MsHtmlInterop.IMoniker ppmk)
    {
      ppmk=null;
    }

    void MsHtmlInterop.IOleClientSite.GetContainer(out MsHtmlInterop.IOleContainer ppContainer)
    {
      ppContainer=null;
    }

    void MsHtmlInterop.IOleClientSite.ShowObject()
    {
    }

    void MsHtmlInterop.IOleClientSite.OnShowWindow(int fShow)
    {
    }

    void MsHtmlInterop.IOleClientSite.RequestNewObjectLayout()
    {
    }


    /// <summary>
    /// In release runs it throws 0 (S_OK), which suppresses the browser's context menu; in debug
    /// runs it throws 1 (S_FALSE), which lets the default menu appear. Subclasses can override it.
    /// </summary>
    public virtual void ShowContextMenu( uint dwContext, 
      ref MsHtmlInterop.tagPOINT pPoint, object pCommandTarget, object HTMLTagElement)
    {
      int debug = 1;
      if (!VallaraCore.IsDebug)
      {
        debug = 0;
      }
      throw new COMException("", debug); 
    }
    
    public void GetHostInfo( ref MsHtmlInterop._DOCHOSTUIINFO theHostUIInfo)
    {
      // do nothing, just leave them as reported by client.
      theHostUIInfo.dwFlags = theHostUIInfo.dwFlags;
    }


    public void ShowUI( uint dwID, MsHtmlInterop.IOleInPlaceActiveObject pActiveObject, 
      MsHtmlInterop.IOleCommandTarget pCommandTarget,  
      MsHtmlInterop.IOleInPlaceFrame pFrame, MsHtmlInterop.IOleInPlaceUIWindow pDoc)
    {

    }

    public void HideUI()
    {
    }
    
    public void UpdateUI()
    {
    }

    public void EnableModeless( int fEnable)
    {
    }

    public void OnDocWindowActivate( int fActivate)
    {
    }

    public void OnFrameWindowActivate( int fActivate)
    {
    }

    public void ResizeBorder( ref MsHtmlInterop.tagRECT prcBorder, MsHtmlInterop.IOleInPlaceUIWindow pUIWindow, int fFrameWindow)
    {
    }

    /// <summary>
    /// Returning S_OK marks a key as consumed by the host, S_FALSE lets the browser process it.
    /// Alt, Ctrl+F and F5 are always consumed, and every key is consumed in edit mode.
    /// </summary>
    public void TranslateAccelerator( ref MsHtmlInterop.tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
    {
      // attempt to close
      if (lpMsg.wParam==VK_MENU)
      {
        throw new COMException("",S_OK);        
      }

      // for a hook on cntrl+f
      if (lpMsg.wParam==VK_F && (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control) 
      {
        // lpMsg.message is not checked, so each test matches on wParam alone. Ctrl is read from
        // the current keyboard state through ModifierKeys, not from the message.
        throw new COMException("",S_OK);        
      }
      if (lpMsg.wParam==VK_F5) 
      {
        // RefreshExplorer is empty here and is the override point for F5; the browser's own
        // refresh is always blocked.
        this.RefreshExplorer();

        // do nothing, its already handled.
        throw new COMException("",S_OK);        
      }
      
      if (this._isEditMode)
      {
        throw new COMException("",S_OK);        
      }
      
      throw new COMException("",S_FALSE); 
    }

    /// <summary>
    /// Called for F5 from TranslateAccelerator; subclasses override it to reload content.
    /// </summary>
    protected virtual void RefreshExplorer()
    {
    }

    // called to read our UI restrictions from registry
    public void GetOptionKeyPath( out string pchKey, uint dw)
    {
      pchKey="";
    }

    /// <summary>
    /// Returns this object instead of the browser's drop target, so DragEnter, DragOver and Drop
    /// here receive the drag events. DragEnter reports effect 1 (DROPEFFECT_COPY); DragOver and
    /// Drop leave the effect unchanged.
    /// </summary>
    public void GetDropTarget( MsHtmlInterop.IDropTarget pDropTarget, out MsHtmlInterop.IDropTarget ppDropTarget)
    {
      MsHtmlInterop.IDropTarget oldTarget =  this;
      ppDropTarget = oldTarget;
      _axWebBrowser.RegisterAsDropTarget = true;
    }

    public void GetExternal(out object a)
    {
      // No window.external object is given to pages.
      a=null;    
    }

    public void TranslateUrl( uint dwTranslate,
      ref ushort pchURLIn, IntPtr pchURLOut)
    {
      // do nothing
    }

    public void FilterDataObject( MsHtmlInterop.IDataObject pDO,
      out MsHtmlInterop.IDataObject ppDORet)
    {
      // The data object is passed back unchanged, so clipboard and drag data are not filtered.
      ppDORet = pDO;
    }

    public void DragEnter( MsHtmlInterop.IDataObject p1,uint p2,  MsHtmlInterop._POINTL p3, ref uint p4)
    {
      p4=1;
    }

    public void DragLeave()
    {
    }

    public void DragOver( uint p1,  MsHtmlInterop._POINTL p2, ref uint p3)
    {
    }      

    public void Drop( MsHtmlInterop.IDataObject p1, uint p2, MsHtmlInterop._POINTL p3, ref uint p4)
    {
    }

    public void Run()
    {
    }

    public void Stop()
    {
    }

    #region static methods
    #region COM exception handling
    /// <summary>
    /// Swallows only the command-not-supported code; any other COM error is logged and rethrown to
    /// the caller.
    /// </summary>
    protected static void HandleComException( COMException e)
    {
      if (e.ErrorCode==unchecked((int)0x80040100)) return; // cmd not supported

      VallaraLog.Exception(e);

      throw e;
    }

    #endregion
    #endregion
    #endregion

    #region IHtmlDocument2 implementation
    //***************************************************************************************
    // IHtmlDocument2
    //***************************************************************************************
    public virtual void SelectionChange(IHTMLEventObj e)
    {
      // Tracks a single control selection: text, no selection, or several controls leave
      // _htmCurrentElement unchanged. Selecting one image gives range.length 1, and item(0) is
      // stored unless it is already the current element.
      string theType = _htmDocument2.selection.type;

      switch (theType)
      {
        case "None":
          break;

        case "Text":
          break;

        case "Control":
          IHTMLControlRange range = (IHTMLControlRange) _htmDocument2.selection.createRange();
          if (range.length>1) break;
          if (range.item(0)==_htmCurrentElement) break;
          _htmCurrentElement = range.item(0);
          break;
      }
    }
    #endregion

    #region IWebBrowserEvents Members
    protected virtual void BeforeNavigate( object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
    {
    }

    protected virtual void NavigateError( object sender, DWebBrowserEvents2_NavigateErrorEvent e)
    {
    }

    protected virtual void NavigateComplete( object sender, DWebBrowserEvents2_NavigateComplete2Event e)
    {
    }

    /// <summary>
    /// The context is rebuilt before the throttle is cleared, so CallJS sees the new document once
    /// it is allowed again.
    /// </summary>
    protected virtual void DocumentComplete( object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
    {
      this._etablishContext();
      _disableJSCall=false;
    }

    /* ---------------------------------------------------------------
    //
    // External call to raise event from a parent window
    //
    ----------------------------------------------------------------*/
    public void RaiseNavigateComplete(string url)
    {
    }

    /* ---------------------------------------------------------------
    //
    // External call to raise event from a parent window
    //
    ----------------------------------------------------------------*/
    public void RaiseBeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
    {
      // In edit mode every target except about:blank is cancelled, and a null URL is cancelled
      // too.
      if (this._isEditMode)
      {
        if ((url==null) || (!url.Equals("about:blank")))
        {
          cancel=true;
          return;
        }
      }

      string postAsString=null;
      // Post data arrives as an array. Each element is copied into a char array, one char per
      // element, so bytes 0x61 0x3D 0x31 become "a=1".
      if (postData is Array)
      {
        Array array=(Array) postData;        
        char[] dest = new char[array.Length];
        array.CopyTo(dest,0); 
        postAsString=new string(dest);
      }
      
      DWebBrowserEvents2_BeforeNavigate2Event e = 
        new DWebBrowserEvents2_BeforeNavigate2Event(null, url, flags, targetFrameName, postAsString, headers, cancel);
      // BeforeNavigate overrides can set cancel on the event, and that value is copied back to the
      // caller's ref parameter.
      this.BeforeNavigate(this._axWebBrowser, e);  
      cancel=e.cancel;
    }
    #endregion

    /// <summary>
    /// Designer layout: the wait control is fixed at 462x184 and starts hidden, and the browser
    /// fills the control. Only NavigateError, DocumentComplete and NavigateComplete2 are wired;
    /// BeforeNavigate is reached only through RaiseBeforeNavigate.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VallaraHtmlComponent));
      this._vallaraWaitControl1 = new VallaraWaitControl();
      this._axWebBrowser = new AxSHDocVw.AxWebBrowser();
      ((System.ComponentModel.ISupportInitialize)(this._axWebBrowser)).BeginInit();
      this.SuspendLayout();
      // 
      // _vallaraWaitControl1
      // 
      this._vallaraWaitControl1.BackColor = System.Drawing.SystemColors.Control;
      this._vallaraWaitControl1.Location = new System.Drawing.Point(0, 0);
      this._vallaraWaitControl1.MaximumSize = new System.Drawing.Size(462, 184);
      this._vallaraWaitControl1.MinimumSize = new System.Drawing.Size(462, 184);
      this._vallaraWaitControl1.Name = "_vallaraWaitControl1";
      this._vallaraWaitControl1.Size = new System.Drawing.Size(462, 184);
      this._vallaraWaitControl1.TabIndex = 1;
      this._vallaraWaitControl1.Visible = false;
      // 
      // _axWebBrowser
      // 
      this._axWebBrowser.AllowDrop = true;
      this._axWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
      this._axWebBrowser.Enabled = true;
      this._axWebBrowser.Location = new System.Drawing.Point(0, 0);
      this._axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("_axWebBrowser.OcxState")));
      this._axWebBrowser.Size = new System.Drawing.Size(431, 148);
      this._axWebBrowser.TabIndex = 0;
      this._axWebBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.NavigateError);
      this._axWebBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.DocumentComplete);
      this._axWebBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.NavigateComplete);
      // 
      // VallaraHtmlComponent
      // 
      this.BackColor = System.Drawing.Color.White;
      this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.Controls.Add(this._vallaraWaitControl1);
      this.Controls.Add(this._axWebBrowser);
      this.Name = "VallaraHtmlComponent";
      this.Size = new System.Drawing.Size(431, 148);
      ((System.ComponentModel.ISupportInitialize)(this._axWebBrowser)).EndInit();
      this.ResumeLayout(false);

    }

    #region wait component
    public bool UseWaitComponent
    {
      get { return _useWaitComponent; }
      set { _useWaitComponent = value; }
    }

    public void StartWaitComponent()
    {
      if (!_useWaitComponent) return;

      // Re-enters itself on the UI thread when called from another thread.
      if (this.InvokeRequired)
      {
        this.Invoke(new MethodInvoker(StartWaitComponent));
        return;
      }
      // The browser is undocked and shrunk to 0x0 so only the centred wait control shows. In a
      // 1000x800 control: Left = 500 - 231 = 269 and Top = 400 - 92 = 308.
      _axWebBrowser.Dock = DockStyle.None;
      _axWebBrowser.Size = new System.Drawing.Size(0,0);
      _vallaraWaitControl1.Left = this.Width/2 - _vallaraWaitControl1.Width/2;
      _vallaraWaitControl1.Top = this.Height/2 - _vallaraWaitControl1.Height/2;
      _vallaraWaitControl1.Show();
    }

    public void HideWaitComponent()
    {
      if (!_useWaitComponent) return;

      if (this.InvokeRequired)
      {
        this.Invoke(new MethodInvoker(HideWaitComponent));
        return;
      }

      this.BackColor = Color.White;
      _vallaraWaitControl1.Hide();
      // Docking with Fill again restores the browser's full size.
      _axWebBrowser.Dock = DockStyle.Fill;
    }
    #endregion

    #region getAcroVersion
    public static System.Version GetAcroVersionSilent()
    {
      return VallaraRegistry.GetAcroVersionSilent();
    }

    /// <summary>
    /// Creates the Acrobat ActiveX object, splits its comma-separated version list and parses the
    /// text after the first '=' of the first entry containing "AcroForm". For example,
    /// "AcroForm=9.0.0" gives 9.0.0. On any failure, including a parse error, or when no entry
    /// matches, it returns 0.0.0.
    /// </summary>
    public static System.Version GetAcroVersion()
    {
      try
      {
        AcroPDFClass activexAcrobat = new AcroPDFClass();
        string ret = (string) activexAcrobat.GetVersions();
        foreach(string version in ret.Split(new char[]{','}))
        {
          string lVersion=version;
          if (lVersion.IndexOf("AcroForm")>=0)
          {
            int ind = lVersion.IndexOf("=");  
            lVersion = lVersion.Substring(ind+1);
            return new System.Version(lVersion);
          }
        }
      }
      catch (Exception e)
      {
        VallaraLog.Exception(new VallaraException(e,"failed to retrieve Acrobat version"));
      }

      return new System.Version(0,0,0);
    }
    #endregion
    #region lock down protocols

    private void _setFeatureEnabled()
    {
      try
      {
        INTERNETFEATURELIST featureEntry = 
          INTERNETFEATURELIST.FEATURE_PROTOCOL_LOCKDOWN;

        // Flag 2 is SET_FEATURE_ON_PROCESS, so the lockdown covers the whole process. A failure is
        // only logged and construction continues.
        if (0!=CoInternetSetFeatureEnabled(featureEntry, 2,true))
        {
          VallaraLog.Warning("FAIL_LOCKDOWN",
            "fail to lockdown protocol in _setFeatureEnabled");
        }
      }
      catch (EntryPointNotFoundException e)
      {
        VallaraLog.Warning("FAIL_LOCKDOWN",
          "Lockdown of IE fail : this computer seems to be post SP2 : " + e.Message);

      }
      catch (Exception e)
      {
        VallaraLog.Warning("FAIL_LOCKDOWN",
          "Lockdown of IE fail : " + e.Message);
      }
    }
    #region IInternetSecurityManager Members

    void MsHtmlInterop.IInternetSecurityManager.GetSecurityId(string pwszUrl, out byte pbSecurityId, 
      ref uint pcbSecurityId, uint dwReserved)
    {
      // Security manager methods handed out by QueryService. Throwing INET_E_DEFAULT_ACTION defers
      // the decision to the default URL security manager.
      throw new COMException("", INET_E_DEFAULT_ACTION);
    }

    void MsHtmlInterop.IInternetSecurityManager.GetSecuritySite(out MsHtmlInterop.IInternetSecurityMgrSite ppSite)
    {
      // Empty outputs with S_OK: no security site and no zone mappings are supplied.
      ppSite=null;
    }

    void MsHtmlInterop.IInternetSecurityManager.GetZoneMappings(uint dwZone, out MsHtmlInterop.IEnumString ppenumString, uint dwFlags)
    {
      ppenumString=null;
    }

    void MsHtmlInterop.IInternetSecurityManager.MapUrlToZone(string pwszUrl, out uint pdwZone, uint dwFlags)
    { 
      throw new COMException("", INET_E_DEFAULT_ACTION);
    }

    void MsHtmlInterop.IInternetSecurityManager.ProcessUrlAction(string pwszUrl, uint dwAction, out byte pPolicy, uint cbPolicy, ref byte pContext, uint cbContext, uint dwFlags, uint dwReserved)
    {
      throw new COMException("", INET_E_DEFAULT_ACTION);
    }

    void MsHtmlInterop.IInternetSecurityManager.QueryCustomPolicy(string pwszUrl, ref System.Guid guidKey, IntPtr ppPolicy, out uint pcbPolicy, ref byte pContext, uint cbContext, uint dwReserved)
    {
      // Reports no custom policy data, with a size of 0 and an S_OK return.
      pcbPolicy = 0;
    }

    void MsHtmlInterop.IInternetSecurityManager.SetSecuritySite(MsHtmlInterop.IInternetSecurityMgrSite pSite)
    {
    }

    void MsHtmlInterop.IInternetSecurityManager.SetZoneMapping(uint dwZone, string lpszPattern, uint dwFlags)
    {
    }

    #endregion

    #endregion
  }
}
