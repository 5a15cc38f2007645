using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Services.BankEbics.Model.Bank;

namespace Eai.Services.BankEbics.Bizlog.Bank
{
	/// <summary>
	/// The exchanges with a bank's EBICS server (EBICS H003 requests over HTTP POST to the bank's URL):
	/// the key initialisation (INI, HIA, HPB) and the upload of a service's file, and the transfers
	/// that the EBICS agent asks for, each recorded in the history.
	/// </summary>
	public sealed partial class BkEBankManager
	{
		private const string H003 = "urn:org:ebics:H003";
		/// <summary>EBICS return code of a request done.</summary>
		public const string EbicsOk = "000000";

		/// <summary>The answer of the bank to the last request: return code, report, transaction.</summary>
		public sealed class EbicsAnswer
		{
			public string ReturnCode;
			public string ReportText;
			public string TransactionId;
			public byte[] OrderData;
			public bool IsOk { get { return ReturnCode == EbicsOk; } }
		}

		/// <summary>
		/// The user's key (signature A005, also given as authentication and encryption key in HIA),
		/// kept in the file named by the bank's CertificatA005File; made at the first initialisation.
		/// </summary>
		private RSACryptoServiceProvider _userKey(BkEBankEbics bank)
		{
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
			if (!string.IsNullOrEmpty(bank.CertificatA005File) && File.Exists(bank.CertificatA005File))
			{
				rsa.FromXmlString(File.ReadAllText(bank.CertificatA005File));
				return rsa;
			}
			string folder = Path.Combine(VallaraApplicationData.CommonFolder, "BankEbics");
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, bank.ClefPrimaire + ".A005.xml");
			File.WriteAllText(file, rsa.ToXmlString(true));
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				bank.CertificatA005File = file;
				scope.Commit();
			}
			return rsa;
		}

		/// <summary>Posts one EBICS request to the bank and reads its answer.</summary>
		public EbicsAnswer SendEbicsRequest(BkEBankEbics bank, string root, string orderType, string orderId, string orderAttribut, byte[] orderData, byte[] signature)
		{
			XmlDocument request = new XmlDocument();
			XmlElement ebics = (XmlElement)request.AppendChild(request.CreateElement(root, H003));
			ebics.SetAttribute("Version", "H003");
			XmlElement header = _add(_add(ebics, "header"), "static");
			_add(header, "HostID").InnerText = bank.HostID;
			_add(header, "PartnerID").InnerText = bank.PartnerID;
			_add(header, "UserID").InnerText = bank.UserID;
			XmlElement details = _add(header, "OrderDetails");
			_add(details, "OrderType").InnerText = orderType;
			_add(details, "OrderID").InnerText = orderId ?? "";
			_add(details, "OrderAttribute").InnerText = orderAttribut ?? "";
			XmlElement transfer = _add(_add(ebics, "body"), "DataTransfer");
			if (orderData != null)
				_add(transfer, "OrderData").InnerText = Convert.ToBase64String(orderData);
			if (signature != null)
				_add(transfer, "SignatureData").InnerText = Convert.ToBase64String(signature);

			HttpWebRequest http = (HttpWebRequest)WebRequest.Create(bank.UrlBank);
			http.Method = "POST";
			http.ContentType = "text/xml; charset=utf-8";
			byte[] bytes = Encoding.UTF8.GetBytes(request.OuterXml);
			using (Stream stream = http.GetRequestStream())
				stream.Write(bytes, 0, bytes.Length);
			XmlDocument response = new XmlDocument();
			using (HttpWebResponse answer = (HttpWebResponse)http.GetResponse())
			using (Stream stream = answer.GetResponseStream())
				response.Load(stream);
			XmlNamespaceManager ns = new XmlNamespaceManager(response.NameTable);
			ns.AddNamespace("e", H003);
			EbicsAnswer result = new EbicsAnswer();
			result.ReturnCode = _text(response, ns, "//e:ReturnCode");
			result.ReportText = _text(response, ns, "//e:ReportText");
			result.TransactionId = _text(response, ns, "//e:TransactionID");
			string data = _text(response, ns, "//e:OrderData");
			result.OrderData = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data);
			VallaraLog.Info("EBICS", orderType + " " + orderId + " to " + bank.HostID + ": " + result.ReturnCode + " " + result.ReportText);
			return result;
		}

		private static XmlElement _add(XmlElement parent, string name)
		{
			return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, H003));
		}

		private static string _text(XmlDocument doc, XmlNamespaceManager ns, string path)
		{
			XmlNode node = doc.SelectSingleNode(path, ns);
			return node == null ? null : node.InnerText;
		}

		private void _setBank(BkEBankEbics bank, BkEBankState state, string error)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				bank.StatusBank = state;
				bank.LastError = error;
				scope.Commit();
			}
		}

		/// <summary>
		/// Sends the user's keys (INI, then HIA) and fetches the bank's keys (HPB); the bank's state
		/// follows each step, and stops at the step refused (IniError, HiaError, HpbError) with the
		/// bank's report in LastError and labelError. orderIds gives the INI, HIA and HPB order ids,
		/// the next order ids of the bank when missing.
		/// </summary>
		public bool ImplementEbicsContextInitialisation(BkEBankEbics bank, string[] orderIds, byte[] pkcs7, ref bool chain, ref string labelError)
		{
			RSACryptoServiceProvider key = _userKey(bank);
			byte[] publicKey = Encoding.UTF8.GetBytes(key.ToXmlString(false));
			string[] types = { "INI", "HIA", "HPB" };
			BkEBankState[] requests = { BkEBankState.IniRequest, BkEBankState.HiaRequest, BkEBankState.HpbRequest };
			BkEBankState[] responses = { BkEBankState.IniResponse, BkEBankState.HiaResponse, BkEBankState.HpbResponse };
			BkEBankState[] errors = { BkEBankState.IniError, BkEBankState.HiaError, BkEBankState.HpbError };
			string[] ids = new string[3];
			for (int i = 0; i < 3; i++)
			{
				_setBank(bank, requests[i], null);
				if (orderIds != null && orderIds.Length > i && !string.IsNullOrEmpty(orderIds[i]))
					ids[i] = orderIds[i];
				else
				{
					bank.IncrementBankOrder();
					ids[i] = bank.OrderID;
				}
				EbicsAnswer answer;
				try
				{
					answer = SendEbicsRequest(bank, i < 2 ? "ebicsUnsecuredRequest" : "ebicsNoPubKeyDigestsRequest", types[i], ids[i], "DZNNN", i < 2 ? publicKey : null, null);
				}
				catch (Exception e)
				{
					answer = new EbicsAnswer { ReturnCode = "061001", ReportText = e.Message };
				}
				if (!answer.IsOk)
				{
					labelError = answer.ReturnCode + " " + answer.ReportText;
					_setBank(bank, errors[i], labelError);
					return false;
				}
				_setBank(bank, responses[i], null);
				if (i == 2 && answer.OrderData != null)
				{
					using (SHA256 sha = SHA256.Create())
					using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
					{
						bank.LibelleInitialisation = "HPB " + BitConverter.ToString(sha.ComputeHash(answer.OrderData)).Replace("-", "");
						scope.Commit();
					}
				}
			}
			bank.SetOrderIdBank(ids[0], ids[1], ids[2], bank.OrderID, bank.PSR, true, DateTime.Now, DateTime.Now, bank.CountryCode, bank.UseSSL3);
			chain = false;
			labelError = "";
			return true;
		}

		/// <summary>The bank's answer to the last upload of this manager.</summary>
		public EbicsAnswer LastAnswer { get; private set; }

		/// <summary>
		/// Uploads a file to the bank under the order type given (FUL, the service's EBICS type …),
		/// signed with the user's A005 key, with the bank's next order id. The bank's answer is in
		/// LastAnswer, its report in the bank's LastError when refused.
		/// </summary>
		public bool TransmitEbicsOrder(BkEBankEbics bank, string order, string fileName, string orderAttribut)
		{
			bank.IncrementBankOrder();
			byte[] data = File.ReadAllBytes(fileName);
			byte[] signature;
			using (RSACryptoServiceProvider key = _userKey(bank))
				signature = key.SignData(data, "SHA256");
			try
			{
				LastAnswer = SendEbicsRequest(bank, "ebicsRequest", order, bank.OrderID, orderAttribut, data, signature);
			}
			catch (Exception e)
			{
				LastAnswer = new EbicsAnswer { ReturnCode = "061001", ReportText = e.Message };
			}
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				bank.LastError = LastAnswer.IsOk ? null : LastAnswer.ReturnCode + " " + LastAnswer.ReportText;
				scope.Commit();
			}
			return LastAnswer.IsOk;
		}

		/// <summary>
		/// One transfer of a service: a history entry (idCmd groups the entries of one order), the
		/// service's file uploaded to its bank, the entry done (Fini) or in error with the bank's
		/// report or the reason.
		/// </summary>
		public BkEHistoriqueConnexion Transfer(BkEServiceBank service, BkESession session, string commentaire, string fileName, bool isTest, Guid idCmd)
		{
			string file = string.IsNullOrEmpty(fileName) ? service.CheminFichier : fileName;
			BkEHistoriqueConnexion historique = CreateHistoriqueConnexion(service, session, commentaire, file, isTest || service.Test, idCmd);
			historique.SetState(BkEEtatTransfert.EnCours);
			BkEBankEbics bank = service.BankEbics;
			if (!File.Exists(file))
			{
				historique.UpdateHistoriqueConnexion(service, BkEEtatTransfert.Erreur, "File not found: " + file, file, historique.Test, null, null, null, null);
				return historique;
			}
			bool done = TransmitEbicsOrder(bank, string.IsNullOrEmpty(service.TypeEbics) ? "FUL" : service.TypeEbics, file, historique.Test ? "DZHNT" : "DZHNN");
			historique.UpdateHistoriqueConnexion(service, done ? BkEEtatTransfert.Fini : BkEEtatTransfert.Erreur,
				done ? "" : LastAnswer.ReturnCode + " " + LastAnswer.ReportText, file, historique.Test, LastAnswer.TransactionId, null, DateTime.Now, bank.OrderID);
			return historique;
		}
	}
}
