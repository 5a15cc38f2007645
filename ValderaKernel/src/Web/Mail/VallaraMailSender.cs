using System;
using System.Linq;
using Limilabs.Mail;
using Limilabs.Client.SMTP;
using Limilabs.Client;
using Valdera.Kernel.Core;
using System.IO;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Web.Mail
{
	public sealed class VallaraMailSender
	{
		static VallaraMailSender _mailSender;

		/// <summary>
		/// Mail log delegate
		/// </summary>
		public VallaraMailSenderLogDelegate DelegateLog
		{
			get { return _delegateLog; }
			set { _delegateLog = value; }
		}

		/// <summary>
		/// Mail error delegate
		/// </summary>
		public VallaraMailSenderExceptionErrorDelegate DelegateError
		{
			get { return _delegateError; }
			set { _delegateError = value; }
		}

		Smtp _smtp;
		string _server;
		int _port = 25;
		bool _ssl = false;
		bool _expliciteSslMode =  false;
		string _user;
		string _password;
		VallaraMailSenderLogDelegate _delegateLog;
		VallaraMailSenderExceptionErrorDelegate _delegateError;

		//a manual connect to the smtp server has been required
		bool manualConnect = false;
		bool sslCheckCertificate = true;
		// the server should be disconnect once all the task are achived
		bool shouldDisconnect = false;
		// to avoid concurrent acces to methode connect/disconnect
		object lockThis = new object();
		// nb of task which runs in background
		int nbTaskBackGround = 0;

		int canManualDisconnect = 0;
		#region Initialisation

		public VallaraMailSender()
		{
			_server = PrinoraWebConfigContainer.SmtpHost;
		}
		public VallaraMailSender(bool manualConnect)
		{
			_server = PrinoraWebConfigContainer.SmtpHost;
			this.manualConnect = manualConnect;
		}

		#endregion
		/// <summary>
		/// Permet de définir le serveur smtp au niveau global de l'application
		/// </summary>
		/// <param name="smtpHost">Serveur smtp</param>
		public static void SetSmtpHost(string smtpHost)
		{
			PrinoraWebConfigContainer.SmtpHost = smtpHost;
		}

		/// <summary>
		/// Expliciite TLS/SSL connection mode
		/// </summary>
		public bool ExpliciteSslMode
		{
			get { return _expliciteSslMode; }
			set
			{
				// Setters change the value under lockThis, so they never alter settings in the
				// middle of a send.
				if(_expliciteSslMode != value)
					lock (lockThis)
					{
						_expliciteSslMode = value;
					}
			}
		}

		public bool SslCheckCertificate
		{
			get { return sslCheckCertificate; }
			set { sslCheckCertificate = value; }
		}

		
		/// <summary>
		/// User login
		/// </summary>
		public string User
		{
			get { return _user; }
			set
			{
				if (_user != value)
					lock (lockThis)
					{
						_user = value;
					}
			}
		}

		/// <summary>
		/// User password
		/// </summary>
		public string Password
		{
			get { return _password; }
			set
			{
				if (_password != value)
					lock (lockThis)
					{
						_password = value;
					}
			}
		}

		/// <summary>
		/// The smpt server port
		/// </summary>
		public int Port
		{
			get { return _port; }
			set
			{
				if (_port != value)
					lock (lockThis)
					{
						_port = value;
					}
			}
		}
		/// <summary>
		/// Use of ssl  to send the mail
		/// </summary>
		public bool UseSsl
		{
			get { return _ssl; }
			set
			{
				if (_ssl != value)
					lock (lockThis)
					{
						_ssl = value;
					}
			}
		}

		/// <summary>
		/// Server name (or Ip)
		/// </summary>
		public string SmtpServer
		{
			get { return _server; }
			set
			{
				if (_server != value)
					lock (lockThis)
					{
						_server = value;
					}
			}
		}

		public static VallaraMailSender Instance
		{
			get
			{
				// The lazy instance uses the default constructor, so it manages connections
				// automatically.
				if(_mailSender == null)
					_mailSender = new VallaraMailSender();
				return _mailSender;
			}
		}

		public static void Send_s(VallaraMailMessage message, bool sendInBackground)
		{
			Instance.Send(message, sendInBackground);
		}

		/// <summary>
		/// Send the message
		/// </summary>
		public bool Send(VallaraMailMessage message, bool sendInBackground)
		{
			if (sendInBackground)
			{
				var buffer = new BackGroundSender();
				buffer.message = message;
				buffer.server = this;
				lock (lockThis)
				{
					// Counted before queuing so that InternalDisconnect and Disconnect keep the
					// connection open until this send has run.
					nbTaskBackGround++;
				}
				VallaraLog.Info("Email", "EMAIL_TRACE", "Call VallaraMailSender.Send() message in background : From=" + message.From + " - Subject=" + message.Subject);
				// The return value only says whether the work item was queued, not whether the
				// mail was sent.
				return System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(_sendCb), buffer);
			}
			else
			{
				return _sendInternal(message, false);
			}
		}

		/// <summary>
		/// Callback appelé par le ThreadPool on récupère l'objet et on attaque l'envoi proprement dit
		/// </summary>
		/// <param name="messageObj"></param>
		private static void _sendCb(object messageObj)
		{
			BackGroundSender buffer = (BackGroundSender)messageObj;
			// Runs on a thread-pool thread; passing true makes InternalDisconnect decrement the
			// background counter that Send incremented.
			buffer.server._sendInternal(buffer.message, true);
		}

		/// <summary>
		/// A struct, so it is boxed when passed to the thread pool.
		/// </summary>
		private struct BackGroundSender
		{
			public VallaraMailMessage message;
			public VallaraMailSender server;
		}

		/// <summary>
		/// Fonction interne permettant l'envoi du mail
		/// </summary>
		/// <param name="mailMessage"></param>
		private bool _sendInternal(VallaraMailMessage mailMessage, bool backGround)
		{
			// The whole send runs under lockThis, so queued background sends and direct sends go
			// out one at a time and the property setters wait until the current send ends.
			bool ret = true;
			lock (lockThis)
			{
				IMail message = null;
				try
				{
					// get the message
					message = mailMessage.Message;

					// patch for outlook MS compatibilty
					_patchMail(message);

					// connect if the connection management is automatic
					if (!manualConnect)
						InternalConnect();
					/// if the connection management is manual and the connection is not already done
					/// we connect automatically and we should disconnect after sending
					else if (_smtp == null || !_smtp.Connected || !_smtp.Socket.Connected)
					{
						InternalConnect();
						// The connection was opened just for this send, so the finally block
						// closes it again, unless background sends are still pending.
						shouldDisconnect = true;
					}

					// The connection is already open here; a message with no recipient is only
					// logged, returns false and raises no post event.
					if (string.IsNullOrEmpty(mailMessage.To) && string.IsNullOrEmpty(mailMessage.Cc)
											&& string.IsNullOrEmpty(mailMessage.Bcc))
					{
						string info = "Message without any recipient from '" + mailMessage.From;
						info += " Date=" + mailMessage.Date;
						info = info + " Subject='" + mailMessage.Subject + "'";
						VallaraLog.Warning("Email", "FAILED_EMAIL", info);
						ret = false;
					}
					else
					{

						SendMessageResult result = _smtp.SendMessage(message);

						string info = "Status : " + result.Status + " Message from '" + mailMessage.From + "' sent to '" + mailMessage.To + "' ";
						if (!string.IsNullOrEmpty(mailMessage.Cc))
							info = info + "Cc = '" + mailMessage.Cc + "' ";
						if (!string.IsNullOrEmpty(mailMessage.Bcc))
							info = info + "Bcc = '" + mailMessage.Bcc + "' ";
						info = info + "Subject='" + mailMessage.Subject + "'";

						if (result.Status == SendMessageStatus.Success || result.Status == SendMessageStatus.PartialSuccess)
						{
							// log if needed
							if (PrinoraWebConfigContainer.LogMailSent)
								_logMailSentOnFileSystem(message);
							if (result.Status == SendMessageStatus.PartialSuccess)
							{
								VallaraLog.Warning("Email", "EMAIL_PARTIAL_SENT", info);
								LogResult(message, result);
								// For a partial success, a rejected address that appears within
								// the To string leaves the result true; any other rejected address
								// makes it false.
								foreach (string err in result.RejectedRecipients)
								{
									if (!mailMessage.To.Contains(err))
										ret = false;
								}
							}
							else
								VallaraLog.Info("Email", "EMAIL_SENT", info);
						}
						else
						{
							VallaraLog.Error("Email", "FAILED_EMAIL", info);
							LogResult(message, result);
							ret = false;
						}
						mailMessage.RaisePostEvent(this, result);
					}
				}
				catch (System.Net.Mail.SmtpFailedRecipientsException ex)
				{
					VallaraLog.Warning("Email", "INVALID_EMAIL", "Invalid email address: " + ex.FailedRecipient);

					// Delegate action after error
					if (_delegateError != null)
					{
						_delegateError(ex);
					}

					ret = false;
				}
				catch (System.Net.Mail.SmtpException ex)
				{
					VallaraLog.Warning("Email", "FAILED_EMAIL", "Error while sending mail: " + ex.Message);

					// Delegate action after error
					if (_delegateError != null)
					{
						_delegateError(ex);
					}
					ret = false;
				}
				catch (ServerException ex)
				{
					VallaraLog.Warning("Email", "SERVER_ERROR", "Error from the smtp server: " + ex.Message);
					// Server errors save the message to disk even when LogMailSent is off.
					_logMailSentOnFileSystem(message);

					// Delegate action after error
					if (_delegateError != null)
					{
						_delegateError(ex);
					}
					ret = false;
				}
				catch (Exception ex)
				{
					VallaraLog.Warning("Email", "FAILED_EMAIL", "Error while sending mail: " + ex.Message);
					VallaraLog.Exception(ex);

					// Delegate action after error
					if (_delegateError != null)
					{
						_delegateError(ex);
					}
					ret = false;
				}
				finally
				{
					try
					{
						InternalDisconnect(backGround);
					}
					catch (Exception ex)
					{
						VallaraLog.Exception(ex);
					}
				}

				// inform the delegates
				if (_delegateError != null)
					_delegateError(null);
			}
			return ret;
		}


		private void InternalDisconnect(bool backGround)
		{
			if (backGround)
				nbTaskBackGround--;
			// With manual management the connection is closed only when a Disconnect or an
			// auto-connect asked for it and no queued background send remains.
			if (!manualConnect || (shouldDisconnect && nbTaskBackGround == 0))
			{
				// Detaches the handler under the same condition used to attach it in
				// InternalConnect.
				if (UseSsl && !sslCheckCertificate)
					_smtp.SSLConfiguration.ServerCertificateValidate -= new ServerCertificateValidateEventHandler(SSLConfiguration_ServerCertificateValidate);

				/// if the message hasn't been successfully sent the smtp client is already closed
				/// calling CLose() again close without failing
				_smtp.Close(false);

				shouldDisconnect = false;
			}
		}

		private void LogResult(IMail mail, SendMessageResult r)
		{
			string content = string.Empty;

			foreach (string add in r.ApprovedRecipients)
			{
				string ado = add;
				content += ado + " ok \r\n";
			}

			foreach (string add in r.RejectedRecipients)
			{
				string ado = add;
				content += ado + " ko \r\n";
				// Error details are added only for rejected recipients that have an entry in the
				// error map.
				if (r.RejectedRecipientsErrors[ado] != null)
				{
					content += GetSmtpError(r.RejectedRecipientsErrors[ado]);
				}
			}

			foreach (SmtpResponse resp in r.GeneralErrors)
				content += GetSmtpError(resp);

			if (r.FromRejected)
				content += "the from field has been rejected";

			VallaraLog.Error("Email", r.Status.ToString(), content);
		}

		static string GetSmtpError(SmtpResponse resp)
		{
			string content = "status : " + resp.Status + " Code : " + resp.Code + " errors  : ";
			foreach (string s in resp.Lines)
				content += s + " - ";
			content += "\r\n";

			return content;
		}
		/// <summary>
		/// Log du mail dans un fichier
		/// </summary>
		/// <param name="mailMessage"></param>
		private void _logMailSentOnFileSystem(IMail mailMessage)
		{
			try
			{
				// The date format gives one folder per month with a subfolder per day under the
				// mails folder.
				string dir = VallaraApplicationData.CommonFolder + "\\mails\\" + new VallaraDate().Format(@"yyyy-MM\\dd");

				if (!System.IO.Directory.Exists(dir))
					System.IO.Directory.CreateDirectory(dir);

				// Ticks are appended so that two mails with the same subject get distinct file
				// names.
				string path = System.IO.Path.Combine(dir, VallaraString.MakeValidFileName(mailMessage.Subject + "_" + System.DateTime.Now.Ticks.ToString()) + ".eml");
				mailMessage.Save(path);
				VallaraLog.Info("EMail", "EMAIL_TRACE", "Mail message contains saved : " + path);
			}
			catch (Exception ex)
			{
				// A failure to save the copy is only logged and never fails the send.
				VallaraLog.Exception(ex);
			}
		}

		private string _HostName
		{
			get { return System.Environment.MachineName; }
		}

		/// <summary>
		/// is this sender connected manually
		/// </summary>
		public bool IsManualConnected
		{
			get
			{
				// True only between a Connect and its matching last Disconnect on a sender built
				// for manual connection.
				return manualConnect&&canManualDisconnect!=0;
			}
		}
		/// <summary>
		/// a manual connection to the smtp server unlocks the possibility of sending mail on a same connection
		/// the connection will be created by calling Connect()
		/// Disconnect() must called after sending all the mail
		/// </summary>
		public void Connect()
		{
			// Manual Connect and Disconnect do nothing in continuous integration mode, so sends
			// there fall back to an auto-connect per message.
			if (PrinoraExecutionEnvironement.Environement != PrinoraExecutionEnvironement.Mode.ContinueIntegration)
			{
				if (!manualConnect)
					throw new VallaraException("This sender can be connected manually");
				lock (lockThis)
				{
					// background messages are being sent: the connection must stay open after them
					if (nbTaskBackGround != 0)
					{
						// The background sends share the open connection; clearing the flag stops
						// the last of them from closing it.
						shouldDisconnect = false;
					}
					else
					{
						//nothing immediate has been launched
						//we establish the connection
						InternalConnect();
					}
					// Counts nested Connect calls; only the matching last Disconnect closes the
					// connection.
					canManualDisconnect++;
				}
			}
		}

		private void InternalConnect()
		{
			// A new client is created on every connect; the previous instance is not reused.
			_smtp = new Smtp();
			if (!UseSsl)
				_smtp.Connect(_server, _port);
			else
			{
				// check the certificate means that the certificate provided by smtp server is trusted
				// verification should be disable when the smtp server is used in intranet and has not certificate signed by a trustworthy authority
				if (!sslCheckCertificate)
					_smtp.SSLConfiguration.ServerCertificateValidate += new ServerCertificateValidateEventHandler(SSLConfiguration_ServerCertificateValidate);

				// Explicite SSL mode
				if (_expliciteSslMode)
				{
					// A port of 0 leaves the choice of port to the library's default for the mode.
					if (_port == 0)
						_smtp.Connect(_server);
					else
						_smtp.Connect(_server, _port);
					// Explicit mode opens a plain connection and then upgrades it with STARTTLS,
					// while the other branch opens TLS from the start.
					_smtp.StartTLS();
				}
				else
				{ // Ssl mode
					if (_port == 0)
						_smtp.ConnectSSL(_server);
					else
						_smtp.ConnectSSL(_server, _port);
				}
			}
			// Login is attempted only when both user and password are set.
			if (!string.IsNullOrEmpty(User) && !string.IsNullOrEmpty(Password))
				_smtp.UseBestLogin(User, Password);
		}

		void SSLConfiguration_ServerCertificateValidate(object sender, ServerCertificateValidateEventArgs e)
		{
			// Accepts any server certificate; it is attached only when SslCheckCertificate is
			// false.
			e.IsValid = true;
		}

		/// <summary>
		/// Manual disconnect
		/// Provide the previously connection made manually
		/// </summary>
		public void Disconnect()
		{
			if (PrinoraExecutionEnvironement.Environement != PrinoraExecutionEnvironement.Mode.ContinueIntegration)
			{
				if (!manualConnect)
					throw new VallaraException("This sender can be disconnected manually");
				lock (lockThis)
				{
					// count the number of manual connection
					// if this is the last that need to disconnect
					//  then disconnect
					canManualDisconnect--;
					// The connection is closed only when the count returns to zero; earlier calls
					// just decrement it.
					if (canManualDisconnect == 0)
					{
						// we can disconnect right now
						if (nbTaskBackGround == 0)
						{
							if (UseSsl && !sslCheckCertificate)
								_smtp.SSLConfiguration.ServerCertificateValidate -= new ServerCertificateValidateEventHandler(SSLConfiguration_ServerCertificateValidate);

							// nothing has to use the smtp client
							shouldDisconnect = false;
							_smtp.Close(false);
						}
						else
						{
							/// background task have to be completed
							/// the last background will disconnect the smtp client
							shouldDisconnect = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Patch pour le client smtp limilabs pour accepter l'attribut correct 'attachment'
		/// </summary>
		/// <param name="message"></param>
		private void _patchMail(IMail message)
		{
			// Signed messages are left untouched, because changing their headers would break the
			// signature.
			if (!message.IsSigned)
				_patchMail(message.Document.Root);
		}

		/// <summary>
		/// Patch pour le client smtp limilabs pour accepter l'attribut correct 'attachment'
		/// </summary>
		/// <param name="node"></param>
		private void _patchMail(Limilabs.Mail.MIME.MimeBase node)
		{
			// Walks nested multiparts recursively, so each part at any depth is patched.
			if (node is Limilabs.Mail.MIME.MimeMultipart)
			{
				foreach (Limilabs.Mail.MIME.MimeBase node2 in ((Limilabs.Mail.MIME.MimeMultipart)(node)).Parts)
				{
					_patchMail(node2);
				}
			}
			if (node.Headers["content-disposition"] != null)
				node.Headers["content-disposition"] = node.Headers["content-disposition"].Replace("Attachment", "attachment");
		}
	}
}
