// Stand-in for a bank's EBICS server (EBICS H003 over HTTP POST, as the program's bank manager sends it):
// INI and HIA (ebicsUnsecuredRequest) take the subscriber's public key, HPB (ebicsNoPubKeyDigestsRequest) gives
// the bank's public key once both were received, an upload (ebicsRequest: FUL or another order type) is taken
// when its signature checks with the INI key, and kept in the order folder. Subscribers it does not know are
// refused (091002 EBICS_INVALID_USER_OR_USER_STATE). GET /orders lists the orders kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace EbicsBankStandIn
{
	/// <summary>A subscriber of the bank (host, partner, user) and the keys it sent.</summary>
	internal sealed class Subscriber
	{
		public string SignatureKey;
		public bool HiaDone;
		public readonly HashSet<string> OrderIds = new HashSet<string>();
		public bool Ready { get { return SignatureKey != null && HiaDone; } }
	}

	public sealed class EbicsBankServer
	{
		private const string H003 = "urn:org:ebics:H003";
		private readonly HttpListener _listener = new HttpListener();
		private readonly Dictionary<string, Subscriber> _subscribers = new Dictionary<string, Subscriber>(StringComparer.OrdinalIgnoreCase);
		private readonly RSACryptoServiceProvider _bankKey = new RSACryptoServiceProvider(2048);
		private readonly string _orderFolder;
		private readonly List<string> _orders = new List<string>();

		private EbicsBankServer(IEnumerable<string> users, string orderFolder)
		{
			foreach (string user in users)
				_subscribers[user.Trim()] = new Subscriber();
			_orderFolder = orderFolder;
			Directory.CreateDirectory(orderFolder);
		}

		public static EbicsBankServer Start(int port, IEnumerable<string> users, string orderFolder)
		{
			EbicsBankServer server = new EbicsBankServer(users, orderFolder);
			server._listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server._listener.Start();
			server._listener.BeginGetContext(server._onRequest, null);
			return server;
		}

		public void Stop()
		{
			_listener.Stop();
		}

		/// <summary>The orders kept: "HostID/PartnerID/UserID OrderType OrderID file".</summary>
		public string[] Orders
		{
			get { lock (_orders) return _orders.ToArray(); }
		}

		private void _onRequest(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.EndGetContext(result);
				_listener.BeginGetContext(_onRequest, null);
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				byte[] answer;
				if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/orders")
				{
					answer = Encoding.UTF8.GetBytes(string.Join("\n", Orders) + "\n");
					context.Response.ContentType = "text/plain; charset=utf-8";
				}
				else
				{
					XmlDocument request = new XmlDocument();
					request.Load(context.Request.InputStream);
					answer = Encoding.UTF8.GetBytes(Answer(request).OuterXml);
					context.Response.ContentType = "text/xml; charset=utf-8";
				}
				context.Response.OutputStream.Write(answer, 0, answer.Length);
			}
			catch (Exception e)
			{
				context.Response.StatusCode = 400;
				byte[] text = Encoding.UTF8.GetBytes(e.Message);
				context.Response.OutputStream.Write(text, 0, text.Length);
			}
			context.Response.Close();
		}

		/// <summary>The answer to one EBICS request.</summary>
		public XmlDocument Answer(XmlDocument request)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
			ns.AddNamespace("e", H003);
			string root = request.DocumentElement.LocalName;
			string user = _text(request, ns, "HostID") + "/" + _text(request, ns, "PartnerID") + "/" + _text(request, ns, "UserID");
			string orderType = _text(request, ns, "OrderType");
			string orderId = _text(request, ns, "OrderID");
			string data = _text(request, ns, "OrderData");
			string signature = _text(request, ns, "SignatureData");
			Console.WriteLine(root + " " + orderType + " " + orderId + " from " + user);
			lock (_subscribers)
			{
				Subscriber subscriber;
				if (!_subscribers.TryGetValue(user, out subscriber))
					return _response(root, "091002", "[EBICS_INVALID_USER_OR_USER_STATE] Subscriber unknown: " + user, null, null);
				if (root == "ebicsUnsecuredRequest" && (orderType == "INI" || orderType == "HIA"))
				{
					if (string.IsNullOrEmpty(data))
						return _response(root, "091010", "[EBICS_INVALID_ORDER_DATA_FORMAT] No key", null, null);
					RSACryptoServiceProvider key = new RSACryptoServiceProvider();
					// The key is read as base64 of an RSA key XML string; a real EBICS bank
					// receives INI and HIA order data compressed and in its own key-data XML. For
					// HIA, this stub parses the key but keeps nothing except the HiaDone flag,
					// where a real bank stores the sent authentication and encryption keys.
					key.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
					if (orderType == "INI")
						subscriber.SignatureKey = key.ToXmlString(false);
					else
						subscriber.HiaDone = true;
					return _response(root, "000000", "[EBICS_OK] " + orderType + " received", null, null);
				}
				if (root == "ebicsNoPubKeyDigestsRequest" && orderType == "HPB")
				{
					if (!subscriber.Ready)
						return _response(root, "091003", "[EBICS_INVALID_USER_STATE] INI and HIA first", null, null);
					// A real HPB answer holds the bank's authentication and encryption keys,
					// encrypted for the subscriber; this stub sends one unencrypted RSA key XML.
					return _response(root, "000000", "[EBICS_OK] Bank keys", null, Encoding.UTF8.GetBytes(_bankKey.ToXmlString(false)));
				}
				if (root == "ebicsRequest")
				{
					if (!subscriber.Ready)
						return _response(root, "091003", "[EBICS_INVALID_USER_STATE] Keys not initialised", null, null);
					if (string.IsNullOrEmpty(orderId) || orderId.Length != 4)
						return _response(root, "091005", "[EBICS_INVALID_ORDER_IDENTIFIER] " + orderId, null, null);
					if (subscriber.OrderIds.Contains(orderId))
						return _response(root, "091115", "[EBICS_ORDERID_ALREADY_EXISTS] " + orderId, null, null);
					if (string.IsNullOrEmpty(data))
						return _response(root, "091010", "[EBICS_INVALID_ORDER_DATA_FORMAT] No order data", null, null);
					byte[] order = Convert.FromBase64String(data);
					RSACryptoServiceProvider key = new RSACryptoServiceProvider();
					key.FromXmlString(subscriber.SignatureKey);
					// The SHA-256 RSA signature is checked straight over the base64-decoded order
					// data. Real H003 uploads carry encrypted, compressed order data and
					// signatures, and an authenticated request; this stub checks neither the
					// encryption nor the request's authentication.
					if (string.IsNullOrEmpty(signature) || !key.VerifyData(order, "SHA256", Convert.FromBase64String(signature)))
						return _response(root, "091301", "[EBICS_SIGNATURE_VERIFICATION_FAILED] " + orderId, null, null);
					subscriber.OrderIds.Add(orderId);
					// The whole upload is taken in one exchange, where real EBICS runs an
					// initialisation step that returns the transaction ID, followed by transfer
					// steps.
					string transaction = Guid.NewGuid().ToString("N").ToUpperInvariant();
					string file = Path.Combine(_orderFolder, user.Replace('/', '_') + "_" + orderType + "_" + orderId + ".dat");
					File.WriteAllBytes(file, order);
					lock (_orders)
						_orders.Add(user + " " + orderType + " " + orderId + " " + file);
					return _response(root, "000000", "[EBICS_OK] " + order.Length + " bytes received", transaction, null);
				}
				return _response(root, "091005", "[EBICS_UNSUPPORTED_ORDER_TYPE] " + orderType, null, null);
			}
		}

		private static string _text(XmlDocument doc, XmlNamespaceManager ns, string name)
		{
			XmlNode node = doc.SelectSingleNode("//e:" + name, ns);
			return node == null ? null : node.InnerText;
		}

		private static XmlDocument _response(string root, string code, string report, string transaction, byte[] orderData)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement response = (XmlElement)doc.AppendChild(doc.CreateElement(root == "ebicsRequest" ? "ebicsResponse" : "ebicsKeyManagementResponse", H003));
			response.SetAttribute("Version", "H003");
			XmlElement header = _add(response, "header");
			XmlElement mutable = _add(header, "mutable");
			_add(mutable, "ReturnCode").InnerText = code;
			_add(mutable, "ReportText").InnerText = report;
			if (transaction != null)
				_add(_add(header, "static"), "TransactionID").InnerText = transaction;
			XmlElement body = _add(response, "body");
			if (orderData != null)
				_add(_add(body, "DataTransfer"), "OrderData").InnerText = Convert.ToBase64String(orderData);
			_add(body, "ReturnCode").InnerText = code;
			return doc;
		}

		private static XmlElement _add(XmlElement parent, string name)
		{
			return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, H003));
		}
	}
}
