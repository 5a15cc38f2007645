// Stand-in for the declaration portal's web services: the authorization portal (SagePortalService of Eai.Shell.Model,
// namespace http://vendor.example/Portal/V3.0/), the operations that the program calls: TestConnection,
// GetDeclarationAuthorization, GetPortalXslStyleSheet (the folder's sheets, else a plain sheet of its own per
// declaration type), GetPortalXmlData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PortalStandIn
{
	/// <summary>An authorization given for one send: the EDI portal takes the declaration with its operation key.</summary>
	internal sealed class Grant
	{
		public string OperationKey;
		public string Login;
		public string ServiceType;
		public string TaxDebtorId;
		/// <summary>The declaration posted with it, null until then.</summary>
		public string UsedBy;
	}

	internal sealed class AuthorizationPortal
	{
		private const string Ns = PortalServer.SageNs;
		private readonly PortalServer _server;
		private readonly Dictionary<string, Grant> _grants = new Dictionary<string, Grant>();

		public AuthorizationPortal(PortalServer server)
		{
			_server = server;
		}

		/// <summary>The authorization of an operation key, null for a key this portal never gave.</summary>
		public Grant Find(string operationKey)
		{
			Grant grant;
			lock (_grants)
				return operationKey != null && _grants.TryGetValue(operationKey, out grant) ? grant : null;
		}

		public void Answer(string operation, XmlElement header, XmlElement request, string baseUrl, XmlWriter w)
		{
			switch (operation)
			{
				case "TestConnection":
					w.WriteStartElement("TestConnectionResult", Ns);
					PortalServer.Element(w, "EdiPortalUrl", Ns, baseUrl + _server.EdiPath);
					PortalServer.Element(w, "TrackingUrl", Ns, baseUrl + _server.EdiPath);
					w.WriteEndElement();
					break;
				case "GetDeclarationAuthorization":
					_authorize(header, request, baseUrl, w);
					break;
				case "GetPortalXslStyleSheet":
					_styleSheet(PortalServer.Text(request, "fileName"), w);
					break;
				case "GetPortalXmlData":
					_xmlData(PortalServer.Text(request, "dataId"), w);
					break;
				default:
					throw new PortalFault("The operation " + operation + " is not served");
			}
		}

		/// <summary>
		/// Checks the header: a known login, the method SageMD5V1, the operation and sub-operation signed, and
		/// the signature MD5(login + password + operation key + stamp (yyyyMMddHHmmss) + seed) in hexadecimal.
		/// Null when right, else why not.
		/// </summary>
		private string _check(XmlElement header, string operation, string subOperation)
		{
			if (header == null)
				return "No authentication header";
			string login = PortalServer.Text(header, "Login");
			string password = _server.Password(login);
			if (password == null)
				return "Unknown login " + login;
			if (PortalServer.Text(header, "AuthenticationMethod") != "SageMD5V1")
				return "Authentication method " + PortalServer.Text(header, "AuthenticationMethod") + " not supported";
			string operationKey = PortalServer.Text(header, "OperationKey");
			if (operationKey != operation || PortalServer.Text(header, "SubOperation") != subOperation)
				return "The signature is not for " + operation + " " + subOperation;
			// The stamp as the client wrote it (its own clock, without the offset).
			string stamp = PortalServer.Text(header, "Stamp") ?? "";
			DateTime time;
			if (stamp.Length < 19 || !DateTime.TryParseExact(stamp.Substring(0, 19), "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
				return "Wrong stamp " + stamp;
			string signature = PortalServer.Md5(login + password + operationKey + time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + PortalServer.Text(header, "Seed"));
			if (!string.Equals(signature, PortalServer.Text(header, "Signature"), StringComparison.OrdinalIgnoreCase))
				return "Wrong signature for the login " + login;
			return null;
		}

		private void _authorize(XmlElement header, XmlElement request, string baseUrl, XmlWriter w)
		{
			string serviceType = PortalServer.Text(request, "serviceType");
			string taxDebtorId = PortalServer.Text(request, "taxDebtorId");
			string refusal = _check(header, "GetDeclarationAuthorization", serviceType);
			w.WriteStartElement("GetDeclarationAuthorizationResult", Ns);
			if (refusal != null)
			{
				PortalServer.Element(w, "Status", Ns, "RejectedBySage");
				PortalServer.Element(w, "Message", Ns, refusal);
			}
			else
			{
				Grant grant = new Grant();
				grant.OperationKey = Guid.NewGuid().ToString("N");
				grant.Login = PortalServer.Text(header, "Login");
				grant.ServiceType = serviceType;
				grant.TaxDebtorId = taxDebtorId;
				lock (_grants)
					_grants[grant.OperationKey] = grant;
				string seed = Guid.NewGuid().ToString("N");
				PortalServer.Element(w, "Status", Ns, "AuthorizedBySage");
				PortalServer.Element(w, "Message", Ns, "Authorized: " + serviceType + (string.IsNullOrEmpty(taxDebtorId) ? "" : " for " + taxDebtorId));
				PortalServer.Element(w, "OperationKey", Ns, grant.OperationKey);
				PortalServer.Element(w, "Seed", Ns, seed);
				PortalServer.Element(w, "MD5Key", Ns, PortalServer.Md5(grant.Login + _server.Password(grant.Login) + grant.OperationKey + seed));
				PortalServer.Element(w, "AuthenticationMethod", Ns, "SageMD5V1");
				PortalServer.Element(w, "DeclarationUrl", Ns, baseUrl + _server.EdiPath);
				PortalServer.Element(w, "TrackingUrl", Ns, baseUrl + _server.EdiPath);
				PortalServer.Element(w, "CustomerCode", Ns, grant.Login);
				PortalServer.Element(w, "Pseudo", Ns, grant.Login);
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// The style sheet file of that name in the style sheet folder, else this portal's own sheet of a
		/// declaration type ("Xsl&lt;type&gt;.xsl"); no result for other names.
		/// </summary>
		private void _styleSheet(string fileName, XmlWriter w)
		{
			string name = Path.GetFileName(fileName ?? "");
			string file = _server.StyleSheetFolder == null || name.Length == 0 ? null : Path.Combine(_server.StyleSheetFolder, name);
			string content = file != null && File.Exists(file) ? File.ReadAllText(file) : _ownStyleSheet(name);
			if (content == null)
				return;
			w.WriteStartElement("GetPortalXslStyleSheetResult", Ns);
			PortalServer.Element(w, "FileName", Ns, name);
			PortalServer.Element(w, "Content", Ns, content);
			w.WriteEndElement();
		}

		/// <summary>
		/// A plain sheet for the type of "Xsl&lt;type&gt;.xsl" (null for other names): an HTML page, titled as the
		/// declaration's preview or, with the parameter style "bilan", as its return report, listing every
		/// value of the document (its elements' texts and attributes) by path.
		/// </summary>
		private static string _ownStyleSheet(string name)
		{
			if (!name.StartsWith("Xsl", StringComparison.Ordinal) || !name.EndsWith(".xsl", StringComparison.OrdinalIgnoreCase) || name.Length <= 7)
				return null;
			string type = System.Security.SecurityElement.Escape(name.Substring(3, name.Length - 7));
			return "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"html\" encoding=\"utf-8\"/>"
				+ "<xsl:param name=\"style\"/><xsl:template match=\"/\"><html><body><h1><xsl:choose><xsl:when test=\"$style = 'bilan'\">Bilan de retour</xsl:when>"
				+ "<xsl:otherwise>Aperçu</xsl:otherwise></xsl:choose> " + type + "</h1><table border=\"1\"><xsl:for-each select=\"//*[not(*)] | //@*\"><tr><td>"
				+ "<xsl:for-each select=\"ancestor::*\"><xsl:value-of select=\"name()\"/>/</xsl:for-each><xsl:if test=\"count(. | ../@*) = count(../@*)\">@</xsl:if>"
				+ "<xsl:value-of select=\"name()\"/></td><td><xsl:value-of select=\".\"/></td></tr></xsl:for-each></table></body></html></xsl:template></xsl:stylesheet>";
		}

		/// <summary>The portal's XML data of that id: the file "id.xml" of the same folder, no result when absent.</summary>
		private void _xmlData(string dataId, XmlWriter w)
		{
			string file = _server.StyleSheetFolder == null ? null : Path.Combine(_server.StyleSheetFolder, Path.GetFileName(dataId ?? "") + ".xml");
			if (file == null || !File.Exists(file))
				return;
			XmlDocument data = new XmlDocument();
			data.Load(file);
			w.WriteStartElement("GetPortalXmlDataResult", Ns);
			PortalServer.Element(w, "DataId", Ns, dataId);
			w.WriteStartElement("Data", Ns);
			data.DocumentElement.WriteTo(w);
			w.WriteEndElement();
			w.WriteEndElement();
		}
	}
}
