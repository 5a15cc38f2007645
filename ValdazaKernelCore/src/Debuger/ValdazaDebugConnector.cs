/*
 * Acts as the engine's request/response connector for running a site from the console. Request
 * variables live in two in-memory collections, output goes to a local file, and cookie, session,
 * redirect, header and download members either do nothing or return fixed values. Go drives it: it
 * asks the server to process a request through this connector, then shows a menu that edits the
 * action and debug-mode query variables before the next request. Every write passes through
 * _initStream, which opens either the main writer or the sub-render writer on LocalOutputPath,
 * depending on SubRenderMode. It also prints loader events to the console.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Collections.Specialized;



using Valdera.Kernel.Http;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Core;


using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Debuger
{
    /// <summary>
    /// Also acts as the loader monitor and as an engine extender, so one object can receive the
    /// request, the rendered output and the loading notices.
    /// </summary>
    public class ValdazaDebugConnector : ValdazaConnector, ValdazaLoaderMonitor, IEngineExtender
    {
        /// <summary>
        /// Query and form variables. The property setters can replace either collection.
        /// </summary>
        private NameValueCollection _getVars        = null;
        private NameValueCollection _postVars       = null;
        /// <summary>
        /// Toggled by menu option 1, which keeps the "__valdaza_debugMode" query variable in step
        /// with it.
        /// </summary>
        private bool                _debugMode      = false;
        /// <summary>
        /// Starts as an empty string. RequestUrl tests only for null, so an empty action still adds
        /// an empty "__valdaza_action=" parameter.
        /// </summary>
        private string              _action         = "";

        private string              _siteName       = "";
        private string              _virtualName    = "";

        /// <summary>
        /// One writer for normal rendering and one for sub-renders. _writer points to whichever
        /// _initStream selected last.
        /// </summary>
        private StreamWriter        _mainWriter     = null;
        private StreamWriter        _subWriter      = null;
        private StreamWriter        _writer         = null;
        private string              _contentType    = "";
        private bool                _supportCssFile = true;

        /// <summary>
        /// Same fixed value as SessionKey, so every request shares one session key.
        /// </summary>
        public string SessionId { get { return "s1"; } }

        //
        //
        // Constructeur
        //
        public ValdazaDebugConnector(string virtualName, string siteName)
        {
            _getVars        = new NameValueCollection();
            _postVars       = new NameValueCollection();
            _siteName       = siteName;
            _virtualName    = virtualName;
            _supportCssFile = true;
            // Creating a connector switches the file manager to debug mode globally.
            FileManager.FileManager.IsDebugMode = true;
        }

        //
        //
        // Methode getString
        //
        public override string StringArg(string name)
        {
            return StringArg(name, null);
        }

        //
        //
        //  Methode getString
        //
        public override string StringArg(string name, string defaultValue)
        {
            // Query variables are checked before form variables. If "x" is in both collections,
            // the query value is returned; if it is in neither, defaultValue is.
            Object    str = null;

            lock(_getVars)
            {
                str = _getVars[name];
                if (str != null)
                {
                    return (string)(str);
                }
            }

            lock(_postVars)
            {
                str = _postVars[name];
                if (str != null)
                {
                    return (string)(str);
                }
            }

            return defaultValue;
        }

        //
        //
        // Methode getSessionKey
        //
        public override string SessionKey { get { return "s1"; }}

        //
        //
        // Methode getContext
        //
        public override VallaraHttpSession.Context GetContext(string key)
        {
            // No HTTP session contexts exist here.
            return null;
        }

        //
        //
        // Methode getSiteName
        //
        public override string SiteName
        {
            get
            { 
                return _siteName;
            }
            // The site name is fixed by the constructor; assignments are ignored.
            set
            {
                // do nothing
            }
        }

        //
        //
        // Methode getDefaultPath
        //
        public override string DefaultPath
        {
            get
            {   
                return "http://" + ValdazaEnvironment.WebServerUri +
                        ":" + ValdazaEnvironment.WebServerPort
                            + "/index.pdf";
            }
        }

        //
        //
        //  Methode getRequestUrl
        //
        public override string RequestUrl
        {
            get
            {
                string url;
                url  = "http://" + ValdazaEnvironment.WebServerUri + "/" 
                            + _virtualName + "/" 
                            + _siteName + "/default.asp?";
                if (_action != null)
                {
                    url = url + "__valdaza_action=" + _action + "&";
                }

                if (_debugMode)
                {
                    url += "__valdaza_debugMode=true&";
                }

                return url;
            }
        }


        //
        //
        //  Methode _initStream
        //
        private void _initStream()
        {
            // A writer opened while the other one is open gets an output name of its own.
            if ((SubRenderMode ? _subWriter : _mainWriter) == null && (_subWriter != null || _mainWriter != null))
            {
                OutputFileName = null;
            }
            // Runs on every write. A writer for a given mode is opened only once until Close
            // clears it.
            InitOutputFileName();
            if (SubRenderMode)
            {
                if (_subWriter == null)
                {
                    // Opened with append false, so any existing file at LocalOutputPath is
                    // truncated.
                    _subWriter = new StreamWriter(LocalOutputPath, false);
                }
                _writer = _subWriter;
            }
            else
            {
                if (_mainWriter == null)
                {
                    _mainWriter = new StreamWriter(LocalOutputPath, false);
                }
                _writer = _mainWriter;
            }
        }


        //
        // Methode write (String)
        //
        public override void Write(String s)
        {
            _initStream();
            _writer.Write(s);
        }

        //
        // Methode write (binaire)
        //
        public override void Write(byte[] data)
        {
            _initStream();
            // Buffered text is flushed first so it comes before the raw bytes in the file.
            _writer.Flush();
            _writer.BaseStream.Write(data, 0, data.Length);
        }

        //
        //
        // Methode close
        //
        public override void Close()
        {
            if (_writer != null)
            {
                _writer.Close();
                // The sub writer is dropped only when it is the current writer. A sub writer that
                // is open while the main writer is current stays open.
                if (_writer == _subWriter)
                {
                    _subWriter = null;
                }
            }
            if (_mainWriter != null)
            {
                _mainWriter.Close();
            }

            _writer     = null;
            // Clearing the main writer makes the next write open LocalOutputPath again and
            // truncate it.
            _mainWriter = null;
        }

        //
        //
        // Methode flushStream
        //
        public override void Flush()
        {
            // Only the current writer is flushed.
            if (_writer != null)
            {
                _writer.Flush();
            }
            return;
        }

        //
        //
        // Methode go
        //
        public void Go(string masterKey)
        {
            // The loop never ends. The first pass processes a request at once, and later passes
            // only after the user picks 0.
            bool processRequest = true;
            while(true)
            {
                Console.WriteLine("Process Request : ");
                if (processRequest)
                {
                    // The server reads its input through this connector's variables and writes its
                    // output through it.
                    ValdazaServer.Server.ProcessValdazaRequest(this, _siteName, masterKey);
                }
                // Options 1 to 4 only change state, so the page is not rendered again until option
                // 0 is chosen.
                processRequest = false;
                Console.WriteLine("Menu : ");
                Console.WriteLine("1) Toggle debug\t\t: " + _debugMode);
                Console.WriteLine("2) Change Action\t: " + _action);
                Console.WriteLine("3) goPage");
                Console.WriteLine("4) goSection");
                Console.WriteLine("0) Process request");
                Console.WriteLine("");
                Console.WriteLine("");

                Console.WriteLine("Waiting user input: ");
                string str = Console.ReadLine();
                if (str.ToLower().Equals("1"))
                {
                    processRequest = false;
                    // The flag is mirrored into the query variables, because the engine reads
                    // request state from them.
                    _debugMode  = ! _debugMode;
                    if (_debugMode)
                    {
                        _getVars["__valdaza_debugMode"] = "true";
                    }
                    else
                    {
                        _getVars.Remove("__valdaza_debugMode");
                    }
                }
                else if (str.ToLower().Equals("2"))
                {
                    Console.WriteLine("enter the action:");
                    string action = Console.ReadLine();
                    processRequest = false;
                    _setAction(action);
                }
                else if (str.ToLower().Equals("3"))
                {
                    Console.WriteLine("enter the page:");
                    string action = Console.ReadLine();
                    processRequest = false;
                    // The input is placed between the quotes verbatim; for example, "home" gives
                    // "session.GoPage('home')".
                    _setAction("session.GoPage('" + action + "')");
                }
                else if (str.ToLower().Equals("4"))
                {
                    Console.WriteLine("enter the section:");
                    string action = Console.ReadLine();
                    processRequest = false;
                    // The same as the page option, but wrapped in navigation.GoSection.
                    _setAction("navigation.GoSection('" + action + "')");
                }
                else if (str.ToLower().Equals("0"))
                {
                    processRequest = true;
                }
            }
        }

        //---------------------------
        // ValdazaLoaderMonitor
        public void RegisterDirectory(string directoryName)
        {
            // Loader monitor callbacks only print the event and the name to the console.
            Console.WriteLine("Register directory : " + directoryName);
        }

        public void LoadResource(string resourceName)
        {
            Console.WriteLine("LoadResource  : " + resourceName);
        }

        
        public void DelayLoadResource(string resourceName)
        {
            Console.WriteLine("DelayLoadResource  : " + resourceName);
        }

        public void CompileResource(string resourceName)
        {
            Console.WriteLine("CompileResource  : " + resourceName);
        }

        //===========================

        //
        //
        // Methode setAction
        //
        private void _setAction(string action)
        {
            _action = action;
            lock(_getVars)
            {
                // A null or empty action removes the query variable instead of storing an empty
                // value.
                if (!string.IsNullOrEmpty(_action))
                {
                    _getVars["__valdaza_action"] = _action;
                }
                else
                {
                    _getVars.Remove("__valdaza_action");
                }
            }
        }

        //
        // Methode Download
        //
        public override void Download(string fileName, Encoding encoding)
        {
            // this is a dummy function from debuging support
        }

        //
        // Methode QueryStringValues
        //
        public override NameValueCollection QueryStringValues
        {
            get
            {
                // The collection itself is returned, so changes made by the caller show up in
                // StringArg.
                return _getVars;
            }

            set
            {
                _getVars = value;
            }
        }
        //
        // Methode FormValues
        //
        public override NameValueCollection FormValues
        {
            get
            {
                return _postVars;
            }

            set
            {
                _postVars = value;
            }
        }

        //
        // Methode getCookie
        //
        public override HttpCookie GetCookie(string name, bool isWritable)
        {
            // No cookies exist here; ReadCookie returns the supplied default value.
            return null;
        }


        //
        // Methode AbandonSession
        //
        public override void AbandonSession()
        {
            // do nothing;
        }
        //
        // Methode redirect
        //
        public override void Redirect(string st)
        {
            // do nothing
        }

        //
        // methode readCookie
        //
        public override string ReadCookie(string cookieName, string name, string defVal)
        {
            return defVal;
        }

        //
        // methode writeCookie
        //
        public override void WriteCookie(string cookieName, string key, string value)
        {
            // do nothing
        }

        //
        // methode redirected
        //
        public override Boolean IsRedirected
        { 
            get
            {
                return false;
            }
        }

        //
        // methode setExpirationTime
        //
        public override VallaraTimestamp Expires
        {
            set
            {
                // do nothing
            }
        }

        //
        // methode setReponseHeader
        //
        public override void SetResponseHeader (string headerName,  string headerValue)
        {
            // do nothing;
        }

        //
        // Methode Download
        //
        public override void Download(string fileName)
        {
            // this is a dummy function from debuging support
        }

        //
        // virtual method hasJSSupport
        //
        public override bool HasJSSupport
        {
            // Always true; assignments are ignored.
            get { return true;}
            set
            {
                // do nothing
            }
        }

        //
        // virtual method hasCSSSupport
        //
        public override bool HasCssFileSupport
        {
            get { return _supportCssFile;}
            set
            {  
                // The only support flag here that can be changed.
                _supportCssFile = value;
            }
        }


        //
        // methode filterFileEntry
        //
        public override FileEntry FilterFileEntry(FileEntry fe)
        {
            // Every entry is passed through unchanged.
            return fe;
        }
        

        //
        // Methode
        //
        public override Stream OutputStream
        {
            get
            {
                // Opens the writer for the current mode if needed. Unlike Write(byte[]), it does
                // not flush buffered text before handing out the base stream.
                _initStream();
                return _writer.BaseStream;
            }
        }
        //
        // Methode
        //
        public override Boolean HasStreamSupport
        {
            get
            {
                return true;
            }
        }
        //
        // Methode
        //
        public override void RegisterRenderingResult(object result)
        {
        }

        //
        // Methode
        //
        public void Exec()
        {
            try
            {
                // Hands the output file path to Process.Start so it opens outside the program. Any
                // failure is logged and not rethrown.
                Process.Start(LocalOutputPath);
            }
            catch(Exception e)
            {
                VallaraLog.Exception(e);

            }
        }

        //
        // Methode
        //
        public override string AcceptLanguage
        {
            // Fixed language tag, independent of any request.
            get {return "fr_FR";}
        }

        //
        // methode
        //
        public override void ToggleSecureMode()
        {
            // this is a dummy Function
        }

        //
        // methode
        //
        public override Boolean NeedSecuritySwitch
        {
            // The debug connector never reports a secure channel, and IsSecure also returns false.
            get{ return false;}
        }

        //
        // methode
        //
        public override Boolean IsOutputEditable
        {
            get { return false;}
            set {} // do nothing
        }

        //
        // methode
        //
        public override string ContentType
        {
            // Stored only; the file output does not use it.
            get{ return _contentType;}
            set{ _contentType = value;}
        }

        //
        //methode beginRendering
        //
        public override void BeginRendering()
        {
            //dummy function
        }

        //
        //methode endRendering
        //
        public override void EndRendering()
        {
            // dummy fonction
        }

        //
        // methode isSecure
        //
        public override Boolean IsSecure()
        {
            return false;
        }

        //
        // methode getSessionVar
        //
        public override Object GetSessionVar(string key)
        {
            // Every key gives an empty string, never null.
            return "";
        }

        public abstract class Factory
        {
            public IEngineExtender GetExtender(string contextName, Object param)
            {
                // Always returns null, whatever the context name or parameter.
                return null;
            }
        }
    }
}
