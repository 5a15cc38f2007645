/*
 * Turns friendly request paths into standard URLs when a request begins. Requests for existing
 * files, .axd handlers and debugsgx paths are left alone. Otherwise the current thread's locale is
 * set from a cookie and the Accept-Language header. The app-relative path is then split into a
 * site, an action, positional parameters and one optional keyed value. When the server has an
 * event handler, the request is rewritten to the URL that handler supplies, or else to one built
 * from the site's redirector and RenderingContext.MakeStandardUrl. The other application and
 * session hooks are empty.
 */
namespace Valdaza.Kernel.Core.Server {
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.SessionState;
    using Valdera.Kernel.Http;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Xml;
	using Valdera.Kernel.Collections;
    using Valdera.Kernel.Meta;
	using Valdera.Kernel.Reflection;
	
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.Binding;

    class ValdazaHttpApplicationFilter : VallaraHttpApplication.PrinoraHttpApplicationFilter 
	{
		

		public void Application_PreSendRequestHeaders(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
		}

        public void Application_AcquireRequestState(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
		}

        public void Session_Start(VallaraHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
		}

        public void Session_End(VallaraHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
			
		}

        public void Application_EndRequest(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
			
		}


		/// <summary>
		/// The Begin request method
		/// </summary>
        public void Application_BeginRequest(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, System.EventArgs e)
		{
            // Declared outside the try so that the catch block can put the site name in the log.
            string siteName = "";

            try
            {
                bool exist = false;

                // Any exception while checking the physical path is treated as "file not found",
                // so routing still goes ahead.
                try
                {
                    exist = System.IO.File.Exists(request.PhysicalPath);
                }
                catch (System.Exception)
                {
                    exist = false;
                }

                // Real files on disk are served as they are, without any rewrite.
                if (exist)
                {
                    return;
                }
                
                if (request.PhysicalPath.IndexOf(".axd", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return;
                }
                
                if (request.PhysicalPath.IndexOf("debugsgx", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return;
                }
                string standardAction = "";
                string s = "";
                string debugCommand = "";
                string s2 = request.AppRelativeCurrentExecutionFilePath;
                // The search starts at index 2 to skip the leading "~/", so for
                // "~/site/Act_Name/abc_s/42" i is 6, the slash that ends the site segment.
                int i = s2.IndexOf("/", 2);
                string paramValue = null;
                s2 = ValdazaHttpApplicationFilter.TryDecodeUtf8(s2);
                string htmlLangue = null;
                string langueList = request.Headers["Accept-Language"];
                HttpCookie cookie = request.Cookies["navigation2"];
                if(cookie!=null)
                    htmlLangue = cookie.Values["locale"];
                // The locale from the navigation2 cookie (null when there is no cookie) and the
                // Accept-Language header are both given to InitLanguage, and the result becomes
                // the thread locale before any URL is built.
                Valdera.Kernel.Globalization.VallaraLocale currentLocale = ValdazaSession.InitLanguage(htmlLangue, langueList);
                VallaraCurrentThread.SetLocale(currentLocale, true);
                if (ValdazaServer.Server.EventHandler != null)
                {
                    // The first handler lookup uses the whole decoded path; even if it rewrites
                    // the path, parsing below still goes on.
                    string url = ValdazaServer.Server.EventHandler.GetStandardUrlFor(s2);
                    if (url != null)
                        context.RewritePath(url, false);
                }
                s2 = s2.Replace(".aspx", "");
                s2 = s2.Replace(".asp", "");
                if (i >= 0)
                {
                    // siteName keeps the "~/" prefix ("~/site" in the example), and s2 becomes
                    // "Act_Name/abc_s/42".
                    siteName = s2.Substring(0, i);
                    s2 = s2.Substring(i + 1);
                }
                i = s2.IndexOf("/");
                if (i >= 0)
                {
                    standardAction = s2.Substring(0, i);
                    s2 = s2.Substring(i + 1);
                }
                else
                {
                    standardAction = s2;
                    s2 = "";
                }

                // Each slash-separated segment is classified by its suffix. "abc_s" loses "_s" and
                // is added quoted as "'abc'". A segment ending in "_t" becomes paramValue,
                // URL-encoded, and the last such segment wins. Any other segment, such as "42", is
                // added as it is after "~7e" becomes "_" and "~2e" becomes ".". So paramsTab
                // becomes ["'abc'", "42"].
                VallaraArrayList paramsTab = new VallaraArrayList();
                i = 0;
                while (i < s2.Length)
                {
                    int j = s2.IndexOf("/", i);
                    if (j < 0)
                    {
                        j = s2.Length;
                    }

                    s = s2.Substring(i, j - i);
                    if (s.EndsWith("_s"))
                    {
                        s = s.Substring(0, s.Length - 2);
                        s = s.Replace("~7e", "_");
                        paramsTab.Add("'" + s.Trim() + "'");
                    }
                    else if (s.EndsWith("_t"))
                    {
                        s = s.Replace("~7e", "_");
                        paramValue = VallaraString.UrlEncode(s.Substring(0, s.Length - 2).Trim());
                    }
                    else
                    {
                        debugCommand += s.Trim();
                        s = s.Replace("~7e", "_");
                        s = s.Replace("~2e", ".");
                        paramsTab.Add(s.Trim());
                    }
                    i = j + 1;
                }

                // The raw action is kept because redirectors are looked up by the form that
                // appears in the URL.
                string simpleAction = standardAction;
                // The order of these two replacements matters: underscores become dots first, and
                // only then do tildes become underscores. So "Act_Name" gives "Act.Name", and a
                // literal underscore is written as "~" in the URL.
                standardAction = standardAction.Replace('_', '.');
                standardAction = standardAction.Replace('~', '_');
                if (ValdazaServer.Server.EventHandler != null)
                {
                    string url = ValdazaServer.Server.EventHandler.GetStandardUrlFor(siteName, standardAction, paramsTab, paramValue, request.QueryString.ToString());
                    // When the handler has no URL, one is built here, so the request is always
                    // rewritten once the handler exists.
                    if(url==null)
                    {
                        ValdazaServer server = ValdazaServer.Server;
                        string siteName2 = siteName;
                        // This strips the "~/" prefix, so "~/site" gives "site" for the site
                        // lookup.
                        int j = siteName2.IndexOf("/");
                        if (j > 0)
                            siteName2 = siteName2.Substring(j + 1);
                        ValdazaSite mainSite = server.GetSite(siteName2);
                        if (mainSite != null)
                        {
                            ValdazaRedirector redirector = mainSite.GetRedirector(simpleAction);
                            if (redirector != null)
                            {
                                // The redirector may replace the action and add to the parameters,
                                // and its action gets the same underscore-to-dot mapping.
                                standardAction = redirector.GetStandardAction(paramsTab);
                                standardAction = standardAction.Replace("_", ".");
                                redirector.ExtendParam(mainSite, paramsTab, ref paramValue);
                            }
                            url = RenderingContext.MakeStandardUrl(siteName, standardAction, paramsTab, paramValue, request.QueryString.ToString());
                        }
                        else
                        {
                            // When the site is unknown, only the site name and the query string go
                            // into the URL.
                            url = RenderingContext.MakeStandardUrl(siteName, null, null, null, request.QueryString.ToString());
                        }
                    }
                    context.RewritePath(url, false);
                }
            }
            catch (System.Exception exception)
            {
                // Failures are logged with the raw URL and the site name and are not rethrown, so
                // the request goes on without being rewritten.
                VallaraLog.Exception(new VallaraException(exception,"Exception in Application_BeginRequest for :"+request.RawUrl + " Site:" + siteName));
            }
		}

        /// <summary>
        /// Repairs a path that was mis-decoded. If any of the six listed characters appears, each
        /// char is cut down to its low byte and the bytes are decoded again as UTF-8. Then, if the
        /// marker character is present, each marker together with the char after it is mapped
        /// through the small table to one byte, and the bytes are decoded with code page 850.
        /// </summary>
        public static string TryDecodeUtf8(string st)
        {
            char[] tab = new char[]{'¾', '¿', 'À', 'Á', 'Â', 'Ã'};
            
            //UTF8 decode
            if (st.IndexOfAny(tab) >= 0)
            {
                char[] stc = st.ToCharArray();
                byte[] stb = new byte[st.Length];
                for (int i = 0; i < st.Length; i++)
                {
                    stb[i] = (byte) stc[i];
                }
                st = System.Text.Encoding.UTF8.GetString(stb);
            }

            char E099='Ò';
            if (st.IndexOf(E099) >= 0)
            {
                byte[] stb = new byte[st.Length];
                // f counts the bytes written, because each marker pair collapses into a single
                // byte.
                int f = 0;
                for (int i = 0; i < st.Length; i++)
                {
                    if(st[i]==E099)
                    {
                        i++;
                        if(st[i]==161)
                            stb[f] = 160 ;
                        else if(st[i]==173)
                            stb[f] = 161 ;
                        else if(st[i]==179)
                            stb[f] = 162 ;
                    }
                    else
                        stb[f] = (byte) st[i];

                    f++;
                }
                st = System.Text.Encoding.GetEncoding(850).GetString(stb,0,f);
            }
            return st;
        }
    }
}
