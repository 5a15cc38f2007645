using System;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections;

using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using log4net;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.IO;
using Valdera.Kernel.Security;
using Valdera.Kernel.Threading;

namespace Valdera.Kernel.Http
{
	///<summary>
	///<title>ASP.NET to Kernel interface abstraction</title>
	///</summary>
	///
	///<code>
	///</code>
	///
	///<remind>
	///</remind>
	///
	public class VallaraHttpContext : VallaraObject
	{
		/// <summary>
		/// With stateful false, _session stays null and the session-dependent members behave as
		/// stateless. A null context leaves all request fields null.
		/// </summary>
		public VallaraHttpContext (HttpContext         context,
							   bool                stateful)
		{
			if (context != null)
			{
				_request		= context.Request;
				_response		= context.Response;
				_session		= stateful ? context.Session : null;
				_context		= context;
			}
			if (VallaraHttpApplication.Servlet != null && _request != null)
			{
				// No handler is looked up until the servlet exists and a request is present.
				_handler	= VallaraHttpApplication.Servlet.FindHandler (_request.Url.ToString());
			}
		}
		/// <summary>
		/// Gets the Context
		/// </summary>
		public HttpContext Context
		{
			get { return _context; }
		}
		/// <summary>
		/// Gets the site name associated with this request
		/// </summary>
		public string SiteName
		{
			get
			{
				// The result is the segment before the last one: "/app/site/page.asp" gives
				// "site", and "/page.asp" gives "". RequestUrl must contain a '/'.
				string url		= RequestUrl;
				int index		= url.LastIndexOf ('/');
				string rs		= url.Substring (0, index);

				index	= rs.LastIndexOf ('/');
				return rs.Substring (index + 1);
			}			
		}

		/// <summary>
		/// Gets the response
		/// </summary>
		public HttpResponse Response
		{
			get { return _response; }
		}

		#region Http Requests
		/// <summary>
		/// Extract a string argument from the http request
		/// </summary>
		/// <param name="name"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		public string StringArg (string name,
								 string def)
		{
			// check for explicit string argument
			string arg	= (string)_extraArgs[name];
			// Lookup order is extra args, then query string, then form. An empty value counts as
			// missing and falls through to the next source.
			if (!string.IsNullOrEmpty (arg)) return arg;

			// check whether the request query string contains such an argument
			arg	= _request.QueryString[name];
			if (!string.IsNullOrEmpty (arg)) return arg;

			// check whether the request form contains such an argument
			arg	= _request.Form[name];
			if (!string.IsNullOrEmpty (arg)) return arg;

			// default value
			return def;
		}

		/// <summary>
		/// Extract a string argument from the http request, raise error if not found.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string StringArg (string name)
		{
			// An argument absent from all three sources yields null.
			return StringArg (name, null);
		}		
		#endregion

		#region Http Response
		/// <summary>
		/// Gets the value of the specified request header
		/// </summary>
		/// <param name="name">The name of the request header whose value is returned.</param>
		/// <returns>Returns the string type value of the specified request header.</returns>
		public string GetRequestHeader (string name)
		{
			string h	= _request.Headers[name];
			// Header values are demangled only when MangleHeaders is on, mirroring
			// SetResponseHeader.
			return _mangleHeaders && h != null ? VallaraString.Demangle (h) : h;
		}
		public int GetIntRequestHeader (string name,
										int    defaultValue)
		{
			return VallaraInteger.Parse (GetRequestHeader (name), defaultValue);
		}
		/// <summary>
		/// Write a string over the current HTTP stream connection
		/// </summary>
		/// <param name="result"></param>
		public void WriteResponse (string result)
		{
			// The using block disposes _response.Output, so this suits a single, final write.
			using (TextWriter writer = _response.Output)
			{
				writer.Write (result);
			}
		}
		/// <summary>
		/// Appends an HTTP header with the specified name and value to the HTTP response.
		/// </summary>
		/// <param name="name">The name of the response header. (It can't contain Unicode characters. If we're authoring for 8-bit responses, it can't contain any non-ANSI characters.)</param>
		/// <param name="value">The value of the response header. (It can't contain Unicode characters. If we're authoring for 8-bit responses, it can't contain any non-ANSI characters.)</param>
		public void SetResponseHeader (string name, string value)
		{
			// Mangling takes precedence over the ASCII fallback. With the default flags the value
			// is sent unchanged.
			if (_mangleHeaders)				value = VallaraString.Mangle (value);
			else if (!_supportsUtf8Headers)	value = VallaraString.ToAscii (value);
			_response.AppendHeader (name, value);
		}
		/// <summary>
		/// Gets the User-Agent string of the web request.
		/// </summary>
		public string UserAgent
		{
			get
			{
				return GetRequestHeader ("User-Agent");				
			}			
		}
		/// <summary>
		/// Gets the Accept Language string of the web request.
		/// </summary>
		public string AcceptLanguage
		{
			get
			{
				return GetRequestHeader ("Accept-Language");				
			}			
		}
		/// <summary>
		/// Gets a value indicating whether the URL is secure (HTTPS).
		/// </summary>
		public bool IsSecure
		{
			get
			{
				return _request.IsSecureConnection;
			}
		}

		/// <summary>
		/// Gets the Uri object containing the URL of the current request using the default encoding.
		/// </summary>
		public Uri Url
		{
			get
			{
				return _request.Url;
			}			
		}

		/// <summary>
		/// Adds an extra (secret) string argument that will be accessible as if it were a normal request argument
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void AddStringArg (string  name,
								  string  value)
		{
			_extraArgs[name] 	= value;
		}

		/// <summary>
		///  Redirect to an url and download the result to the specified destination.
		/// </summary>
		/// <param name="fileName"></param>
		public void Download (string fileName)
		{
			Download (fileName, null);
		}
			
		/// <summary>
		///  Redirect to an url and download the result to the specified destination.
		/// </summary>
		/// <param name="fileName"></param>
		public void Download (string fileName, Encoding encoding)
		{
			int index					= fileName.LastIndexOf ('\\');
			int index2					= fileName.LastIndexOf ('/');

			// Only the name after the last '\' or '/' is kept: "C:\out\rep.csv" gives "rep.csv",
			// and with neither separator the whole string is used.
			string short_fileName		= fileName.Substring (Math.Max (index, index2) + 1);

			_response.ContentType 		= "unknown";
			if (encoding != null) _response.ContentEncoding		= encoding;
			_response.AppendHeader ("Content-Disposition", "attachement;filename=" + short_fileName);
			// The flag is set before copying, so IsRedirected is true even if reading the file
			// then fails.
			_redirected = true;
			try
			{
				using (TextReader reader = new StreamReader (fileName, Encoding.Default))
				{
					using (TextWriter writer = _response.Output)
					{
						string line;
						while ((line = reader.ReadLine ()) != null)
						{
							// The file is read as Encoding.Default and copied line by line with
							// WriteLine. Line endings become the writer's newline, and a final
							// newline is always added.
							writer.WriteLine (line);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Read failures are logged, not thrown, and the headers have already been set by
				// then.
				VallaraLog.Exception (ex);
			}
		}
			
		/// <summary>
		/// Redirect to a local ressource and download it.
		/// Even if content type is application/vnd.ms-excel,
		/// Excel won't work if the file header is not compound
		/// document. VallaraTypedFile or Xls creation in VallaraChartPie will
		/// ensure proper headers
		/// </summary>
		/// <param name="file2Read"></param>
		public void DownloadBinaryFile (string file2Read)
		{
			int index					= file2Read.LastIndexOf ('\\');
			int index2					= file2Read.LastIndexOf ('/');

			string filename				= file2Read.Substring (Math.Max (index, index2) + 1);

			_response.ContentType 		= "application/vnd.ms-excel";
			_response.AppendHeader ("Content-Disposition", "attachement;filename=" + filename);
			_redirected = true;
						
			// Unlike Download, errors opening or copying the file propagate to the caller.
			using (FileStream source	= System.IO.File.OpenRead (file2Read))
			{
				using (Stream output	= _response.OutputStream)
				{
					Int32	chunkSize	= 1024;
					Byte[] buffer 		= new Byte[chunkSize];
					int read;
					while ((read = source.Read (buffer, 0, chunkSize)) > 0)
					{
						output.Write (buffer, 0, read);
					}
				}
			}
		}
			
		/// <summary>
		/// Reading a string from a cookie.
		/// </summary>
		/// <param name="cookieName"></param>
		/// <param name="name"></param>
		/// <param name="defVal"></param>
		/// <returns></returns>
		public string ReadCookie (string cookieName,
								  string name,
								  string defVal)
		{
			HttpCookie cookie	= _request.Cookies[cookieName];
			if (cookie == null) return defVal;

			string val			= cookie.Values[name];
			// A missing cookie and a missing key both yield defVal.
			return val == null ? defVal : val;
		}

		/// <summary>
		/// Reading an integer from a cookie.
		/// </summary>
		/// <param name="cookieName"></param>
		/// <param name="name"></param>
		/// <param name="defVal"></param>
		/// <returns></returns>
		public int ReadCookieInt (string cookieName,
								  string name,
								  int    defVal)
		{
			string val = ReadCookie (cookieName, name, null);
			return val == null ? defVal : VallaraInteger.Parse (val, defVal);				
		}
		
		public bool ReadCookieBool (string cookieName,
								    string name,
								    bool   defVal)
		{
			string val = ReadCookie (cookieName, name, null);
			// Only the exact lowercase "true" reads as true.
			return val == null ? defVal : (val.Equals ("true"));				
		}
		
		/// <summary>
		/// Returning a cookie associated with a name 
		/// - creates one (cookiename) in the client if it does not exist.
		/// </summary>
		/// <param name="cookieName"></param>
		/// <returns></returns>
		public HttpCookie GetCookie (string cookieName)
		{
			return GetCookie (cookieName, true);
		}

		/// <summary>
		/// Returning a read-only cookie associated with a name 
		/// - creates one (cookiename) in the client if it does not exist.
		/// </summary>
		/// <param name="cookieName"></param>
		/// <returns></returns>
		public HttpCookie GetCookie (string cookieName,
									 bool   writable)
		{
			HttpCookie result = _request.Cookies[cookieName];
			// A read-only lookup returns null when the cookie is absent.
			if (!writable)
			{
				return result;
			}

			// create a cookie if missing
			if (result == null)
			{
				result	= new HttpCookie(cookieName);
				// The new cookie is added to the request collection so later lookups in this
				// request find the same object.
				_request.Cookies.Add (result);
			}
			return result;
		}

		/// <summary>
		/// Write a (key, value) pair in a cookie.
		/// define a default expire timestamp to 1 year from the call
		/// This method will alter or CREATE a cookie to keep a user setting
		/// this should be the case only when the user provides a setting
		/// theme, language, print page ... THIS IS ANNOYING
		/// </summary>
		public void WriteCookie (string cookieName,
								 string key,
								 string value)
		{
			HttpCookie cookie = GetCookie (cookieName, true);
			cookie.Values.Set (key, value);
			// 31536000 seconds is 365 days.
			cookie.Expires = System.DateTime.Now.AddSeconds(31536000);
			_response.Cookies.Add (cookie);
		}

		public void WriteCookie (string cookieName,
								 string key,
								 string value,
								 System.DateTime expires)
		{
			HttpCookie cookie = GetCookie (cookieName, true);
			cookie.Values.Set (key, value);
			cookie.Expires = expires;
			_response.Cookies.Add (cookie);
		}
		
		public void SaveCookie (HttpCookie cookie)
		{
			_response.Cookies.Add (cookie);
		}
			
		/// <summary>
		/// define the html response Content Type
		/// </summary>
		public string ContentType
		{
			set {_response.ContentType = value;}
		}
		
		/// <summary>
		/// define the html response Expires timestamp.
		/// CAUTION THIS IS NOT WHAT USERS (human ARE ACCUSTOMED TO)
		/// </summary>
		public VallaraTimestamp Expires
		{
			// A null timestamp sends "0"; otherwise the value's string form is sent.
			set {_response.AppendHeader("Expires", value == null ? "0" : "" + value);}
		}

		/// <summary>
		/// Sets the no-cache HTTP header on the current page.
		/// </summary>
		public void SetNoCache ()
		{
			_response.AppendHeader("Cache-Control", "no-cache");			
		}
			
		/// <summary>
		/// Write a string in the http response stream.
		/// </summary>
		/// <param name="s"></param>
		public void Write (string s)
		{
			_response.Output.Write(s);
		}
			
		/// <summary>
		/// Close the request http context.
		/// </summary>
		public void Close ()
		{			
		}
			
		/// <summary>
		/// flush the http output stream.
		/// </summary>
		public void Flush ()
		{
			_response.Output.Flush ();
		}
			
		/// <summary>
		/// Redirect to an Url.
		/// </summary>
		/// <param name="url"></param>
		public void Redirect (string url)
		{
			// endResponse false lets processing continue, so callers check IsRedirected to stop
			// writing.
			_response.Redirect (url, false);
			_redirected = true;
		}

		/// <summary>
		/// Gets whether a request for a redirection has been done.
		/// </summary>
		public bool IsRedirected
		{
			get {return _redirected;}			
		}
			
		/// <summary>
		/// Extracts the content of an uploaded document.
		/// If the arg is not an uploaded document, null is returned.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public VallaraUploadData UploadArg (string name)
		{
			return null;	// no upload yet
		}

		/// <summary>
		///  Gets the session Id.
		/// </summary>
		public string SessionId
		{
			// This needs a stateful context, because _session is null otherwise.
			get { return _session.SessionID; }
		}

		/// <summary>
		/// Returns the script url
		/// </summary>
		public string RequestUrl
		{
			get 
			{
				// SCRIPT_NAME holds the path only, without the host or query string.
				return _request.ServerVariables["SCRIPT_NAME"];
			}
		}

		/// <summary>
		/// Gets the request query string.
		/// </summary>
		public string RequestQueryString
		{
			get
			{
				return _request.ServerVariables["QUERY_STRING"];
			}
		}
			
		/// <summary>
		/// Gets the request method (GET, POST).
		/// </summary>
		public string RequestMethod
		{
			get
			{
				return _request.HttpMethod;				
			}			
		}
			
		/// <summary>
		/// Gets the default path of the current request.
		/// </summary>
		public string DefaultPath
		{
			get
			{
				return RequestUrl;	
			}			
		}
			
		/// <summary>
		/// Gets a NameValueCollection object that contains QueryString variables and values.
		/// </summary>
		public System.Collections.Specialized.NameValueCollection QueryStringValues
		{
			get
			{
				return _request.QueryString;
			}			
		}
			
		/// <summary>
		/// Gets a NameValueCollection object that contains Form variables and values.
		/// </summary>
		public System.Collections.Specialized.NameValueCollection FormValues
		{
			get
			{
				return _request.Form;
			}			
		}

		/// <summary>
		/// Gets or sets the HTTP character set of the output stream.
		/// </summary>
		public string ResponseCharset
		{
			get
			{
				return _response.Charset;
			}

			set
			{
				_response.Charset = value;
				// The charset match ignores case.
				if (string.Compare (value, "iso-8859-1", true) == 0) _response.ContentEncoding = Encoding.Default;	// KLUDGE to solve accents issue
			}
		}

		/// <summary>
		/// Reading XmlDocument From HTTP InputStream
		/// </summary>
		/// <returns></returns>
		public XmlDocument ReadXmlDocument()
		{
			XmlDocument doc	= new XmlDocument ();
			using (Stream s			= _request.InputStream)
			{
				try
				{
					doc.Load (s);
					return doc;
				}
				catch (Exception ex)
				{
					// The stream is rewound so the error can include the body's length, position
					// and first line. This requires a seekable request stream.
					s.Seek (0, SeekOrigin.Begin);
					using (StreamReader rd	= new StreamReader (s))
					{
						throw new VallaraException (ex, "Fail to read XMLDocument from httpContext InputStream" +
																" : " + s.Length +
																":" + s.Position +
																":" + rd.ReadLine () +
																":");
					}
				}
			}
		}

		/// <summary>
		/// Writing XmlDocument To HTTP OutputStream
		/// </summary>
		/// <returns></returns>
        public void WriteXmlDocument(XmlDocument doc)
        {
            _response.ContentType = "text/xml; charset=UTF-8";
            using (TextWriter tw = _response.Output)
            {
                tw.WriteLine(doc.OuterXml);
            }
        }

		/// <summary>
		/// Get the input stream
		/// </summary>
		public Stream InputStream
		{
			get
			{
				return _request.InputStream;
			}
		}

		/// <summary>
		/// Get the output stream
		/// </summary>
		public Stream OutputStream
		{
			get
			{
				return _response.OutputStream;
			}
		}

		#endregion

		#region HTTP sessions
		const string _SESSION_KEY	= "aspSession";
		
		internal const string SPIDER_CONTEXT_KEY	= "spiderSiteName";
		
		
		/// <summary>
		/// Gets the session key, if a session has been created, null otherwise
		/// </summary>
		public string SessionKey
		{
			// Both checks are needed. Session can return an application-wide special session,
			// found by user agent, even when this context is stateless, and this property reports
			// null in that case.
			get
			{
				VallaraHttpSession session	= Session;
				if (_session == null)	return null;
				if (session == null)	return null;
				return session.SessionKey;
			}
		}

		public static VallaraHttpSession LookupSession (HttpSessionState msSession)
		{
			// A null ASP.NET session yields null.
			return msSession == null ? null : (VallaraHttpSession)msSession[_SESSION_KEY];		
		}

		/// <summary>
		/// Gets the (current) VallaraHttpSession of this context
		/// </summary>
		public VallaraHttpSession Session
		{
			get {return GetSession (null);}
		}

		public VallaraHttpSession GetSession (string siteName)
		{
			VallaraHttpSession session   = LookupSession (_session);
			
			// When no session is stored under _SESSION_KEY, this falls back to the shared special
			// session registered under the user agent, or under "default" when the request has no
			// User-Agent header.
			if (session == null)
			{
				// no user session = search for special sessions
				if (UserAgent != null)	session	= VallaraHttpApplication.GetSession(UserAgent);
				else					session	= VallaraHttpApplication.GetSession("default");

				// The special session is cached in the ASP.NET session so later requests find it
				// directly. The site name is recorded only here and only when non-null, and
				// EndSession reads it later.
				if (session != null && _session != null)
				{
					_session [_SESSION_KEY]	= session;
					if (siteName != null)	_session [SPIDER_CONTEXT_KEY]	= siteName;
				}
			}

			return session;
		}

		public VallaraHttpSession CreateSession (VallaraServlet.Handler handler,
											 DeviceCaps          caps,
											 string              siteName,
											 bool                isSpecial)
		{
			// Stateless contexts may create only special sessions, which live in the application
			// table rather than in the ASP.NET session.
			if (_session == null && !isSpecial)
			{
				throw VallaraCore.InternalError ("cannot create HTTP session: ASP page is stateless!");
			}
			
			VallaraHttpSession session	= new VallaraHttpSession (_handler,
														  this,
														  caps);
			// create permanent session associated to user-agent
			if (isSpecial)
			{
				// Special sessions are stored application-wide under the user agent, or under
				// "default" when there is none. caps must not be null here.
				if (caps.UserAgent != null)	VallaraHttpApplication.StoreSession (caps.UserAgent, session);
				else						VallaraHttpApplication.StoreSession ("default", session);

				if (_session != null)	_session [SPIDER_CONTEXT_KEY]	= siteName;
			}

			// In a stateful context every new session, special or not, is also stored in this
			// ASP.NET session.
			if (_session != null)	_session [_SESSION_KEY]	= session;
			return session;
		}
		
		/// <summary>
		/// Abandon a historical session
		/// </summary>
		public void AbandonSession ()
		{
			if (_session != null)
			{
				_session.Abandon ();
				// Clearing _session makes the rest of this request behave as stateless, and
				// IsRedirected then reports true, as it does after a redirect.
				_session		= null;
				_redirected		= true;
			}
		}
		#endregion

		/// <summary>
		/// Process the handler for this session
		/// </summary>
		public void Process ()
		{
			VallaraHttpApplication.Servlet.ProcessRequest (_handler, this);
		}
		/// <summary>
		/// Gets a registered LHttpSession.Context
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public VallaraHttpSession.Context GetContext (string key)
		{
			VallaraHttpSession session	= Session;
			// This is the same double check as SessionKey: a special session found for a stateless
			// request yields no context.
			if (_session == null || session == null)	return null;

			return session.GetContext (key);
		}

		#region Properties
		/// <summary>
		/// Gets or sets a flag indicating whether this context supports UTF8 HTTP headers
		/// </summary>
		public bool SupportsUtf8Headers
		{
			get {return _supportsUtf8Headers;}
			set {_supportsUtf8Headers	= value;}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether this context mangles non-ASCII characters in headers (for IE)
		/// (default is false)
		/// </summary>
		public bool MangleHeaders
		{
			get {return _mangleHeaders;}
			set {_mangleHeaders	= value;}
		}
		#endregion

		#region Sonic Transfer
		public void TransferRequest (string url)
		{
			// The '?' is appended even when the query string is empty.
			HttpWebRequest req_hit	= (HttpWebRequest)HttpWebRequest.Create(url + "?" + RequestQueryString);
			req_hit.Method			= _request.HttpMethod;
			// Only methods other than GET and HEAD forward a body. Its length is copied, so
			// exactly that many bytes must then be written.
			bool hasBody			= string.Compare (req_hit.Method, "GET", true) != 0 && string.Compare (req_hit.Method, "HEAD", true) != 0;
			if (hasBody) req_hit.ContentLength	= _request.ContentLength;
			req_hit.ContentType		= _request.ContentType;

			// transfer request
			if (hasBody)
			using (Stream istr	= _request.InputStream)
			{
				using (Stream ostr	= req_hit.GetRequestStream())
				{
					VallaraIO.Transfer (istr, ostr);
				}
			}

			// transfer response
			using (WebResponse rsp_hit	= req_hit.GetResponse()) 
			{
				_response.ContentType	= rsp_hit.ContentType;
				// The proxied response is marked not cacheable regardless of the upstream headers.
				_response.CacheControl	= "no-cache";

				using (Stream istr	= rsp_hit.GetResponseStream())
				{
					using (Stream ostr	= _response.OutputStream)
					{
						VallaraIO.Transfer (istr, ostr);
					}
				}
			}
		}
		#endregion

		// data members
		private HttpRequest					_request;
		private HttpResponse				_response;
		private VallaraServlet.Handler			_handler;
		private HttpSessionState			_session;
		private bool						_redirected;
		private HttpContext                 _context;
		private bool						_mangleHeaders;
		/// <summary>
		/// AddStringArg fills this table, and StringArg checks it first.
		/// </summary>
		private VallaraHashtable				_extraArgs		= new VallaraHashtable ();
		private bool						_supportsUtf8Headers	= true;

		public HttpRequest Request
		{
			get { return _request; }
		}

		/// <summary>
		/// Extracts a variable stored in session
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public object GetSessionVar (string key)
		{
			// This needs a stateful context.
			return _session [key];
		}
	}

	///<summary>
	///<title>HTTP session state</title>
	///</summary>
	///
	///<code>
	///</code>
	///
	///<remind>
	///</remind>
	///
	///
	///<remind>
	///</remind>
	[Serializable]
	public sealed class VallaraHttpSession : VallaraObject, VallaraScriptable, System.Collections.IEnumerable
	{
		#region Constructors
		internal VallaraHttpSession (VallaraServlet.Handler handler,
							   VallaraHttpContext     httpContext,
							   DeviceCaps         caps)
		{
			_deviceCaps		= caps;
			_contexts		= new VallaraHashtable ();
			_referer		= _computeReferer (httpContext);
			_gmtOffset		= _computeGmtOffset (httpContext);
			// The key is the tick count followed directly by the random number, with no separator.
			// Ticks 638000000000000000 and random 42 give "63800000000000000042".
			_sessionKey		= System.DateTime.Now.Ticks + "" + _allocNextRand();
		}
		#endregion

		public DeviceCaps DeviceCapabilities
		{
			get {return _deviceCaps;}
		}

		/// <summary>
		/// Contexts is a hashtable of string to VallaraHttpHandler.Context
		/// </summary>
		[NonSerialized]
		private VallaraHashtable					_contexts;
		private DeviceCaps						_deviceCaps;
		private string							_referer;
		private int								_gmtOffset;
		private string							_masterPage;
		private string						    _sessionKey;
		
		public static readonly string UnknownReferer	= "unknown";
		private static RandomNumberGenerator _randGen		= RandomNumberGenerator.Create ();

		private static int _allocNextRand ()
		{
			byte[] bytes	= new byte[4];
			// The generator is static and shared by all requests, so calls on it are serialized.
			lock (_randGen)
			{
				_randGen.GetBytes (bytes);
			}
			// Masking the sign bit keeps the value in 0..2147483647, so the session key never
			// contains a '-'.
			return BitConverter.ToInt32 (bytes, 0) & int.MaxValue;
		}
		
		/// <summary>
		/// Registered connection context
		/// </summary>
		public interface Context
		{
			void SetLogin (int type, string login);
			void Logout ();
			void Close ();
			VallaraServlet.Handler ServletHandler {get;}
		}
		#region HttpContext properties

		private static string _computeReferer (VallaraHttpContext httpContext)
		{
			string rs	= httpContext.StringArg ("referer");
			// A client-sent "unknown", in any case, becomes empty, so RefererName reports
			// UnknownReferer for it. A missing argument stays null.
			if (rs != null && string.Compare (rs, "unknown", true) == 0)	rs = "";
			if (rs != null)	return VallaraString.Truncate (rs, 128);
			return rs;
		}
		
		/// <summary>
		/// Gets or sets the master page to use for this session.
		/// </summary>
		public string MasterPage
		{
			get{return _masterPage;}
			set{_masterPage = value;}
		}

		/// <summary>
		/// Gets the "referer" URL. Returns null if this session does not have
		/// a referer argument.
		/// </summary>
		public string Referer
		{
			get {return _referer;}
		}

		/// <summary>
		/// Gets the name of the referer for this session. May be UnknownReferer.
		/// Never returns null.
		/// </summary>
		public string RefererName
		{
			get
			{
				if (_referer == null || _referer.Trim ().Length == 0) return UnknownReferer;
				return _referer;
			}
		}

		private static int _computeGmtOffset (VallaraHttpContext httpContext)
		{
			string tzs	= httpContext.StringArg ("tz");
			// VallaraInteger.MaxValue is the "unset" sentinel for both a missing and an unparsable
			// "tz", and IsGmtOffsetValid tests for it. "tz=-60" gives -60.
			return tzs == null ? VallaraInteger.MaxValue : VallaraInteger.Parse (tzs, VallaraInteger.MaxValue);
		}

		/// <summary>
		/// Indicates whether the GMT offset is defined, or is equal to a default
		/// value. This can be used to avoid overwriting a valid user setting.
		/// </summary>
		public bool IsGmtOffsetValid
		{
			get {return _gmtOffset != VallaraInteger.MaxValue;}
		}

		/// <summary>
		/// Gets the offset between the local time of the user's agent and GMT,
		/// expressed in minutes. May be equal to VallaraInteger.MaxValue if the value
		/// was not initialized.
		/// </summary>
		public int GmtOffset
		{
			get {return _gmtOffset;}
		}

		/// <summary>
		/// Gets the user-agent for this session.
		/// </summary>
		public string UserAgent
		{
			get {return _deviceCaps.UserAgent;}
		}
		#endregion

		#region page access

		/// <summary>
		/// Register a logged asp page.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="cx"></param>
		public void AddContext (string key, 
								Context cx)
		{
			_contexts [key] = cx;
		}

		/// <summary>
		/// Unregister a logged context.
		/// </summary>
		/// <param name="key"></param>
		public void RemoveContext (string key)
		{
			_contexts.Remove (key);
		}

		/// <summary>
		/// Removal of all contexts.
		/// </summary>
		public void CleanAllContext ()
		{
			_contexts.Clear();
		}
		
		/// <summary>
		/// Gets a context
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public Context GetContext (string key)
		{
			return (Context)_contexts[key];
		}

		/// <summary>
		/// Determine if the history of previous asp page loads has completed.
		/// </summary>
		/// <returns></returns>
		public bool IsEnd ()
		{
			return _contexts == null;
		}

		/// <summary>
		/// End the history of asp page load.
		/// </summary>
		/// <param name="cKey"></param>
		public void End (string cKey)
		{
			try
			{	
				VallaraArrayList toRemove = new VallaraArrayList ();
				Context c;
				foreach (string name in _contexts.Keys)
				{
					// A null cKey closes every context. Otherwise only the key equal to cKey,
					// ignoring case, is closed.
					if (cKey != null && !cKey.Equals (name, StringComparison.InvariantCultureIgnoreCase))continue;

					c		= (Context)_contexts [name];
					c.Close ();
					toRemove.Add (name);
				}

				// Removal runs after the enumeration because changing a hashtable while
				// enumerating its keys throws.
				foreach (string name in toRemove)	_contexts.Remove (name);

				// Only spider sessions keep their table, because they are shared across the
				// application by user agent and must stay usable. For other sessions a null table
				// marks the end, and IsEnd reports it.
				if (_deviceCaps == null || !_deviceCaps.IsSpider)	_contexts = null;
			}
			catch (Exception ex)
			{
				// An exception from Close stops the loop, so the remaining contexts stay open and
				// nothing is removed or ended.
				VallaraLog.Exception (ex);
			}
		}
		#endregion

		/// <summary>
		/// Utility method to store (serialized) integer id inside HTTP session.
		/// This won't work with a statefull handler unless the session member is locked
		/// </summary>
		/// <param name="session"></param>
		public static void SetThreadId (HttpSessionState session)
		{
			// The id is kept as a string in the ASP.NET session, so every request of one session
			// runs with the same thread id. The first request allocates it.
			string id = (string)session ["ThreadId"];
			long lid;
			if (id == null)
			{
				lid			= VallaraCurrentThread.AllocThreadId();
				session ["ThreadId"] = "" + lid;
			}
			else
			{
				lid			= VallaraInteger.Parse (id);
			}
			VallaraCurrentThread.ThreadId = lid;
		}

		#region static methods for session management
		public static void EndSession (HttpSessionState msSession)
		{
			VallaraHttpSession session = VallaraHttpContext.LookupSession (msSession);
			if (session != null)
			{
				// SPIDER_CONTEXT_KEY is written only when a special session is stored. For
				// ordinary sessions this passes null, which closes all contexts.
				session.End((string)msSession[VallaraHttpContext.SPIDER_CONTEXT_KEY]);
			}
		}

		public string SessionKey
		{
			get
			{
				return _sessionKey;
			}
		}

		#endregion

		#region For scripting
		public System.Collections.IEnumerator GetEnumerator ()
		{
			return _contexts.GetEnumerator ();
		}
		#endregion

	}

	///<summary>
	///<title>Http IHttpHandler context stateful wrapper</title>
	///</summary>
	public class VallaraHttpStatefulHandler : VallaraObject, IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// A new handler instance is used for every request.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}

		/// <summary>
		/// Instantiate a LHttpContext object from a .NET context
		/// </summary>
		public void ProcessRequest (HttpContext context)
		{
			try
			{
				HttpSessionState ks;
				// Locking the ASP.NET session object serializes requests that share one session.
				// SetThreadId and the shared session objects are therefore not used by two of
				// these requests at once.
				Monitor.Enter (ks = context.Session);
				try
				{
					VallaraHttpSession.SetThreadId (context.Session);
					VallaraHttpContext ctx = new VallaraHttpContext (context, true);
					ctx.Process ();
				}
				finally
				{
					Monitor.Exit (ks);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed. The client receives whatever was written
				// before the failure.
				VallaraLog.Exception (ex);
			}
		}
	}

	///<summary>
	///<title>Http IHttpHandler context stateless wrapper</title>
	///</summary>
	public class VallaraHttpStatelessHandler : VallaraObject, IHttpHandler
	{
		public bool IsReusable
		{
			get { return false; }
		}

		/// <summary>
		/// Instantiate a LHttpContext object from a .NET context
		/// </summary>
		public void ProcessRequest (HttpContext context)
		{
			try
			{
				// Stateless requests have no session in which to keep an id, so each request gets
				// a fresh one.
				VallaraCurrentThread.ThreadId = VallaraCurrentThread.AllocThreadId();
				VallaraHttpContext ctx = new VallaraHttpContext (context, false);
				ctx.Process ();
			}
			catch (Exception ex)
			{
				// As in the stateful handler, failures are only logged.
				VallaraLog.Exception (ex);
			}
		}
	}

	///<summary>
	///<title>HTTP helper</title>
	///</summary>
	///
	///<code>
	///
	///</code>
	///
	///<remind>
	///</remind>
	public static class VallaraHttpUtils
	{					
		#region proxy
		/// <summary>
		/// Get Web Proxy for agent.
		/// </summary>
		/// <param name="urlToAccess"></param>
		/// <returns></returns>
		public static IWebProxy GetWebProxy(string urlToAccess)
		{
			// Creating the request sends nothing. It only yields the system proxy for this URL,
			// which is given the default network credentials.
			HttpWebRequest req			= (HttpWebRequest)HttpWebRequest.Create (urlToAccess);
			if (req.Proxy != null) req.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
			return req.Proxy;
		}
		public static IWebProxy GetWebProxy(string url,
										    bool   useProxy,
											string urlProxy,
											string proxyLogin,
											string proxyPwd)
		{
			if (useProxy)
			{
				// create proxy from parameter (here database)
				if (!string.IsNullOrEmpty (urlProxy))
				{
					WebProxy proxy		= null;
					string login		= proxyLogin;
					string pwd			= proxyPwd;

					proxy				= new WebProxy (urlProxy);
					// proxyLogin must not be null. An empty login means the process' default
					// credentials are used.
					if (login.Length > 0)
					{
						proxy.Credentials = new NetworkCredential(login, pwd);
					}
					else
					{
						proxy.Credentials = CredentialCache.DefaultCredentials;
					}
					proxy.BypassProxyOnLocal = false;

					return proxy;
				}
				else
				{
					// config http (kernel.config)  or ie
					return GetWebProxy (url);
				}
			}
			else
				return WebRequest.DefaultWebProxy;
		}
		/// <summary>
		/// Get Web Proxy form Http Container
		/// </summary>
		/// <returns></returns>
		public static IWebProxy GetWebProxy()
		{
			// The parameterless and settings overloads share _proxy. Whichever runs first fixes
			// the proxy for both, and later settings are ignored.
			lock (_proxyInitLock)
			{
				if (_proxy == null)
				{
					_proxy = _getWebProxy (PrinoraHttpConfigContainer.UseProxy, PrinoraHttpConfigContainer.UrlProxy,
											PrinoraHttpConfigContainer.LoginProxy, PrinoraHttpConfigContainer.PwdProxy);
				}
				return _proxy;
			}
		}

		/// <summary>
		/// Get Web Proxy from Http Configuration
		/// </summary>
		/// <param name="app"></param>
		/// <returns></returns>
		public static IWebProxy GetWebProxy(Valdera.Kernel.Core.VallaraApplicationSettings app)
		{
			lock (_proxyInitLock)
			{
				if (_proxy == null)
				{
					bool useProxy			= app.GetBooleanValue ("UseProxy", false);
					string urlProxy			= app.GetStringValue ("ProxyUrl", "");
					string loginProxy		= app.GetStringValue ("ProxyLogin", "");
					string pwdProxy			= app.GetStringValue ("ProxyPwd", "");
					// A "{crypt}" prefix marks an encoded password, which is decoded before the
					// proxy is built.
					if (pwdProxy.StartsWith ("{crypt}"))pwdProxy	= VallaraString.PasswordDecode (pwdProxy.Substring ("{crypt}".Length));
					_proxy = _getWebProxy (useProxy, urlProxy, loginProxy, pwdProxy);
				}
				return _proxy;
			}
		}

		static IWebProxy _getWebProxy(bool useProxy, string proxyUrl, string proxyLogin, string proxyPassword)
		{
			if (useProxy)
			{
				if (proxyUrl.Length > 0)
				{
					WebProxy proxy			= new WebProxy (proxyUrl);
					if (proxyLogin.Length > 0)
					{
						proxy.Credentials = new NetworkCredential(proxyLogin, proxyPassword);
					}
					else
					{
						proxy.Credentials = CredentialCache.DefaultCredentials;
					}
					proxy.BypassProxyOnLocal = false;
					// The password is logged only as "<hidden>" or "<EMPTY>".
					Valdera.Kernel.Core.VallaraLog.Debug ("Http Proxy :" + proxyUrl +
														":login=" + (string.IsNullOrEmpty (proxyLogin)?"<EMPTY>":proxyLogin) +
														" - password=" + (string.IsNullOrEmpty (proxyPassword)?"<EMPTY>":"<hidden>"));
					return proxy;
				}				
			}
			// This is also reached when useProxy is set but proxyUrl is empty.
			return WebRequest.DefaultWebProxy;
		}

		/// <summary>
		/// Get data from url and write it in a file.
		/// </summary>
		/// <param name="uri">Url of data to access</param>
		/// <param name="outputPath">file to write</param>
		public static void DownloadFile(string uri, string outputPath)
		{
			DownloadFile(new Uri(uri), outputPath);
		}

		/// <summary>
		/// Get data from url and write it in a file.
		/// </summary>
		/// <param name="uri">Url of data to access</param>
		/// <param name="outputPath">file to write</param>
		public static void DownloadFile(Uri uri, string outputPath)
		{
			//prepare our request
			HttpWebRequest req			= (HttpWebRequest)HttpWebRequest.Create(uri);
			req.Proxy					= GetWebProxy (uri.AbsoluteUri);

			using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
			{
				using (Stream input = rsp.GetResponseStream())
				{
					// FileMode.Create overwrites an existing file.
					using (FileStream writer = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
					{
						byte[] buffer		= new byte[BUFF_SIZE];

						int toRead			= buffer.Length;
						int len 			= 0;
						while((len = input.Read(buffer, 0, toRead)) > 0)
						{
							writer.Write(buffer, 0, len);
						}
					}
				}
			}
		}

		#endregion proxy

		#region variables declaration

		private static VallaraLock _proxyInitLock = new VallaraLock();

		private static IWebProxy _proxy;
		
		private const int BUFF_SIZE = 100000;				

		#endregion
		#region Query string parser
		/// <summary>
		/// Parse a query string into a VallaraHashtable of string arrays
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static VallaraHashtable ParseQueryString (string s)
		{
			return _parseQueryString (s, false);
		}

		/// <summary>
		/// Replace XML character entities (&#xxx;) with actual characters
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		static string _replaceEntities (string s)
		{
			int index;
			int i		= 0;
			// find first entity start (might be none)
			// copy the string in a buffer
			// copy all characters until the end of entity
			// evaluate the integer value of the entity
			// write the char.
			// copy all characters until to next entity, or until the end of the string.
			StringBuilder sb	= new StringBuilder ();

			// Entities are replaced left to right: "a&#65;b" becomes "aAb" when the digits parse.
			// An entity whose digits fail to parse is copied unchanged, including its ';'.
			while ((index = s.IndexOf ("&#", i)) >= 0)
			{
				if (index > i) sb.Append (s.Substring (i, index - i));
				i	= s.IndexOf (';', index);
				if (i > index)
				{
					try
					{
						char c	= (char)VallaraInteger.Parse (s.Substring (index + 2, i - index - 2));
						sb.Append (c);
						// i moves past the ';' so the next search starts after the entity.
						i++;
					}
					catch (Exception)
					{
						sb.Append (s.Substring (index, i + 1 - index));
						i++;
					}
				}
				else
				{
					// no matching ';' found.
					i = index;
					// When "&#" has no later ';', the scan stops and everything from the "&#"
					// onward is copied as is.
					break;
				}
			}
			// copy the end of the string
			sb.Append (s.Substring (i));
			return sb.ToString ();
		}

		static VallaraHashtable _parseQueryString(string s, bool forPost)
		{
			string[] existing				= null;
			VallaraHashtable result				= new VallaraHashtable ();
			// A null string yields an empty table, not null.
			if (s == null)	return result;

			StringBuilder sb				= new StringBuilder();
			VallaraTokenizer tokenizer			= new VallaraTokenizer(s, "&");
			while (tokenizer.MoveNext ())
			{
				string pair					= tokenizer.CurrentToken;
				int index					= pair.IndexOf('=');
				// Pairs without '=' are dropped: "a=1&a=2&b" yields a -> {"1","2"} and no entry
				// for b.
				if (index == -1) continue;
				string name					= pair.Substring(0, index);
				string val					= pair.Substring(index+1, pair.Length-index-1);
				name						= _parseName (name, sb);
				val							= _parseName (val, sb);
				// Entities are replaced after percent decoding, so "%26%2365%3B" first becomes
				// "&#65;" and is then replaced.
				if (forPost) val			= _replaceEntities (val);
				// A value that is a single NUL character is treated as empty.
				if (val.Length == 1 && (val[0] == 0))val = "";
				existing					= (string[])result[name];
				if (existing != null)
				{
					// A repeated name grows its array by one, which keeps values in request order.
					string[] newExisting	= new string[existing.Length + 1];
					for (int i = 0; i < existing.Length; i ++)
						newExisting[i] = existing[i];

					newExisting[existing.Length]	= val;
					existing						= newExisting;
				}
				else
				{
					existing							= new string[1];
					existing[0]							= val;
				}
				
				result[name]							= existing;
			}
			return result;
		}

		static string _parseName (string s, StringBuilder sb)
		{
			// sb is reused by the caller across calls, so it is cleared first.
			sb.Length	= 0;

			int count		= s.Length;
			for (int i = 0; i < count; i ++)
			{
				char c		= s[i];
				switch (c)
				{
					case '+':
						sb.Append(' ');
						break;
					case '%':
						try
						{
							char c2;
							// "%uXXXX" needs six characters from i and "%XX" needs three; a
							// shorter trailing '%' is kept literally. Each escape becomes one
							// char, so "%41" gives "A", and "%C3%A9" gives two chars, not one
							// UTF-8 character.
							if (i <= count - 6 && s[i + 1] == 'u')
							{
								c2			= (char)VallaraInteger.ParseHex (s.Substring (i + 2, 4));
								i += 5;
							}
							else if (i <= count - 3)
							{
								c2			= (char)VallaraInteger.ParseHex(s.Substring (i + 1, 2));
								i += 2;
							}
							else
							{
								c2 = '%';
							}
							sb.Append(c2);
						}
						catch (Exception)
						{
							// On bad hex only the '%' is copied and i is not advanced, so "%zz"
							// comes out as "%zz".
							VallaraLog.Exception (new VallaraException ("bad % escape: " + s));
							sb.Append(c);
						}
						break;
					default:
						sb.Append(c);
						break;
				}
			}
			return sb.ToString ();
		}
		#endregion
	}
	///<summary>
	///<title>Prinora http application Http Servlet</title>
	///</summary>
	///
	///<code>
	/// Handling an HTTP asp page is divided in two steps :
	///
	/// In phase 1, The application handler looks up the correct
	/// servlet handler (among its static handler list) from the
	/// raw incoming Url. (handlers are registered in the static
	/// fields of a servlet implementation : operating infos selection).
	///
	/// In phase 2, the servlet handler produces the http answer,
	/// possibly starting an http chain of sessions, ...(request execution)
	///
	///</code>
	///
	///<remind>
	///</remind>
	public class VallaraServlet
	{
		protected VallaraServlet ()
		{
		}

		/// <summary>
		/// Global variable external to the application (config file)
		/// </summary>
		public static string LocalFolder {
		get { 
			return PrinoraHttpConfigContainer.LocalFolder ; 
		} 
		}

		//variable de environment LocalRoot
		/// <summary>
		/// utilisé pour iisreset
		/// </summary>
		public  static string VirtualDirectory
		{
			get 
			{ 
				return PrinoraHttpConfigContainer.VirtualDirectory ; 
			}
		}

		/// <summary>
		/// utilisé pour iisreset
		/// </summary>
		public  static string WebServerName
		{
			get 
			{ 
				return PrinoraHttpConfigContainer.WebServerName ; 
			}
		}
		
		/// <summary>
		/// adresse IP du serveur
		/// </summary>
		public  static string WebServerIp
		{
			get 
			{ 
				return PrinoraHttpConfigContainer.WebServerIp ; 
			}
		}
		
		/// <summary>
		/// true pour déplacer l'affichage de l'entête du texte sur le message d'erreur
		/// </summary>
		public  static bool IsTestServer
		{
			get 
			{ 
				return PrinoraHttpConfigContainer.IsTestServer ; 
			}
		}

		/// <summary>
		///  Retrieve the servlet handler that stands behind an http url.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		internal Handler FindHandler (string url)
		{
			url			= url.ToLower();
			int offset	= url.IndexOf (".asp");
			if (offset < 0) offset	= url.IndexOf (".shtml");
			// The context constructor calls this method, so a URL with neither suffix, or with no
			// registered key, fails while the context is being built.
			if (offset < 0)	throw new VallaraException ("Bad URL: no asp suffix");

			int soffset					= url.LastIndexOf("/", offset);
			string key					= url.Substring(soffset+1, offset-soffset-1);

			Handler result		= (Handler)_handlers[key];
			if (result == null)
			{
				throw new VallaraException ("No servlet handler for key = '" + key + "'" +
										" URL = '" + url + "'");
			}
			return result;
		}

		/// <summary>
		/// Terminates the definition of handlers.
		/// </summary>
		protected void EndHandlerRegistration()
		{
			_handlers.SetReadOnly ();
		}

		/// <summary>
		/// Actual process implementation
		/// </summary>
		/// <param name="handler"></param>
		public virtual void ProcessRequest (
			Handler        handler,
			VallaraHttpContext context)
		{
			handler.Process (context);
		}
		#region Factory

		public abstract class Factory
		{
			/// <summary>
			/// The servlet is created on the first call only. Because _servlet is static, once it
			/// is set every factory returns that same instance, and GetServlet returns null until
			/// then.
			/// </summary>
			[MethodImpl (MethodImplOptions.Synchronized)]
			public VallaraServlet GetAndAllocServlet()
			{
				if (_servlet == null)
				   _servlet = NewServlet();

				return _servlet;
			}
			
			protected abstract VallaraServlet NewServlet();
			
			public static VallaraServlet GetServlet ()
			{
				return _servlet;
			}
			
			private static	VallaraServlet	_servlet;
		}
		#endregion

		#region Handler
		public abstract class Handler : VallaraObject
		{
			public Handler(object servlet, string key)
			{
				// The handler registers itself during construction under its lowercased key. A
				// second handler for the same key throws, so each key may be constructed only once
				// per servlet. servlet must be a VallaraServlet, or the cast throws.
				_servlet = (VallaraServlet)servlet;
				if (_servlet._handlers[key.ToLower()] != null)
				{
					throw new VallaraException ("Warning : conflicting handlers for : " + key);
				}
				_servlet._handlers[key.ToLower()] = this;
			}

			public abstract void Process(VallaraHttpContext context);

			public VallaraServlet Servlet {
				get { return _servlet; }
			}

			private VallaraServlet _servlet;
		}
		#endregion

		/// <summary>
		/// Add a handler
		/// </summary>
		/// <param name="key"></param>
		/// <param name="handler"></param>
		public void AddHandler (string key, Handler handler)
		{
			// Keys are stored lowercased to match FindHandler. A duplicate throws rather than
			// replacing the existing handler.
			if (_handlers[key.ToLower()] != null)
			{
				throw new VallaraException ("Warning : conflicting handlers for : " + key);
			}
			_handlers[key.ToLower()] = handler;
			VallaraLog.Debug ("AddHandler(" + key + ") " + handler);
		}

		// hashtable of key to handler
		private VallaraHashtable _handlers = new VallaraHashtable();

		/// <summary>
		/// Called to reset a servlet during iisreset for example
		/// </summary>
		public virtual void Destroy ()
		{
		}

		/// <summary>
		/// Gets a master key for the given site
		/// Specialization should override this method
		/// </summary>
		/// <returns></returns>
		public virtual string GetValdazaMasterKey (string siteName)
		{
			return "";
		}

		/// <summary>
		/// Called by the application when a ASP session ends.
		/// Specialization should override this method
		/// </summary>
		public virtual void OnSessionEnd (string sessionKey)
		{
		}
	}
}
