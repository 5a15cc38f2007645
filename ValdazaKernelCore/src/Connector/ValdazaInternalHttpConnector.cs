/*
 * Runs engine requests in-process with caller-supplied query and form values, kept in
 * NameValueCollections that can be replaced through QueryStringValues and FormValues. Output goes
 * through one lazily created writer, either into a MemoryStream when UseMemoryStream is set or
 * into a file under LocalSitePath. The Stream property exposes it after rendering. SetAction
 * publishes the action as a query value, and SetSessionKey changes the session key reported to the
 * engine. Loader-monitor callbacks print to the console, and most web-specific members return
 * fixed values or do nothing.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.SessionState;

using System.IO;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Http;

using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Connector {
	public class ValdazaInternalHttpConnector : ValdazaConnector, ValdazaLoaderMonitor,Valdaza.Kernel.Core.CoreInterface.IEngineExtender {

		public abstract class Factory {
			public IEngineExtender GetExtender(string contextName,object param) {
				return null;
			}
		}

		private NameValueCollection _getVars;
		private NameValueCollection _postVars;


		/* state vars */
		private bool _debugMode;
		private StreamWriter _writer;
		private Stream _stream;

		/// <summary>
		/// Read only when the writer is first created, so it must be set before the first write or
		/// OutputStream access to take effect.
		/// </summary>
		private bool _useMemeoryStream;


		public ValdazaInternalHttpConnector(string virtualName,string siteName) {
			_getVars = new System.Collections.Specialized.NameValueCollection();
			_postVars = new System.Collections.Specialized.NameValueCollection();
			_siteName=siteName;
			_virtualName=virtualName;
			_supportCssFile=true;
		}

		public bool UseMemoryStream {
			get {return _useMemeoryStream;}
			set {_useMemeoryStream=value;}
		}
		/// <summary>
		/// Null until output starts; in memory mode it is the MemoryStream holding the rendered
		/// bytes.
		/// </summary>
		public Stream Stream {
			get {return _stream;}
		}

		public override string StringArg(string name) {
			return StringArg (name,null);
		}

		public override string StringArg(string name,string defaultValue) {
			object objResult=null;
			// Query values are checked before form values, so a name present in both returns the
			// query value. A name with several values returns them comma-joined, as the
			// NameValueCollection indexer does.
			lock(_getVars){
				objResult = _getVars[name];
				if(objResult!=null){
					return (string) objResult;
				}
			}
			lock(_postVars){
				objResult = _postVars[name];
				if(objResult!=null){
					return (string) objResult;
				}
			}
			return defaultValue;
		}
		/// <summary>
		/// Defaults to "s1"; SetSessionKey changes both SessionId and SessionKey.
		/// </summary>
		private string _sessionKey="s1";
		public string SessionId {
			get {return _sessionKey;}
		}
		override public string SessionKey {
			get {return _sessionKey;}
		}
		public void SetSessionKey(string key){
			_sessionKey=key;
		}
		override public VallaraHttpSession.Context GetContext(string key) {
			return null;
		}			    
		override public string SiteName {
			get { return _siteName;}
			set {}
		}
		override public string DefaultPath {
			// Unlike RequestUrl, this includes the configured web server port.
			get {return "http://"+ValdazaEnvironment.WebServerUri+":"+ValdazaEnvironment.WebServerPort+"/index.asp";}
		}
		override public string RequestUrl {
			get {
				// The action goes in unencoded, and an empty action still adds
				// "__valdaza_action=&" because _action starts as "".
				string result="http://"+ValdazaEnvironment.WebServerUri+"/"+_virtualName+"/"+_siteName+"/default.asp?";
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
        private string _contentType="";

		private void _initStream() {
			// Once created, the writer is reused until Close drops it.
			if(_writer!=null)return;
			if(_useMemeoryStream){
				_stream = new MemoryStream();
				_writer = new StreamWriter(_stream);
			}else{
				InitOutputFileName();
				_writer = new StreamWriter(LocalOutputPath,false);
				// In file mode Stream refers to the file's stream, which Close later closes.
				_stream = _writer.BaseStream;
			}
		}

		override public void Write(string s) {
			_initStream();
			_writer.Write(s);
		}
		override public void Write(byte[] data) {
			_initStream();
			// Flushes buffered text first so it precedes the raw bytes in the stream.
			_writer.Flush();
			_writer.BaseStream.Write(data,0,data.Length);
		}
		override public void Close() {
			// In memory mode nothing is closed, so Stream stays readable afterwards. Text still
			// buffered in the writer reaches the MemoryStream only after Flush.
			if(_useMemeoryStream)return;
			if (_writer != null) {
				_writer.Close();
			}
			// File mode drops the writer, but the output name is kept, so a later write reopens
			// and overwrites the same file.
			_writer=null;
		}
		override public void Flush() {
			if (_writer != null) {
				_writer.Flush();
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
		public void SetAction(string action) {
			_setAction(action);
		}

		/// <summary>
		/// The action is also published as the "__valdaza_action" query value so StringArg sees it.
		/// Empty or null removes it.
		/// </summary>
		private void _setAction(string action) {
			_action=action;
			lock(_getVars){
				if (!String.IsNullOrEmpty(_action)) {
					_getVars["__valdaza_action"] = _action;
				} else {
					_getVars.Remove("__valdaza_action");
				}
			}
		}
		public override void Download(string fileName, System.Text.Encoding encoding) {
		}
		/// <summary>
		/// Replacing the collection also changes what StringArg and SetAction use, since both read
		/// the field directly.
		/// </summary>
		public override System.Collections.Specialized.NameValueCollection QueryStringValues {
			get { return _getVars;}
			set { _getVars=value;}
		}
		public override System.Collections.Specialized.NameValueCollection FormValues {
			get { return _postVars;}
			set { _postVars=value;}
		}

		public override System.Web.HttpCookie GetCookie (string name, bool isWritable) {
			return null;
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
		public override Stream OutputStream {
			get {
				_initStream();
				return _writer.BaseStream;
			}
		}
		public override bool HasStreamSupport {
			// Reports stream support, so output can be taken through OutputStream.
			get {return true;}
		}
		public override void RegisterRenderingResult(object result) {
			// Do nothing
		}

		/* extended methode */
		public void Exec() {
			try {
				// Asks the operating system to open the output file with its default handler;
				// failures are logged, not thrown. In memory mode the path may name no written
				// file.
				System.Diagnostics.Process.Start (LocalOutputPath);
			} catch (Exception e) {
				VallaraLog.Exception (e);
			}
		}

		/* Accept-Language	pt-pt;q=1.0, en;q=0.7, *;q=0.3 */
		override public string AcceptLanguage {
			// A fixed locale, regardless of the caller.
			get { return "fr_FR"; }
		}
		override public void ToggleSecureMode() {
		}
		override public bool IsOutputEditable {
			get {return false;}
			set {}
		}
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
