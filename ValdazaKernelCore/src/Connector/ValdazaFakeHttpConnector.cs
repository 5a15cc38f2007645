/*
 * Serves engine requests from a console loop without a web server. Request parameters live in a
 * hashtable of string arrays, and output goes to files under LocalSitePath. Separate writers
 * handle main and sub rendering, and SubRenderMode picks between them on each write. Go runs the
 * loop: it processes a request through ValdazaServer, then shows a menu whose choices edit the
 * debug flag and the action in the parameter table that StringArg reads. Loader-monitor callbacks
 * only print to the console, and most web-specific members return fixed values or do nothing.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections.Specialized;
using Valdera.Kernel.Http;
using Valdera.Kernel.Collections;

using Valdera.Kernel.Core;

using System.IO;
using System.Text;

using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Core.FileManager;

namespace Valdaza.Kernel.Core.Connector {
	public class ValdazaFakeHttpConnector : ValdazaConnector, ValdazaLoaderMonitor,Valdaza.Kernel.Core.CoreInterface.IEngineExtender {
		/// <summary>
		/// GetExtender returns null for every context name and parameter.
		/// </summary>
		public abstract class Factory {
			public IEngineExtender GetExtender(string contextName,object param) {
				return null;
			}
		}
		/// <summary>
		/// Each value is a string array; both StringArg overloads return only its first element.
		/// </summary>
		private Valdera.Kernel.Collections.VallaraHashtable _parameters;


		/* state vars */
		private bool _debugMode;
		private StreamWriter _mainWriter;
		private StreamWriter _subWriter;
		private StreamWriter _writer;
		public ValdazaFakeHttpConnector(string virtualName,string siteName) {
			_parameters=new Valdera.Kernel.Collections.VallaraHashtable();
			_siteName=siteName;
			_virtualName=virtualName;
			_supportCssFile=true;
			// Sets a process-wide FileManager flag, not a per-connector one, so creating this
			// connector switches file management into debug mode for everything.
			FileManager.FileManager.IsDebugMode = true;
		}
		public override string StringArg(string name, string defaultValue) {
			object obj=null;
			// The table is read under its SyncRoot, the same lock _setAction takes when it changes
			// the action entry.
			lock(_parameters.SyncRoot){
				obj=_parameters[name];
			}
			if(obj == null){
				return defaultValue;
			}else{
				return ((string[])obj)[0];
			}
		}

		/// <summary>
		/// The session id and key are the fixed value "s1", so every request shares one session.
		/// </summary>
		public string SessionId {
			get {return "s1";}
		}
		override public string SessionKey {
			get {return "s1";}
		}
		override public VallaraHttpSession.Context GetContext(string key) {
			return null;
		}
		override public string SiteName {
			get { return _siteName;}
			set {}
		}
		override public string DefaultPath {
			get {return "";}
		}
		public VallaraHashtable Args {
			get { return _parameters;}
		}
		override public string RequestUrl {
            get {
                // The action is inserted as is, without URL encoding. Because _action starts as ""
                // rather than null, "__valdaza_action=&" appears even with no action; action "x"
                // with debug on gives
                // "...default.asp?__valdaza_action=x&__valdaza_debugMode=true&".
                string result = "http://"+ValdazaEnvironment.WebServerUri+"/"+_virtualName+"/"+_siteName+"/default.asp?";
				if(_action!=null){
					result+="__valdaza_action="+_action+"&";
				}
				if(_debugMode){
					result+="__valdaza_debugMode=true&";
				}
				return result;
			}
		}

		/* state */
		private string _action="";
		private string _siteName="";
		private string _virtualName="";
		private string _contentType = "";

		/// <summary>
		/// SubRenderMode picks which writer is used, so switching it between writes sends output to
		/// the other file. A writer opened while the other one is open gets an output name of its own.
		/// </summary>
		private void _initStream() {
			// Example: the main writer is open on "out_5.html" and SubRenderMode turns on, so the
			// name is cleared and the sub writer gets a new file such as "outSub_9.html".
			// Switching back to main does not reset the name, so OutputFileName and Exec then
			// point at the sub file.
			if((SubRenderMode ? _subWriter : _mainWriter) == null && (_subWriter != null || _mainWriter != null)){
				OutputFileName = null;
			}
			InitOutputFileName();
			if(SubRenderMode){
				if(_subWriter == null){
					// Opens with append false, so an existing file at that path is overwritten.
					_subWriter = new StreamWriter(LocalOutputPath,false);
				}
				_writer = _subWriter;
			}else{
				if(_mainWriter == null){
					_mainWriter = new StreamWriter(LocalOutputPath,false);
				}
				_writer = _mainWriter;
			}
		}

		override public void Write(string s) {
            _initStream();
			_writer.Write(s);
		}
		override public void Write(byte[] data) {
			_initStream();
			// Flushes buffered text first so it lands in the file before the raw bytes written to
			// the base stream.
			_writer.Flush();
			_writer.BaseStream.Write(data,0,data.Length);
		}
		/// <summary>
		/// Both writers are closed, and the cached writers are dropped, so a later
		/// render opens a new writer.
		/// </summary>
		override public void Close() {
			if (_mainWriter != null) {
				_mainWriter.Close();
			}
			if (_subWriter != null) {
				_subWriter.Close();
			}
			// OutputFileName is not reset, so the next write reopens the same path and overwrites
			// it.
			_writer=null;
			_mainWriter=null;
			_subWriter=null;
		}
		override public void Flush() {
			if (_writer != null) {
				_writer.Flush();
			}
		}

		/// <summary>
		/// Never returns. The first pass processes a request; after that, every menu choice except
		/// "0" only changes state, and "0" makes the next pass process again.
		/// </summary>
		public void Go(string masterKey) {
			bool noProcess=false;
			while (true) {
				System.Console.WriteLine("Process Request : ");
				if(!noProcess){
					ValdazaServer.Server.ProcessValdazaRequest(this,_siteName,masterKey);
				}
				noProcess=true;
				System.Console.WriteLine("Menu : ");
				System.Console.WriteLine("1) Toggle debug\t\t: " + _debugMode);
				System.Console.WriteLine("2) Change Action\t: " + _action);
				System.Console.WriteLine("3) goPage");
				System.Console.WriteLine("4) goSection");
				System.Console.WriteLine("0) Process request");
				System.Console.WriteLine("");
				System.Console.WriteLine("");
				System.Console.WriteLine("Waiting user input: ");
				string chosen = System.Console.ReadLine();
				if (chosen.ToLower().Equals("1")) {
					noProcess=true;
					_debugMode = !_debugMode;
					if (_debugMode) {
						// Stored as a one-element string array to match what StringArg expects.
						_parameters["__valdaza_debugMode"] = new String[] {"true"};
					} else {
						_parameters.Remove("__valdaza_debugMode");
					}
				}else if (chosen.ToLower().Equals("2")) {
					System.Console.WriteLine("enter the action:");
					string action = System.Console.ReadLine();
					noProcess=true;
					_setAction(action);
				}else if (chosen.ToLower().Equals("3")) {
					System.Console.WriteLine("enter the page:");
					string action = System.Console.ReadLine();
					noProcess=true;
					// The page name is placed inside single quotes to form an engine expression
					// such as "session.GoPage('home')" and sent as the action.
					_setAction("session.GoPage('"+action+"')");
				}else if (chosen.ToLower().Equals("4")) {
					System.Console.WriteLine("enter the section:");
					string action = System.Console.ReadLine();
					noProcess=true;
					_setAction("navigation.GoSection('"+action+"')");
				}else if (chosen.ToLower().Equals("0")) {
					noProcess=false;
				}
			}
		}

		public void RegisterDirectory(string directoryName) {
			System.Console.WriteLine("Register directory : "+directoryName);
		}
		public void LoadResource(string resourceName) {
			System.Console.WriteLine("LoadResource  : "+resourceName);
		}
		public void DelayLoadResource(string resourceName) {
			System.Console.WriteLine("DelayLoadResource  : "+resourceName);
		}
		public void CompileResource(string resourceName) {
			System.Console.WriteLine("CompileResource  : "+resourceName);
		}
		private void _setAction(string action) {
			_action=action;
			lock(_parameters.SyncRoot){
				// An empty action removes the parameter, but _action keeps the empty string, which
				// RequestUrl still prints.
				if (!String.IsNullOrEmpty(_action)) {
					_parameters["__valdaza_action"] = new String[] {_action};
				} else {
					_parameters.Remove("__valdaza_action");
				}
			}
		}
		
		public override void Download(string fileName, System.Text.Encoding encoding) {
		}

		public override System.Collections.Specialized.NameValueCollection QueryStringValues {
			get { return null;}
			set { }
		}
		public override System.Collections.Specialized.NameValueCollection FormValues {
			get { return null;}
			set { }
		}
		/* begin override methods */
		public override System.Web.HttpCookie GetCookie (string name, bool isWritable) {
			return null;
		}
		public override string StringArg(string name) {
			object obj=null;
			lock(_parameters.SyncRoot){
				obj=_parameters[name];
			}
			if(obj == null){
				return null;
			}else{
				return ((string[])obj)[0];
			}
		}
		public override void AbandonSession() {
		}
		public override void Redirect(string st) {
		}

		public override string ReadCookie(string cookieName,string name,string defVal) {
			return defVal;
		}
		public override void WriteCookie(string cookieName,string key,string value) {
		}
		public override bool IsRedirected {
			get {return false;}
		}
		public override Valdera.Kernel.DateTime.VallaraTimestamp Expires {
			set {}
		}
		public override void SetResponseHeader(string headerName,string headerValue) {
		}

		public override void Download(string fileName) {
			// Not implemented
		}
		public override bool HasJSSupport {
			get {return true;}
			set {}
		}
		bool _supportCssFile;
		public override bool HasCssFileSupport {
			get {return _supportCssFile;}
			set {_supportCssFile=value;}
		}

		public override FileEntry FilterFileEntry(Valdaza.Kernel.Core.FileManager.FileEntry fe) {
			return fe;
		}
		public override System.IO.Stream OutputStream {
			get {
				// Opens the writer for the current render mode if needed and hands out that
				// writer's base stream, bypassing its text buffer.
				_initStream();
				return _writer.BaseStream;
			}
		}
		public override bool HasStreamSupport {
			// Reports no stream support, even though OutputStream still returns the file stream.
			get {return false;}
		}
		public override void RegisterRenderingResult(object result) {
			// Do nothing
		}
		/* end override methods */

		/* extended methode */
		public void Exec() {
			try {
				// Asks the operating system to open the current output file with its default
				// handler; failures are logged, not thrown.
				System.Diagnostics.Process.Start (LocalOutputPath);
			} catch (Exception e) {
				VallaraLog.Exception (e);
			}
		}
		/* Accept-Language	pt-pt;q=1.0, en;q=0.7, *;q=0.3 */
		override public string AcceptLanguage {
			// A fixed locale, whatever the request would have sent.
			get { return "fr_FR"; }
		}
		override public void ToggleSecureMode() {
		}
		override public bool IsOutputEditable {
			get {return false;}
			set {}
		}
		/* content type */
		public override string ContentType {
			get { return _contentType; }
			set { _contentType=value; }
		}
		public override void BeginRendering() {
		}
		public override void EndRendering() {
		}
		/* end extended methode */

		override public bool IsSecure() {
			return false;
		}
		override public object GetSessionVar(string key) {
			// Every key yields an empty string, never null.
			return "";
		}
		public override bool NeedSecuritySwitch {
			get { return false; }
		}
	}
}
