/*
 * Adapts a web request context to the connector interface, so rendering code can read arguments,
 * cookies and session data and write output for an HTTP response. Output normally goes to the
 * response. In sub-render mode it goes to a local file opened by _initStream, and when debug mode
 * is on each write is also copied to debugValdaza.txt. Arguments that VerifyCollection recovers
 * from keys holding a whole query string are kept in _requestCol and take precedence over the
 * context's own values. Secure-mode changes are only recorded by ToggleSecureMode and
 * EndRendering; the next Flush turns a pending change into a JavaScript redirect.
 */
namespace Valdaza.Kernel.Core.Connector
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Web;
	using System.Text;
	using System.IO;

	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Http;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.DateTime;

	using Valdaza.Kernel.Core.FileManager;
	using Valdaza.Kernel.Core.Server;
	using Valdaza.Kernel.Tools.Config;
	
	public class ValdazaHttpConnector : ValdazaConnector
	{
		VallaraHttpContext _context;
		/// <summary>
		/// The requested security of the connection. _calcSecureMode forces it to false when HTTPS
		/// is disabled in configuration, and Flush and Close reset it.
		/// </summary>
		bool _needSecureMode;
		/// <summary>
		/// True while a redirect to the other scheme is pending. _calcSecureMode sets it, and
		/// _toggleSecure, Flush and Close clear it.
		/// </summary>
		bool _needSecuritySwitch;
		string _siteName;
		string _sitePath;
		string _returnPage;
		StreamWriter _debugStream;
		Stream _subStream;
		/// <summary>
		/// File writer for sub-render output. _initStream creates it on first use, and Close closes
		/// and clears it, so the next sub-render opens the file again and overwrites it.
		/// </summary>
		StreamWriter _subWriter;
		Stream _currentStream;
		/// <summary>
		/// Starts from the environment setting; BeginRendering can only raise it to true.
		/// </summary>
		private bool _debugMode = ValdazaEnvironment.DebugHttpStream;
		bool _domainRedirect;
		/// <summary>
		/// Holds the arguments parsed by _verifyCollection. Both StringArg overloads check it
		/// before the context, so its values override the request's own ones.
		/// </summary>
		VallaraHashtable _requestCol;

		public VallaraHttpContext Context
		{
			get
			{
				return _context;
			}
		}

		public override string HtmlEncode(string st)
		{
			return HttpUtility.HtmlEncode(st);
		}

		public override string HtmlDecode(string st)
		{
			return HttpUtility.HtmlDecode(st);
		}

		/// <summary>
		/// Encodes with ISO-8859-1 rather than UTF-8, so é becomes %e9 instead of %c3%a9; UrlDecode
		/// reads that form back with the same encoding.
		/// </summary>
		public override string UrlEncode(string st)
		{
			Encoding encoding = Encoding.GetEncoding("iso-8859-1");
			return HttpUtility.UrlEncode(st, encoding);
		}

		public override string UrlDecode(string st)
		{
			Encoding encoding = Encoding.GetEncoding("iso-8859-1");
			return HttpUtility.UrlDecode(st, encoding);
		}

		public override string unescape(string st)
		{
			return Microsoft.JScript.GlobalObject.unescape(st);
		}
		
		public VallaraHttpSession.Context SessionContext
		{
			get
			{
				VallaraHttpSession session = _context.Session;
				return session.GetContext(_siteName);
			}
		}

		public ValdazaHttpConnector(VallaraHttpContext context)
		{
			_context = context;
			_needSecureMode = false;
			_needSecuritySwitch = false;
			_requestCol = new VallaraHashtable();
			_siteName = _context.SiteName;
		}

		public string SitePath
		{
			get
			{
				// Under domain redirect the getter returns an empty prefix, while RealSitePath
				// still returns the stored value.
				if (_domainRedirect)
				    return "";
				else
				    return _sitePath;
			}
			set
			{
				_sitePath = value;
				// Adds a leading slash, so "shop" is stored as "/shop"; null and empty values are
				// stored as given.
				if ((_sitePath != null) && (_sitePath.Length > 0) && !_sitePath.StartsWith("/"))
					_sitePath = "/" + _sitePath;
			}
		}

		public string RealSitePath
		{
			get
			{
				return _sitePath;
			}
		}

		public override string SiteName
		{
			set
			{
				_siteName = value;
			}
			get
			{
				return _siteName;
			}
		}

		public string SessionId
		{
			get
			{
			    return _context.SessionId;
			}
		}
		
		public bool DomainRedirect
		{
			set { _domainRedirect = value; }
			get { return _domainRedirect; }
		}
			
		public override string SessionKey
		{
			get
			{
			    return _context.SessionKey;
			}
		}

		public override VallaraHttpSession.Context GetContext(string key)
		{
			return _context.GetContext(key);
		}

		public override string StringArg(string arg, string defValue)
		{
			// A value recovered by VerifyCollection wins. The context lookup, with its default,
			// runs only when the key is absent from _requestCol.
			string val =(string)_requestCol[arg];
			if (val == null)
				val = _context.StringArg(arg, defValue);
			return val;
		}

		public override NameValueCollection QueryStringValues
		{
			get
			{
				return _context.QueryStringValues;
			}
			set
			{
			}
		}
		
		public override NameValueCollection FormValues
		{
			get
			{
				return _context.FormValues;
			}
			set
			{
			}
		}

		public override void Write(string st)
		{
			// In sub-render mode the text goes to the file writer that _initStream opens, so
			// OutputStream or Write(byte[]) must have run first. No debug copy is written in this
			// mode.
			if (SubRenderMode)
			{
				_subWriter.Write(st);
				return; 
			}

			_context.Write(st);
			if (_debugStream != null)
				_debugStream.Write(st);
		}

		public override void Write(byte[] data)
		{
			_initStream();
			// Flushing the text writer first keeps earlier buffered text ahead of these bytes in
			// the file; the debug file below is ordered the same way.
			if (SubRenderMode)
				_subWriter.Flush();
			_currentStream.Write(data, 0, data.Length);
			if (_debugStream != null)
			{
				_debugStream.Flush();
				_debugStream.BaseStream.Write(data, 0, data.Length);
			}
		}

		public override void Close()
		{
			if (SubRenderMode == true)
			{
				if (_subWriter != null)
					_subWriter.Close();
				_subWriter = null;
			}
			else
				_context.Close();
			
			// Clearing both flags drops any secure switch still pending, so a later Flush emits no
			// redirect.
			_needSecureMode = false;
			_needSecuritySwitch = false;

			if (_debugStream != null)
				_debugStream.Close();
		}


		private bool _toggleSecure()
		{
			// Returns false and writes nothing when no switch is pending. The flag is cleared
			// before writing, so the script is emitted only once.
			if (_needSecuritySwitch == false)
				return false;
			
			_needSecuritySwitch = false;
			string s = (_needSecureMode == true)?"https://":"http://";

			_context.Write("<script language='JavaScript'>");

			string host = _context.Request.Url.Host;
			string fullPath = host + "/" + SitePath;;
			// A switch to HTTPS always targets host plus SitePath, which is just the host and a
			// slash under domain redirect. A switch back prefers ReturnPage when it is set.
			if (_needSecureMode == true)
			{
				_context.Write("if (parent.parent!=null)");
				_context.Write("   parent.parent.location = '" + s + fullPath + "';");
				_context.Write("else");
				_context.Write("   parent.location = '" + s + fullPath + "';");
			}
			else if (_returnPage != null && _returnPage.Length > 0)
			{
				_context.Write("if (parent.parent!=null)");
				_context.Write("\tparent.parent.location = '" + s + _returnPage + "';");
				_context.Write("else");
				_context.Write("\tparent.location = '" + s + _returnPage + "';");
			}else
			{
				_context.Write("if (parent.parent!=null)");
				_context.Write("\tparent.parent.location = '" + s + fullPath + "';");
				_context.Write("else");
				_context.Write("\tparent.location = '" + s + fullPath + "';");
			}
			_context.Write("</script>");
			// The script goes through the context even in sub-render mode, never into the
			// sub-render file.
			_context.Flush();
			
			return true;
		}


		public override void Flush()
		{
			// Any pending secure-switch script is written before the rest of the output is
			// flushed.
			_toggleSecure();
			if (SubRenderMode == true)
				_currentStream.Flush();
			else
				_context.Flush();
			_needSecureMode = false;
			_needSecuritySwitch = false;
		}

		public override string Device
		{
			get
			{
				return base.Device;
			}
			set
			{
				base.Device = value;
			}
		}

		public override string UserAgent
		{
			set
			{
				//Nothing to do
			}
			get
			{
				return _context.UserAgent;
			}
		}

		public override HttpCookie GetCookie(string name, bool isWritable)
		{
			return _context.GetCookie(name, isWritable);
		}

		public override string StringArg(string arg)
		{
			string val =(string)_requestCol[arg];
			if (val == null)
				val = _context.StringArg(arg);
			return val;
		}

		public override void AbandonSession()
		{
			_context.AbandonSession();
		}

		public override void Redirect(string st)
		{
			_context.Redirect(st);
		}

		public override string ReadCookie(string cookieName, string name, string defVal)
		{
			return _context.ReadCookie(cookieName, name, defVal);
		}

		public override void WriteCookie(string cookieName, string key, string value)
		{
			_context.WriteCookie(cookieName, key, value);
		}

		public override bool IsRedirected
		{
			get 
			{
				return _context.IsRedirected;
			}
		}

		public override string RequestUrl
		{
			get
			{
				return _context.RequestUrl;
			}
		}

		public override VallaraTimestamp Expires
		{
			set
			{
				_context.Expires = value;
			}
		}

		public override string ContentType
		{
			set
			{
				// Ignored in sub-render mode, where output goes to a file rather than the
				// response; the getter always returns an empty string.
				if (SubRenderMode)
					return;
				_context.ContentType = value;
			}
			get
			{
				return "";
			}
		}

		public override void SetResponseHeader(string headerName, string headerValue)
		{
			_context.SetResponseHeader(headerName, headerValue);
		}

		public override string DefaultPath
		{
			get
			{
				if (_domainRedirect)
				{
					// Strips the site path prefix, ignoring case: with _sitePath "/shop" and a
					// default path "/Shop/start", the result is "/start".
					string defPath = _context.DefaultPath;
					if (defPath.StartsWith(_sitePath, System.StringComparison.InvariantCultureIgnoreCase))
						defPath = defPath.Substring(_sitePath.Length);
					return defPath;
				}
				else
					return _context.DefaultPath;
			}
		}

		public override void Download(string fileName)
		{
			Download(fileName, null);
		}

		public override void Download(string fileName, Encoding encoding)
		{
			_context.Download(fileName, encoding);
		}


		public override bool HasJSSupport
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public override FileEntry FilterFileEntry(FileEntry fe)
		{
			return fe; //return file entry with an absolute address
		}

		public override bool HasCssFileSupport
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		private void _initStream()
		{
			// InitOutputFileName runs first, so LocalOutputPath is set before the file is opened.
			// The writer replaces any existing file and is reused while it stays open.
			InitOutputFileName();
			if (SubRenderMode == true)
			{
				if (_subWriter == null)
					_subWriter = new System.IO.StreamWriter(LocalOutputPath, false); 
				_subStream = _subWriter.BaseStream;
				_currentStream = _subStream;
			}else
				_currentStream = _context.OutputStream;
		}

		public override Stream OutputStream
		{
			get
			{
				_initStream();
				return _currentStream;
			}
		}

		public override bool HasStreamSupport
		{
			get
			{
				// Reports no stream support whenever debug mode is on, including when
				// BeginRendering turned it on for this request.
				return _debugMode ? false : true;
			}
		}

		public override void RegisterRenderingResult(object result)
		{
		}

		public override string AcceptLanguage
		{
			get 
			{
			    return _context.AcceptLanguage;
			}
		}

		public override void ToggleSecureMode()
		{
			_needSecureMode = true;
			_calcSecureMode();
		}

		private void _calcSecureMode()
		{
			//If the application doesn't have SSL enabled, we just do that
			if (PrinoraHttpConfigContainer.IsHttpsEnabled == false)
				_needSecureMode = false;

			// A switch is flagged only when the connection differs from the wanted mode: on HTTP
			// with HTTPS enabled, ToggleSecureMode sets it. When the two match, a flag that is
			// already pending is left as it is.
			bool isSecure = _context.IsSecure;
			if (isSecure == _needSecureMode)
				return;
			_needSecuritySwitch = true;
		}

		public override bool NeedSecuritySwitch
		{
			get
			{
				return _needSecuritySwitch;
			}
		}

		public string ReturnPage
		{
			set { _returnPage = value; }
		}

		public override bool IsOutputEditable
		{
			set { }
			get { return false; }
		}

		public override void BeginRendering()
		{
			// A debugMode query argument on a local request can turn debugging on for one request,
			// but it cannot turn off the environment setting.
			if (_debugMode == false)
				_debugMode = _context.Request.IsLocal && _context.StringArg("debugMode", null) != null;
			if (_debugMode)
				_debugStream = new System.IO.StreamWriter(LocalSitePath + "\\debugValdaza.txt", false);
		}

		public override void EndRendering()
		{
			// Without a ToggleSecureMode since the last Flush or Close, _needSecureMode is false,
			// so a page rendered over HTTPS flags a switch back to HTTP.
			_calcSecureMode();
		}

		public void VerifyCollection()
		{
			//With iPhone, the QueryStringValue or FormValue can
			//have multiple entry in the HTML rendering
			_verifyCollection(_context.QueryStringValues);
			_verifyCollection(_context.FormValues);
			
		}

		private void _verifyCollection(NameValueCollection col)
		{
			if (col == null)
				return;
			
			IEnumerator itKeys = col.Keys.GetEnumerator();		
			while (itKeys.MoveNext())
			{
				string key = (String)itKeys.Current;
				if (key != null)
				{
					int pos = key.IndexOf("=");
					if (pos < 0)
						continue;
					// A key such as "a=1&b=2" yields a="1" and b="2". Pieces without '=' are
					// ignored, values are stored without URL decoding, and a later name overwrites
					// an earlier one.
					VallaraTokenizer token = new VallaraTokenizer(key, "&");
					while (token.MoveNext())
					{
						string sToken = token.CurrentToken;
						pos = sToken.IndexOf("=");
						if (pos >= 0)
						{
							string att = sToken.Substring(0, pos);
							string val = sToken.Substring(pos + 1);
							_requestCol[att] =  val;
						}
					}
				}
			} 
		}

		public HttpFileCollection FileCollection
		{
			get
			{
				return _context.Request.Files;
			}
		}
		
		public override bool IsSecure()
		{
			return _context.IsSecure;
		}

		public override object GetSessionVar(string key)
		{
			return _context.GetSessionVar(key);
		}
	}
} // End of Valdaza.Kernel.Core.Connector
