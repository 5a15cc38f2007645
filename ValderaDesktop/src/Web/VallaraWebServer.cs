using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Valdera.Kernel.Web;

namespace Valdera.Desktop.Web
{
	/// <summary>
	/// Small HTTP server on 127.0.0.1:Port for an embedded browser. A request for a file under
	/// WebRootPath is answered with the file; any other request goes to WebServerNotify
	/// (OnGet, or OnPost with the form values), which answers through SetHtmlContentType and
	/// SendString. Requests are served one at a time on a background thread.
	/// </summary>
	public class VallaraWebServer
	{
		private int _port = 8080;
		private string _webRootPath;
		private IVallaraWebServerNotify _notify;
		private HttpListener _listener;
		private HttpListenerResponse _response;
		private StringBuilder _body;

		public int Port { get { return _port; } set { _port = value; } }
		public string WebRootPath { get { return _webRootPath; } set { _webRootPath = value; } }
		public IVallaraWebServerNotify WebServerNotify { get { return _notify; } set { _notify = value; } }

		public void Run()
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
			_listener.Start();
			Thread thread = new Thread(_serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		public void SetHtmlContentType()
		{
			_response.ContentType = "text/html; charset=utf-8";
		}

		public void SendString(string text)
		{
			_body.Append(text);
		}

		private void _serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				_response = ctx.Response;
				_body = new StringBuilder();
				byte[] data;
				string file = _webRootPath == null ? null : Path.Combine(_webRootPath, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
				if (file != null && File.Exists(file))
				{
					data = File.ReadAllBytes(file);
					_response.ContentType = MimeMapping.GetMimeMapping(file);
				}
				else
				{
					NameValueCollection getVar = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
					if (ctx.Request.HttpMethod == "POST")
					{
						string form;
						using (StreamReader reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding))
							form = reader.ReadToEnd();
						_notify.OnPost(getVar, HttpUtility.ParseQueryString(form));
					}
					else
						_notify.OnGet(getVar);
					data = Encoding.UTF8.GetBytes(_body.ToString());
				}
				_response.ContentLength64 = data.Length;
				_response.OutputStream.Write(data, 0, data.Length);
				_response.Close();
			}
		}
	}
}
