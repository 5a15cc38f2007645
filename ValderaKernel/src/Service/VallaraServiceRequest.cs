/*
 * Builds one signed XML ServiceRequest from queued operations and posts it to the proxy's URL,
 * retrying after failures. _genRequestDoc writes the login, timestamp, seed, site, locale, version
 * and an MD5 signature, then appends each operation's XML. Send posts that document and parses the
 * reply into a collection. It stops at the first usable reply and throws at once if the reply is a
 * remote exception. All operations must be added before Send, because the document is built once
 * when Send starts.
 */
namespace Valdera.Kernel.Service
{
	using System;
	using System.Xml;
	using System.Threading;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Globalization;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Http;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Cryptography;

	public class VallaraServiceRequest : VallaraObject
	{
		private VallaraServiceProxy _client;
		private VallaraArrayList _operations;
		private int _seed;

		// CONSTRUCTOR
		internal VallaraServiceRequest(VallaraServiceProxy client, int seed)
		{
			_client = client;
			_operations = new VallaraArrayList();
			_seed = seed;
		}

		// PUBLIC METHODS
		public void AddOperation(VallaraServiceOperation op)
		{
			_operations.Add(op);
		}

		private XmlDocument _genRequestDoc()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement request = doc.CreateElement("ServiceRequest");
			doc.AppendChild(request);
      
			request.SetAttribute("login", _client.Login);
      
			VallaraTimestamp curTime = new VallaraTimestamp();
			// The same canonical string is used as the attribute and inside the signature, so the
			// server can recompute the signature from what it receives.
			string sstamp = curTime.ToCanonicalString();
			request.SetAttribute("stamp", sstamp);

			request.SetAttribute("seed", _seed.ToString());

			request.SetAttribute("site", "admin");

			VallaraLocale locale = VallaraCurrentThread.Locale;
			if (locale != null) request.SetAttribute("locale", locale.CompatibilityName);

			// The password is never sent itself, only hashed. The pieces are concatenated without
			// separators in this exact order, which the receiving side has to reproduce.
			string str = "admin" + _client.Login + _client.Password + _seed + sstamp;
			string signature = VallaraMD5.HexEncode(str);
			request.SetAttribute("signature", signature);
			request.SetAttribute("version", _client.Version);

			// Operations keep the order in which AddOperation queued them.
			for (int i = 0; i < _operations.Count; i++)
			{
				VallaraServiceOperation op = (VallaraServiceOperation) _operations[i];
				XmlElement element = op.ToXmlElement(doc);

				request.AppendChild(element);
			}
      
			return doc;
		}

		private static VallaraServiceResponse _genResponseFromDoc(XmlDocument doc)
		{
			VallaraCollection.Domain domain = VallaraCollection.MakeDomain(VallaraBaseObject.AbstractFactory);

			XmlElement responseElem = doc.DocumentElement;
			if (responseElem == null) throw new VallaraException("empty XML response!");

			// The root element is read as a collection whose items may be any base object kind.
			VallaraCollection results = (VallaraCollection) domain.CreateFromXmlElement(null, null, responseElem);

			return new VallaraServiceResponse(results);
		}

		public VallaraServiceResponse Send(bool fromServer, int maxAttempts, int timeoutMillis)
		{
			// Built once, so every retry sends an identical stamp, seed and signature.
			XmlDocument request = _genRequestDoc();
			XmlDocument doc = null;
			VallaraServiceResponse serviceResp = null;
			int attempt = 0;
			bool success = false;

			// With maxAttempts 3, attempts are numbered 0, 1 and 2. Failures on 0 and 1 are
			// logged, and a failure on 2 is rethrown.
			while ((attempt < maxAttempts) && (!success))
			{
				long send = new VallaraTimestamp().Millis;
				try
				{
					doc = VallaraXmlHttp.RequestXml(_client.Url, request, timeoutMillis);
					serviceResp = _genResponseFromDoc(doc);
				}
				catch(Exception ex)
				{
					if (attempt == maxAttempts - 1)
						throw ex;
					else
						VallaraLog.Warning("RequestXml Failed (" + attempt + ")", VallaraException.GetFullMessage(ex));					
				}

				if (serviceResp != null)
				{
					if (serviceResp.Results != null && serviceResp.Results.FirstElement is VallaraBaseObject)
					{
						VallaraBaseObject firstResp = (VallaraBaseObject) serviceResp.Results.FirstElement;
						VallaraExceptionValue remoteExceptionValue = firstResp as VallaraExceptionValue;

						if (remoteExceptionValue == null)
						{
							success = true;
						}
						else
						{
							// A remote exception ends Send immediately, without retrying.
							throw new VallaraException("RequestXml Failed because of remote exception (" + attempt + ") " + remoteExceptionValue.Message, remoteExceptionValue.Traceback);

						}
					}
					else
					{
						// An empty result or a first item that is not an object still counts as
						// success.
						success = true;
					}
				}
				
				
			
				if (!success)
				{
					attempt++;
					// Waits in one-second steps until timeoutMillis has passed since this attempt
					// began. For example, with timeout 5000, a failure at 1200 ms sleeps about
					// four seconds before the next try.
					while (new VallaraTimestamp().Millis - send < timeoutMillis)
						Thread.Sleep(1000);          
				}
			}

			// Null only if maxAttempts is zero or less, since otherwise the loop either succeeds
			// or throws.
			return serviceResp;			
		}

		public VallaraServiceResponse SendFromClient()
		{
			// Client and server sends both use the general attempt and timeout settings, not the
			// payment-specific ones.
			return Send(false, PrinoraServiceConfigContainer.SendAttempts, PrinoraServiceConfigContainer.TimeoutMillis);
		}

		public VallaraServiceResponse SendFromServer()
		{
			return Send(true, PrinoraServiceConfigContainer.SendAttempts, PrinoraServiceConfigContainer.TimeoutMillis);
		}
	}
}
