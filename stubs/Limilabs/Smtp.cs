// Stand-in for the Limilabs mail library (Mail.dll), namespaces Limilabs.Client and
// Limilabs.Client.SMTP: an SMTP client (RFC 5321, with STARTTLS, implicit SSL and AUTH PLAIN/LOGIN)
// that sends an IMail and reports, recipient by recipient, what the server accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Limilabs.Client
{
	/// <summary>The server answered with an error where the command must succeed.</summary>
	public class ServerException : Exception
	{
		public ServerException(string message) : base(message) { }
	}

	public class ServerCertificateValidateEventArgs : EventArgs
	{
		public X509Certificate Certificate { get; internal set; }
		public X509Chain Chain { get; internal set; }
		public SslPolicyErrors SslPolicyErrors { get; internal set; }
		/// <summary>Starts as true when the certificate has no policy error; a handler may change it.</summary>
		public bool IsValid { get; set; }
	}

	public delegate void ServerCertificateValidateEventHandler(object sender, ServerCertificateValidateEventArgs e);

	public sealed class SSLConfiguration
	{
		public event ServerCertificateValidateEventHandler ServerCertificateValidate;

		internal bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			ServerCertificateValidateEventArgs e = new ServerCertificateValidateEventArgs();
			e.Certificate = certificate;
			e.Chain = chain;
			e.SslPolicyErrors = errors;
			e.IsValid = errors == SslPolicyErrors.None;
			if (ServerCertificateValidate != null)
				ServerCertificateValidate(sender, e);
			return e.IsValid;
		}
	}
}

namespace Limilabs.Client.SMTP
{
	public enum SendMessageStatus { Success, PartialSuccess, Failure }

	/// <summary>One server reply: its code and its text lines.</summary>
	public sealed class SmtpResponse
	{
		private readonly List<string> _lines = new List<string>();

		public int Code { get; internal set; }
		public List<string> Lines { get { return _lines; } }

		/// <summary>The reply class: 2 done, 3 go on, 4 transient error, 5 permanent error.</summary>
		public int Status { get { return Code / 100; } }
	}

	public sealed class SendMessageResult
	{
		private readonly List<string> _approved = new List<string>();
		private readonly List<string> _rejected = new List<string>();
		private readonly Dictionary<string, SmtpResponse> _rejectedErrors = new Dictionary<string, SmtpResponse>();
		private readonly List<SmtpResponse> _generalErrors = new List<SmtpResponse>();

		public SendMessageStatus Status { get; internal set; }
		public List<string> ApprovedRecipients { get { return _approved; } }
		public List<string> RejectedRecipients { get { return _rejected; } }
		public Dictionary<string, SmtpResponse> RejectedRecipientsErrors { get { return _rejectedErrors; } }
		public List<SmtpResponse> GeneralErrors { get { return _generalErrors; } }
		public bool FromRejected { get; internal set; }
	}

	public sealed class Smtp
	{
		private readonly SSLConfiguration _sslConfiguration = new SSLConfiguration();
		private TcpClient _client;
		private Stream _stream;
		private string _host;
		private List<string> _extensions = new List<string>();

		public SSLConfiguration SSLConfiguration
		{
			get { return _sslConfiguration; }
		}

		public bool Connected
		{
			get { return _client != null && _client.Connected; }
		}

		public Socket Socket
		{
			get { return _client == null ? null : _client.Client; }
		}

		public void Connect(string host)
		{
			Connect(host, 25);
		}

		public void Connect(string host, int port)
		{
			_open(host, port, false);
		}

		public void ConnectSSL(string host)
		{
			ConnectSSL(host, 465);
		}

		public void ConnectSSL(string host, int port)
		{
			_open(host, port, true);
		}

		public void StartTLS()
		{
			_expect("STARTTLS", 220);
			_startSsl();
			_hello();
		}

		/// <summary>AUTH PLAIN, or AUTH LOGIN when the server offers only that.</summary>
		public void UseBestLogin(string user, string password)
		{
			// Only PLAIN and LOGIN are tried in this stub, while the real UseBestLogin also picks
			// stronger mechanisms such as CRAM-MD5 when the server offers them.
			string auth = _extensions.Find(l => l.StartsWith("AUTH", StringComparison.OrdinalIgnoreCase)) ?? "";
			SmtpResponse r;
			if (auth.IndexOf("LOGIN", StringComparison.OrdinalIgnoreCase) >= 0 && auth.IndexOf("PLAIN", StringComparison.OrdinalIgnoreCase) < 0)
			{
				r = _command("AUTH LOGIN");
				if (r.Code == 334)
					r = _command(_base64(user));
				if (r.Code == 334)
					r = _command(_base64(password));
			}
			else
				r = _command("AUTH PLAIN " + _base64("\0" + user + "\0" + password));
			if (r.Code != 235)
				throw new ServerException("authentication failed: " + string.Join(" ", r.Lines.ToArray()));
		}

		/// <summary>
		/// The envelope sender is Sender, else the first From; the recipients are To, Cc and Bcc.
		/// A rejected sender, no accepted recipient or a refused message give Failure; some
		/// rejected recipients give PartialSuccess.
		/// </summary>
		public SendMessageResult SendMessage(IMail mail)
		{
			SendMessageResult result = new SendMessageResult();
			result.Status = SendMessageStatus.Failure;
			MailBox from = mail.Sender ?? (mail.From.Count > 0 ? mail.From[0] : null);
			SmtpResponse r = _command("MAIL FROM:<" + (from == null ? "" : from.Address) + ">");
			if (r.Code != 250)
			{
				result.FromRejected = true;
				result.GeneralErrors.Add(r);
				_command("RSET");
				return result;
			}
			List<MailAddress> recipients = new List<MailAddress>(mail.To);
			recipients.AddRange(mail.Cc);
			recipients.AddRange(mail.Bcc);
			foreach (MailAddress address in recipients)
				foreach (MailBox box in address.GetMailboxes())
				{
					r = _command("RCPT TO:<" + box.Address + ">");
					if (r.Code == 250 || r.Code == 251)
						result.ApprovedRecipients.Add(box.Address);
					else
					{
						result.RejectedRecipients.Add(box.Address);
						result.RejectedRecipientsErrors[box.Address] = r;
					}
				}
			if (result.ApprovedRecipients.Count == 0)
			{
				_command("RSET");
				return result;
			}
			r = _command("DATA");
			if (r.Code != 354)
			{
				result.GeneralErrors.Add(r);
				_command("RSET");
				return result;
			}
			string eml = mail.RenderEml();
			if (!eml.EndsWith("\r\n"))
				eml += "\r\n";
			eml = (eml.StartsWith(".") ? "." : "") + eml.Replace("\r\n.", "\r\n..");
			_write(eml + ".\r\n");
			r = _read();
			if (r.Code != 250)
				result.GeneralErrors.Add(r);
			else
				result.Status = result.RejectedRecipients.Count > 0 ? SendMessageStatus.PartialSuccess : SendMessageStatus.Success;
			return result;
		}

		/// <summary>
		/// Says QUIT and closes the connection; does nothing when it is already closed. Errors on
		/// the way are thrown only when throwOnError is true.
		/// </summary>
		public void Close(bool throwOnError)
		{
			if (_client == null)
				return;
			try
			{
				if (_client.Connected)
					_command("QUIT");
			}
			catch (Exception)
			{
				if (throwOnError)
					throw;
			}
			finally
			{
				_stream.Dispose();
				_client.Close();
				_client = null;
			}
		}

		private void _open(string host, int port, bool ssl)
		{
			_host = host;
			_client = new TcpClient(host, port);
			_stream = _client.GetStream();
			if (ssl)
				_startSsl();
			SmtpResponse r = _read();
			if (r.Code != 220)
				throw new ServerException("server not ready: " + string.Join(" ", r.Lines.ToArray()));
			_hello();
		}

		private void _startSsl()
		{
			SslStream ssl = new SslStream(_stream, false, (s, c, ch, e) => _sslConfiguration.Validate(this, c, ch, e));
			ssl.AuthenticateAsClient(_host);
			_stream = ssl;
		}

		private void _hello()
		{
			SmtpResponse r = _command("EHLO " + Dns.GetHostName());
			if (r.Code != 250)
				r = _expect("HELO " + Dns.GetHostName(), 250);
			_extensions = r.Lines;
		}

		private SmtpResponse _expect(string command, int code)
		{
			SmtpResponse r = _command(command);
			if (r.Code != code)
				throw new ServerException(command.Split(' ')[0] + " refused: " + r.Code + " " + string.Join(" ", r.Lines.ToArray()));
			return r;
		}

		private SmtpResponse _command(string command)
		{
			_write(command + "\r\n");
			return _read();
		}

		private void _write(string text)
		{
			byte[] bytes = MimeBase.Latin1.GetBytes(text);
			_stream.Write(bytes, 0, bytes.Length);
			_stream.Flush();
		}

		/// <summary>Reads a reply; "250-..." lines go on, "250 ..." ends it.</summary>
		private SmtpResponse _read()
		{
			SmtpResponse r = new SmtpResponse();
			while (true)
			{
				string line = _readLine();
				int code;
				if (line == null || line.Length < 3 || !int.TryParse(line.Substring(0, 3), out code))
					throw new ServerException("bad reply from the server: " + line);
				r.Lines.Add(line.Length > 4 ? line.Substring(4) : "");
				if (line.Length == 3 || line[3] != '-')
				{
					r.Code = code;
					return r;
				}
			}
		}

		private string _readLine()
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = _stream.ReadByte()) != -1)
			{
				if (b == '\n')
					return sb.ToString().TrimEnd('\r');
				sb.Append((char)b);
			}
			return sb.Length > 0 ? sb.ToString() : null;
		}

		private static string _base64(string s)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
		}
	}
}
