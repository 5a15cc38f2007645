/*
 * Defines the abstract request/response surface the engine renders through: request arguments,
 * cookies, session access, output writing, downloads, redirects and client capability flags.
 * Subclasses implement most members; the base keeps a small amount of shared state, namely the
 * device, the predefined file name, the local site path, the sub-render flag and the output file
 * name. InitOutputFileName derives the output file name from that state, and LocalOutputPath joins
 * it to the site path, so subclasses call InitOutputFileName before opening an output file.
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

using Valdaza.Kernel.Core.FileManager;

namespace Valdaza.Kernel.Core.Connector {
	abstract public class ValdazaConnector {
		abstract public bool IsSecure();
		abstract public HttpCookie GetCookie(string name,bool isWritable);
		abstract public string SiteName {
			get;
			set;
		}
		abstract public string SessionKey {
			get;
		}
		abstract public Valdera.Kernel.Http.VallaraHttpSession.Context GetContext(string key);
		abstract public string StringArg(string arg,string defValue);
		abstract public System.Collections.Specialized.NameValueCollection QueryStringValues {
			get;
			set;
		}
		abstract public System.Collections.Specialized.NameValueCollection FormValues {
			get;
			set;
		}
		abstract public void Write(string st);
		abstract public void Write(byte[] data);
		abstract public void Close();
		abstract public void Flush();
		abstract public string StringArg(string arg);
		abstract public void AbandonSession();
		abstract public void Redirect(string st);	
		abstract public string ReadCookie(string cookieName,string name,string defVal);
		abstract public void WriteCookie(string cookieName,string key,string value);
		abstract public bool IsRedirected { 
			get; 
		}
		abstract public string RequestUrl { 
			get;
		}
		abstract public Valdera.Kernel.DateTime.VallaraTimestamp Expires {
			set;
		}
		abstract public string ContentType {
			get;set;
		}

		abstract public void SetResponseHeader(string headerName,string headerValue);
		/// <summary>
		/// When set, InitOutputFileName uses this base name instead of a random one.
		/// </summary>
		private string _predefineFileName=null;
		public string PredefineFileName {
			set {_predefineFileName=value;}
			get {return _predefineFileName;}
		}
		abstract public string DefaultPath {
			get;
		}
		private string _localSitePath=null;
		public string LocalSitePath {
			get {return _localSitePath;}
			set {_localSitePath=value;}
		}
		abstract public void Download(string fileName);
		abstract public void Download(string fileName,System.Text.Encoding encoding);
		abstract public bool HasJSSupport {
			get;
			set;
		}
		abstract public bool HasCssFileSupport {
			get;
			set;
		}
		private bool _subRenderMode=false;
		/// <summary>
		/// Virtual, so a subclass can react to the switch; InitOutputFileName reads the backing
		/// field directly.
		/// </summary>
		public virtual bool SubRenderMode {
			get {return _subRenderMode;}
			set {_subRenderMode = value;}
		}
		private string _outputFileName=null;
		public string OutputFileName {
			get {return _outputFileName;}
			set {_outputFileName=value;}
		}
		/// <summary>
		/// Joins with a backslash; for example, site path "C:\site" and name "out_42.html" give
		/// "C:\site\out_42.html". A null part concatenates as empty text.
		/// </summary>
		public string LocalOutputPath {
			get {
				return _localSitePath+"\\"+_outputFileName;
			}
		}
		/* init file name with appropriate value */
		protected void InitOutputFileName() {
			// The name is chosen once and kept until something sets OutputFileName back to null.
			if (_outputFileName == null) {
				string suffix = "html";
				// The device picks the extension: "excel" gives xls, "pdf" gives pdf, "swf" gives
				// swf, and any other device gives html.
				if (_device.Equals("excel")) {
                    suffix = "xls";
				} else if (_device.Equals("pdf")) {
                    suffix = "pdf";
				}else if (_device.Equals("swf")) {
                    suffix = "swf";
				} else {
                    suffix = "html";
				}
                // A null prefix concatenates as empty text, so a normal render is named like
                // "out_123.html" and a sub-render like "outSub_123.html".
                string prefix=null;
				if(_subRenderMode){
					prefix="Sub";
				}
                // A predefined name such as "report" with device "pdf" becomes "report.pdf", with
                // no random part and no "Sub" prefix.
                if(_predefineFileName!=null){
                    _outputFileName=_predefineFileName+"."+suffix;
                }else{
                    _outputFileName="out"+prefix+"_"+new System.Random().Next()+"."+suffix;
                }
			}
		}
		abstract public Valdaza.Kernel.Core.FileManager.FileEntry FilterFileEntry(Valdaza.Kernel.Core.FileManager.FileEntry fe);
		abstract public Stream OutputStream {
			get;
		}
		abstract public bool HasStreamSupport {
			get;
		}
		abstract public void RegisterRenderingResult(object result);
		/// <summary>
		/// These encoding helpers throw VallaraException unless a subclass overrides them.
		/// </summary>
		virtual public string UrlEncode(string st) {
			throw new VallaraException ("NIY");
		}
		virtual public string UrlDecode(string st) {
			throw new VallaraException ("NIY");
		}

		virtual public string HtmlEncode(string st) {
			throw new VallaraException ("NIY");
		}
		virtual public string HtmlDecode(string st) {
			throw new VallaraException ("NIY");
		}
		virtual public string unescape(string st) {
			throw new VallaraException ("NIY");
		}
		
		virtual public string Device {
			get {return _device;}
			set {_device=value;}
		}
		abstract public string AcceptLanguage {
			get;
		}
		abstract public void ToggleSecureMode();
		abstract public bool NeedSecuritySwitch {
			get;
		}
		abstract public bool IsOutputEditable {
			get;
			set;
		}
		abstract public void BeginRendering();
		abstract public void EndRendering();
		/// <summary>
		/// Reads and writes the same field as Device, so setting the user agent also changes the
		/// device and therefore the output file extension.
		/// </summary>
		virtual public string UserAgent {
			get {return _device;}
			set {_device=value;}
		}
		/// <summary>
		/// The default device is "html", which gives the html suffix.
		/// </summary>
		private string _device="html";
		abstract public object GetSessionVar(string key);
	}
}
