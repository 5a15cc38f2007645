// Stand-in for the declaration portal's web services: the EDI portal (EdiPortalService of Eai.Shell.Model, namespace
// http://edi-portal.example/EdiPortal/V3.0/), the operations that the program calls: the Post*Declaration
// operations (PostRibToIban, PostDadsuInscription too) and GetDeclarationStatuses; a RIB list posted as text is
// answered by RibToIban.cs, an employer certificate (AED) by EmployerCertificate.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace PortalStandIn
{
	/// <summary>A declaration the EDI portal took, with its tracking number and its statuses.</summary>
	public sealed class PostedDeclaration
	{
		internal PostedDeclaration()
		{
			History = new List<string>();
		}

		public string DeclarationId { get; internal set; }
		public string TrackingId { get; internal set; }
		/// <summary>The operation that posted it (PostTvaDeclaration …).</summary>
		public string Operation { get; internal set; }
		/// <summary>The login of its authorization (the customer code); null when the authorization was refused.</summary>
		public string Login { get; internal set; }
		public string TaxDebtorId { get; internal set; }
		public string TaxDebtorName { get; internal set; }
		public string PeriodBegin { get; internal set; }
		public string PeriodEnd { get; internal set; }
		public string DocumentHash { get; internal set; }
		/// <summary>The posted document (its XML).</summary>
		public string Document { get; internal set; }
		public string Status { get; internal set; }
		public bool IsFinal { get; internal set; }
		public DateTime StatusDate { get; internal set; }
		public string Message { get; internal set; }
		/// <summary>The addressee's acknowledgement (XML, a text, or a PDF as ISO 8859-1 text), once accepted.</summary>
		public string Acknowledgement { get; internal set; }
		/// <summary>"date status: message" of each status, oldest first.</summary>
		public List<string> History { get; private set; }

		internal void Set(string status, bool isFinal, string message)
		{
			Status = status;
			IsFinal = isFinal;
			Message = message;
			StatusDate = DateTime.Now;
			History.Add(XmlConvert.ToString(StatusDate, XmlDateTimeSerializationMode.Local) + " " + status + ": " + message);
		}
	}

	internal sealed class EdiPortal
	{
		private const string Ns = PortalServer.EdiNs;

		/// <summary>The post operations and the services (of the authorization) each one takes.</summary>
		private static readonly Dictionary<string, string[]> _services = new Dictionary<string, string[]>
		{
			{ "PostTvaDeclaration", new[] { "EdiTva" } },
			{ "PostTdfcDeclaration", new[] { "EdiTdfc" } },
			{ "PostEdiPaiementDeclaration", new[] { "EdiPaiement" } },
			{ "PostDucsDeclaration", new[] { "EdiDucs" } },
			{ "PostDadsDeclaration", new[] { "EdiDads", "Dadsu_Assur" } },
			{ "PostDueDeclaration", new[] { "EdiDue" } },
			{ "PostDnaDeclaration", new[] { "EdiDna" } },
			{ "PostAEDeclaration", new[] { "EdiAttestationEmployeur" } },
			{ "PostDadsuInscription", new[] { "EdiDadsInscription" } },
			{ "PostRibToIban", new[] { "EdiRibToIban" } },
			{ "PostEdiRequeteDeclaration", new[] { "EdiRequete" } },
			{ "PostDsnDeclaration", new[] { "EdiDsn" } },
			{ "PostEdiDsiDeclaration", new[] { "EdiIjss", "EdiIjssInscription" } },
		};

		/// <summary>The way of a declaration taken: one step at each status request, the last one final.</summary>
		private static readonly string[] _steps = { "ReceivedByEdiPartner", "PostedToDestination", "AcceptedByDestination" };
		private static readonly string[] _stepMessages = { "Received by the EDI partner, tracking number ", "Posted to the addressee, tracking number ", "Accepted by the addressee, tracking number " };

		private readonly PortalServer _server;
		private readonly Dictionary<string, PostedDeclaration> _declarations = new Dictionary<string, PostedDeclaration>(StringComparer.OrdinalIgnoreCase);
		private int _lastTracking;

		public EdiPortal(PortalServer server)
		{
			_server = server;
		}

		public PostedDeclaration Find(string declarationId)
		{
			PostedDeclaration d;
			lock (_declarations)
				return declarationId != null && _declarations.TryGetValue(declarationId, out d) ? d : null;
		}

		public void Answer(string operation, XmlElement header, XmlElement request, string baseUrl, XmlWriter w)
		{
			if (operation == "GetDeclarationStatuses")
				_statuses(header, request, baseUrl, w);
			else if (_services.ContainsKey(operation))
				_post(operation, header, request, baseUrl, w);
			else
				throw new PortalFault("The operation " + operation + " is not served");
		}

		/// <summary>
		/// Takes the declaration: its authorization must be one this portal gave for the service of the
		/// operation and not used by another declaration (else NonConformantAuthorization); an empty document
		/// gives NonConformantFormat; else it gets a tracking number and ReceivedByEdiPartner.
		/// </summary>
		private void _post(string operation, XmlElement header, XmlElement request, string baseUrl, XmlWriter w)
		{
			XmlElement info = request["declarationInfo", Ns];
			string id = PortalServer.Text(info, "DeclarationId");
			if (string.IsNullOrEmpty(id))
				throw new PortalFault("No declaration id");
			XmlElement wrapper = request["declarationDocument", Ns];
			XmlElement document = wrapper == null ? null : PortalServer.FirstElement(wrapper);
			PostedDeclaration d = new PostedDeclaration();
			d.DeclarationId = id;
			d.Operation = operation;
			d.TaxDebtorId = PortalServer.Text(info, "TaxDebtorId");
			d.TaxDebtorName = PortalServer.Text(info, "TaxDebtorName");
			d.PeriodBegin = PortalServer.Text(info, "PeriodBegin");
			d.PeriodEnd = PortalServer.Text(info, "PeriodEnd");
			d.DocumentHash = PortalServer.Text(info, "DocumentHash");
			d.Document = document == null ? null : document.OuterXml;
			Grant grant = _server.Authorization.Find(PortalServer.Text(header, "OperationKey"));
			lock (_declarations)
			{
				d.TrackingId = (++_lastTracking).ToString("D8");
				if (grant == null)
					d.Set("NonConformantAuthorization", true, "Unknown operation key");
				else if (Array.IndexOf(_services[operation], grant.ServiceType) < 0)
					d.Set("NonConformantAuthorization", true, "The authorization is for " + grant.ServiceType + ", not for " + operation);
				else if (grant.UsedBy != null && !string.Equals(grant.UsedBy, id, StringComparison.OrdinalIgnoreCase))
					d.Set("NonConformantAuthorization", true, "The authorization was used by the declaration " + grant.UsedBy);
				else if (document == null || (PortalServer.FirstElement(document) == null && document.InnerText.Trim().Length == 0))
					d.Set("NonConformantFormat", true, "The document is empty");
				else
				{
					grant.UsedBy = id;
					d.Set(_steps[0], false, _stepMessages[0] + d.TrackingId);
				}
				if (grant != null)
					d.Login = grant.Login;
				_declarations[id] = d;
				w.WriteStartElement(operation + "Result", Ns);
				_write(d, PortalServer.Text(info, "DocumentFormat") ?? "Xml", baseUrl, w);
				w.WriteEndElement();
			}
		}

		/// <summary>
		/// The statuses of the declarations of the ids that the authorization's login posted (the others are
		/// left out); each one not final goes one step further first.
		/// </summary>
		private void _statuses(XmlElement header, XmlElement request, string baseUrl, XmlWriter w)
		{
			Grant grant = _server.Authorization.Find(PortalServer.Text(header, "OperationKey"));
			if (grant == null)
				throw new PortalFault("Unknown operation key");
			string format = PortalServer.Text(request, "documentFormat") ?? "Xml";
			XmlElement ids = request["declarationIds", Ns];
			w.WriteStartElement("GetDeclarationStatusesResult", Ns);
			if (ids != null)
				lock (_declarations)
					foreach (XmlNode node in ids.ChildNodes)
					{
						PostedDeclaration d;
						if (node.NodeType != XmlNodeType.Element || !_declarations.TryGetValue(node.InnerText, out d) || d.Login != grant.Login)
							continue;
						if (!d.IsFinal)
							_advance(d);
						w.WriteStartElement("DeclarationStatusInfo", Ns);
						_write(d, format, baseUrl, w);
						w.WriteEndElement();
					}
			w.WriteEndElement();
		}

		private static void _advance(PostedDeclaration d)
		{
			int step = Array.IndexOf(_steps, d.Status) + 1;
			if (step == _steps.Length - 1)
				d.Acknowledgement = _ribList(d) != null ? RibToIban.Answer(_ribList(d)) : d.Operation == "PostAEDeclaration" ? EmployerCertificate.Answer(d) : _acknowledgement(d);
			d.Set(_steps[step], step == _steps.Length - 1, _stepMessages[step] + d.TrackingId);
		}

		/// <summary>The text of a RIB list posted as text (a Document element without elements), else null.</summary>
		private static string _ribList(PostedDeclaration d)
		{
			if (d.Operation != "PostRibToIban")
				return null;
			XmlDocument posted = new XmlDocument();
			posted.XmlResolver = null;
			posted.LoadXml(d.Document);
			return posted.DocumentElement.FirstChild is XmlElement ? null : posted.DocumentElement.InnerText;
		}

		/// <summary>The addressee's acknowledgement: what was received, from whom, when.</summary>
		private static string _acknowledgement(PostedDeclaration d)
		{
			XmlDocument posted = new XmlDocument();
			posted.XmlResolver = null;
			posted.LoadXml(d.Document);
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(text, settings))
			{
				w.WriteStartElement("Acknowledgement");
				w.WriteElementString("TrackingNumber", d.TrackingId);
				w.WriteElementString("DeclarationId", d.DeclarationId);
				w.WriteElementString("Operation", d.Operation);
				w.WriteElementString("CustomerCode", d.Login);
				w.WriteElementString("TaxDebtorId", d.TaxDebtorId ?? "");
				w.WriteElementString("TaxDebtorName", d.TaxDebtorName ?? "");
				w.WriteElementString("PeriodBegin", d.PeriodBegin ?? "");
				w.WriteElementString("PeriodEnd", d.PeriodEnd ?? "");
				w.WriteElementString("DocumentHash", d.DocumentHash ?? "");
				w.WriteElementString("DocumentRoot", posted.DocumentElement.Name);
				w.WriteElementString("DocumentLength", (posted.DocumentElement.FirstChild is XmlElement ? posted.DocumentElement.OuterXml : posted.DocumentElement.InnerText).Length.ToString());
				w.WriteElementString("ReceivedAt", d.History[0].Substring(0, d.History[0].IndexOf(' ')));
				w.WriteElementString("AcceptedAt", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
				// The addressee's status (the addressee of the operation, the tracking number as its facility), in
				// the form that the program's purge files keep status details.
				w.WriteStartElement("STATUS");
				w.WriteAttributeString("DeclarationID", d.DeclarationId);
				w.WriteAttributeString("TaxDebtorID", d.TaxDebtorId ?? "");
				w.WriteAttributeString("RecipientID", d.Operation);
				w.WriteAttributeString("RecipientName", "Addressee of " + d.Operation);
				w.WriteAttributeString("FacilityId", d.TrackingId);
				w.WriteAttributeString("FacilityName", "Portal stand-in");
				w.WriteAttributeString("PeriodBegin", d.PeriodBegin ?? "");
				w.WriteAttributeString("PeriodEnd", d.PeriodEnd ?? "");
				w.WriteAttributeString("StatusId", d.TrackingId);
				w.WriteAttributeString("Status", _steps[_steps.Length - 1]);
				w.WriteAttributeString("IsFinalStatus", "true");
				w.WriteAttributeString("TypeDocument", posted.DocumentElement.Name);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return text.ToString();
		}

		/// <summary>The children of a DeclarationStatusInfo; the acknowledgement in the asked format once accepted (a text one or a PDF in base 64).</summary>
		private static void _write(PostedDeclaration d, string format, string baseUrl, XmlWriter w)
		{
			PortalServer.Element(w, "DeclarationId", Ns, d.DeclarationId);
			PortalServer.Element(w, "Status", Ns, d.Status);
			PortalServer.Element(w, "StatusDate", Ns, XmlConvert.ToString(d.StatusDate, XmlDateTimeSerializationMode.Local));
			PortalServer.Element(w, "IsFinalStatus", Ns, d.IsFinal ? "true" : "false");
			PortalServer.Element(w, "Message", Ns, d.Message);
			PortalServer.Element(w, "InformationUrl", Ns, baseUrl + "/Tracking/" + d.TrackingId);
			PortalServer.Element(w, "DocumentFormat", Ns, format);
			if (d.Acknowledgement == null)
				return;
			w.WriteStartElement("Document", Ns);
			if (format == "Xml" && d.Acknowledgement.StartsWith("<"))
			{
				XmlDocument acknowledgement = new XmlDocument();
				acknowledgement.LoadXml(d.Acknowledgement);
				acknowledgement.DocumentElement.WriteTo(w);
			}
			else
			{
				byte[] data = (d.Acknowledgement.StartsWith("%PDF") ? Encoding.GetEncoding("ISO-8859-1") : new UTF8Encoding(false)).GetBytes(d.Acknowledgement);
				if (format == "ZipXml" || format == "ZipEdi")
					using (MemoryStream zipped = new MemoryStream())
					{
						using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress))
							zip.Write(data, 0, data.Length);
						data = zipped.ToArray();
					}
				w.WriteString(Convert.ToBase64String(data));
			}
			w.WriteEndElement();
		}

		/// <summary>GET /Tracking/&lt;number&gt;: the declaration's statuses, null for an unknown number.</summary>
		public string TrackingPage(string trackingId)
		{
			lock (_declarations)
				foreach (PostedDeclaration d in _declarations.Values)
					if (d.TrackingId == trackingId)
					{
						StringBuilder text = new StringBuilder();
						XmlWriterSettings settings = new XmlWriterSettings();
						settings.OmitXmlDeclaration = true;
						using (XmlWriter w = XmlWriter.Create(text, settings))
						{
							w.WriteStartElement("Tracking");
							w.WriteElementString("TrackingNumber", d.TrackingId);
							w.WriteElementString("DeclarationId", d.DeclarationId);
							w.WriteElementString("Status", d.Status);
							foreach (string line in d.History)
								w.WriteElementString("History", line);
							w.WriteEndElement();
						}
						return text.ToString();
					}
			return null;
		}
	}
}
