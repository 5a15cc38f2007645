/*
 * Sends declarations through two web services: an authorization portal that vets each send and
 * returns the EDI portal's declaration and tracking addresses, and that EDI portal, which takes
 * the document and answers with statuses. AskPortalAutorization comes first, and its
 * AuthorizationInfo is what SendToEdiPortal needs. The authorization record it stores is linked
 * through the declaration's AuthorizationSBMId, and UpdateDeclarationStatus later reads that
 * record to find the tracking address. Status answers from a send or a refresh go through
 * _applyStatus. It writes the result file, records per-addressee status details, and changes the
 * declaration only when something differs, listing the changed ids in the caller's
 * EdiModifyObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Shared;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Bizlog.Declaration.Files;
using SagePortal = Eai.Shell.Model.SagePortal;
using EdiPortal = Eai.Shell.Model.EdiPortal;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// The portal calls: the authorization portal (SagePortalService, at the configured address)
	/// authorizes each send and gives the addresses of the EDI portal (EdiPortalService) that takes
	/// the declaration and gives its statuses.
	/// </summary>
	public sealed partial class EdiDeclarationManager
	{
		/// <summary>Nothing is kept between status refreshes: each refresh makes its own EDI portal clients.</summary>
		public void DeleteTrackingInfo()
		{
		}

		#region Authorization
		/// <summary>
		/// The portal login of the declaration (service name: authorization portal name + SBMId),
		/// else the authorization portal's login.
		/// </summary>
		private EaiLogin _getLogin(string sbmId)
		{
			string portalName = DeclarationCapabilities.Instance.AuthorizationPortalName;
			// A null sbmId skips the per-declaration lookup; SendDadsuInscriptionDemande relies on
			// this because it has no stored declaration. A per-declaration login is stored under
			// the portal name followed directly by the SBMId, so portal name P and SBMId 1234 look
			// up service name P1234. When that lookup finds nothing, the general authorization
			// portal login is used.
			EaiLogin login = sbmId == null ? null : _sharedManager.GetLoginByServiceName(portalName + sbmId);
			return login ?? _sharedManager.GetAuthorizationPortalLogin();
		}

		/// <summary>
		/// The authorization portal's header: the login, a time stamp, a random seed and the
		/// signature MD5(login + password + operation key + stamp (yyyyMMddHHmmss) + seed) in hexadecimal.
		/// </summary>
		private static SagePortal.AuthenticationHeader _sageHeader(EaiLogin login, string operationKey, string subOperation)
		{
			SagePortal.AuthenticationHeader header = new SagePortal.AuthenticationHeader();
			header.Login = login.Login;
			// The stamp and the seed travel in the header and are also part of the hashed text, so
			// the portal can recompute the signature from the header and its own copy of the
			// password.
			header.Stamp = DateTime.Now;
			// Format N gives 32 hexadecimal digits with no hyphens, so the seed changes on every
			// call.
			header.Seed = Guid.NewGuid().ToString("N");
			header.AuthenticationMethod = SagePortal.AuthenticationMethod.SageMD5V1;
			header.OperationKey = operationKey;
			header.SubOperation = subOperation;
			// The parts are joined with no separators and in this exact order, and the stamp uses
			// the invariant culture to the second. Any change to the order or the formatting
			// changes the hash. The clear password goes only into the hashed text; it is not set
			// on any header field.
			string clear = login.Login + login.DecryptPassword + operationKey + header.Stamp.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + header.Seed;
			using (MD5 md5 = MD5.Create())
			{
				StringBuilder hex = new StringBuilder();
				// Each hash byte becomes two lowercase hexadecimal digits, so the 16-byte MD5 hash
				// gives a 32-character signature.
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(clear)))
					hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				header.Signature = hex.ToString();
			}
			return header;
		}

		/// <summary>The authorization portal at the configured address, else at the client's own (the program's settings).</summary>
		private SagePortal.SagePortalService _sageService()
		{
			string url = _sharedManager.DefaultSagePortalUrl();
			// _ediService also calls this, only to read the Url it copies into the EDI portal's
			// header.
			return string.IsNullOrEmpty(url) ? new SagePortal.SagePortalService() : _sharedManager.GetSageService(url);
		}

		/// <summary>
		/// Builds a local rejection so callers can read Status and Message without a null check,
		/// even when no call reached the portal.
		/// </summary>
		private static SagePortal.AuthorizationInfo _rejected(string message)
		{
			SagePortal.AuthorizationInfo info = new SagePortal.AuthorizationInfo();
			info.Status = SagePortal.StatusAuthorization.RejectedBySage;
			info.Message = message;
			return info;
		}

		/// <summary>
		/// Shared by AskPortalAutorization and SendDadsuInscriptionDemande. error is assigned only
		/// on the failure paths (no login, WebException, SoapException), so a portal answer that
		/// arrives, whether authorized or rejected, leaves error as the caller set it.
		/// </summary>
		private SagePortal.AuthorizationInfo _askAuthorization(EdiDeclarationDeclarationTypeEnum type, string sbmId, SagePortal.ProductInfo product, string taxDebtorId, ref EdiResult error)
		{
			EaiLogin login = _getLogin(sbmId);
			// A missing login or an empty login name stops here, before any network call.
			if (login == null || string.IsNullOrEmpty(login.Login))
			{
				error = new EdiResult(false, "No portal login", true, false);
				return _rejected(error.Message);
			}
			SagePortal.SagePortalService service = _sageService();
			// The declaration type goes to the model's service type and then, by member name, to
			// the proxy's enum; Enum.Parse throws ArgumentException if the proxy enum has no
			// member of that name.
			SagePortal.ServiceTypeEnum serviceType = (SagePortal.ServiceTypeEnum)Enum.Parse(typeof(SagePortal.ServiceTypeEnum), ConvertServiceTypeFromAdaptor(type).ToString());
			// The operation key is the web method's name and is part of the signature. The
			// sub-operation, the service type name, is only sent in the header.
			service.AuthenticationHeaderValue = _sageHeader(login, "GetDeclarationAuthorization", serviceType.ToString());
			try
			{
				return service.GetDeclarationAuthorization(serviceType, product, taxDebtorId);
			}
			catch (WebException e)
			{
				// A network-level failure gives the result that AskPortalAutorization treats as a
				// connection error: it returns this local rejection and leaves the declaration as
				// it is.
				error = new EdiResult(false, e.Message, false);
				return _rejected(e.Message);
			}
			catch (SoapException e)
			{
				// A SOAP fault means the portal answered with an error. It is reported like a
				// rejection, so AskPortalAutorization gives the declaration the rejected final
				// status.
				error = new EdiResult(false, e.Message, true, false);
				return _rejected(e.Message);
			}
		}

		private static SagePortal.ProductInfo _product(EdiDeclaration declaration)
		{
			SagePortal.ProductInfo product = new SagePortal.ProductInfo();
			product.ProductId = declaration.ProductId;
			product.Version = declaration.Version;
			product.SerialNumber = declaration.SerialNumber;
			SagePortal.ServiceOpCoCodeEnum opCo;
			// TryParse maps the OpCo code by member name; when no member matches, opCo gets the
			// enum's zero value and no error is raised.
			Enum.TryParse(declaration.OpCoCode.ToString(), out opCo);
			product.OpCoCode = opCo;
			return product;
		}

		/// <summary>
		/// Asks the authorization portal for the send. Authorized: the authorization is stored and the
		/// declaration gets AuthorizedBySage. Rejected: the declaration gets RejectedBySage (final)
		/// and error is set. Portal out of reach: error is a connection error and the declaration is
		/// left as it is. The answer is never null; Error is this call's (an error handed in is dropped).
		/// </summary>
		public SagePortal.AuthorizationInfo AskPortalAutorization(EdiDeclaration declaration, ref EdiResult Error)
		{
			// Reset first, so the IsConnectionError check below sees only this call's outcome.
			Error = null;
			SagePortal.AuthorizationInfo info = _askAuthorization(declaration.Type, declaration.SBMId, _product(declaration), declaration.TaxDebtorId, ref Error);
			// A connection error returns the local rejection with the declaration's status
			// unchanged.
			if (Error != null && Error.IsConnectionError)
				return info;
			if (info.Status == SagePortal.StatusAuthorization.AuthorizedBySage)
			{
				// The authorization record gets its own new GUID. The declaration points to it
				// through AuthorizationSBMId, which UpdateDeclarationStatus follows to find the
				// tracking address.
				string authorizationId = Guid.NewGuid().ToString();
				// Looked up again the same way as in _askAuthorization, to store the login name
				// that was used for this authorization.
				EaiLogin login = _getLogin(declaration.SBMId);
				// The authorization record and the status change are committed in one transaction,
				// so both are saved or neither is.
				using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				EdiAuthorizationObject a = (EdiAuthorizationObject)CreateInstance(_f.AuthorizationModel);
				a.SBMId = authorizationId;
				a.DeclarationSBMId = declaration.SBMId;
				a.DeclarationStamp = new VallaraTimestamp();
				a.PortalLogin = login.Login;
				a.PortalName = DeclarationCapabilities.Instance.AuthorizationPortalName;
				// Null values from the portal are stored as empty strings for MD5Key,
				// OperationKey, Seed and DeclarationUrl, while TrackingUrl, CustomerCode and
				// Pseudo are stored as given.
				a.MD5Key = info.MD5Key ?? "";
				a.AuthenticationMethod = AuthenticationMethod.SageMD5V1;
				a.OperationKey = info.OperationKey ?? "";
				a.Seed = info.Seed ?? "";
				a.DeclarationUrl = info.DeclarationUrl ?? "";
				a.TrackingUrl = info.TrackingUrl;
				a.CustomerCode = info.CustomerCode;
				a.Pseudo = info.Pseudo;
				EdiDeclarationObject edited = (EdiDeclarationObject)declaration;
				edited.AuthorizationSBMId = authorizationId;
				// This status is not final: the declaration still has to be posted with
				// SendToEdiPortal, and until then status refreshes still include it.
				_setStatus(edited, DeclarationBizlogStatusEnum.AuthorizedBySage, false);
				scope.Commit();
			}
			}
			else
			{
				((EdiDeclarationObject)declaration).Modify(d => { _setStatus(d, DeclarationBizlogStatusEnum.RejectedBySage, true); d.InformationUrl = info.Message != null && info.Message.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? info.Message : d.InformationUrl; });
				// Just before this, the rejected status was stored as final, and a message
				// starting with http (case-insensitive) replaced the information address. An error
				// already set by a SOAP fault or a missing login is kept; only a plain portal
				// rejection gets a new error built from the portal's message.
				if (Error == null)
					Error = new EdiResult(false, info.Message, true, false);
			}
			return info;
		}

		/// <summary>
		/// Every declaration status change in this file goes through here. The old status is saved
		/// as the previous one before it is overwritten, the modification stamp is refreshed, and
		/// StoreStatusFlags is called after all the fields are set.
		/// </summary>
		private static void _setStatus(EdiDeclarationObject d, DeclarationBizlogStatusEnum status, bool isFinal)
		{
			d.SetPreviousStatus(d.Status);
			d.Status = status;
			d.StatusName = StatusName(status);
			d.IsFinalStatus = isFinal;
			d.LastModificationStamp = new VallaraTimestamp();
			d.StoreStatusFlags();
		}
		#endregion

		#region Send
		/// <summary>
		/// Builds a new EDI portal client for each call. The authentication header carries the
		/// authorization's operation key, tracking address and method, plus the authorization
		/// portal's address read from a second client made just for that. The environment header is
		/// added only when a declaration is given; the inscription request and the status refresh
		/// pass null.
		/// </summary>
		private EdiPortal.EdiPortalService _ediService(string url, string operationKey, string trackingUrl, string method, EdiDeclaration declaration)
		{
			EdiPortal.EdiPortalService service = string.IsNullOrEmpty(url) ? new EdiPortal.EdiPortalService() : _sharedManager.GetEdiService(url);
			EdiPortal.AuthenticationHeader header = new EdiPortal.AuthenticationHeader();
			header.OperationKey = operationKey;
			header.SagePortalUrl = _sageService().Url;
			header.TrackingUrl = trackingUrl;
			header.AuthenticationMethod = method;
			service.AuthenticationHeaderValue = header;
			if (declaration != null)
			{
				EdiPortal.EnvironmentHeader environment = new EdiPortal.EnvironmentHeader();
				environment.ProductId = declaration.ProductId;
				environment.ProductVersion = declaration.Version;
				environment.ProductInternalVersion = declaration.Version;
				EdiPortal.ServiceOpCoCodeEnum opCo;
				// Same by-name mapping as in _product: an OpCo code with no matching member
				// becomes the enum's zero value.
				Enum.TryParse(declaration.OpCoCode.ToString(), out opCo);
				environment.OpCoCode = opCo;
				service.EnvironmentHeaderValue = environment;
			}
			return service;
		}

		/// <summary>The document to post: the XML document's root, or a Document element holding the text.</summary>
		private static XmlNode _documentNode(string text)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver the parser does not fetch external resources named in the text.
			doc.XmlResolver = null;
			// Text whose first non-blank character is < is parsed as XML, and its root element is
			// posted; LoadXml throws XmlException if that text is malformed. Any other text, such
			// as an EDI or CSV document, is wrapped as the text content of a new Document element.
			if (text.TrimStart().StartsWith("<", StringComparison.Ordinal))
			{
				doc.LoadXml(text);
				return doc.DocumentElement;
			}
			XmlElement element = doc.CreateElement("Document");
			element.InnerText = text;
			doc.AppendChild(element);
			return element;
		}

		private static EdiPortal.DeclarationStatusInfo _post(EdiPortal.EdiPortalService service, EdiDeclarationDeclarationTypeEnum type, EdiPortal.DeclarationInfo info, XmlNode document)
		{
			// Each declaration type has its own web method, except that IJSS and IJSS inscription
			// share one, and DADS, TDS and Dadsu_Assur share another. Any unlisted type, including
			// factoring, throws.
			switch (type)
			{
				case EdiDeclarationDeclarationTypeEnum.EdiTva: return service.PostTvaDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiTdfc: return service.PostTdfcDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiPaiement: return service.PostEdiPaiementDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDucs: return service.PostDucsDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDue: return service.PostDueDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDna: return service.PostDnaDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur: return service.PostAEDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDadsInscription: return service.PostDadsuInscription(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiRibToIban: return service.PostRibToIban(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiRequete: return service.PostEdiRequeteDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDsn: return service.PostDsnDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiIjss:
				case EdiDeclarationDeclarationTypeEnum.EdiIjssInscription: return service.PostEdiDsiDeclaration(info, document);
				case EdiDeclarationDeclarationTypeEnum.EdiDads:
				case EdiDeclarationDeclarationTypeEnum.EdiTds:
				case EdiDeclarationDeclarationTypeEnum.Dadsu_Assur: return service.PostDadsDeclaration(info, document);
				default: throw new VallaraException("The declaration type " + type + " is not sent to the portal");
			}
		}

		private static EdiPortal.DeclarationInfo _portalInfo(EdiDeclaration declaration, SagePortal.AuthorizationInfo authorization)
		{
			EdiPortal.DeclarationInfo info = new EdiPortal.DeclarationInfo();
			info.DeclarationId = declaration.SBMId;
			info.UserCode = authorization.CustomerCode;
			EdiPortal.ServiceOpCoCodeEnum opCo;
			Enum.TryParse(declaration.OpCoCode.ToString(), out opCo);
			info.OpCoCode = opCo;
			info.ProductId = declaration.ProductId;
			info.ProductVersion = declaration.Version;
			info.SerialNumber = declaration.SerialNumber;
			info.TaxDebtorId = declaration.TaxDebtorId;
			info.TaxDebtorName = declaration.TaxDebtorName;
			// The period dates are optional; when they are null, the proxy's fields keep their
			// default values.
			if (declaration.PeriodBegin != null)
				info.PeriodBegin = declaration.PeriodBegin.ToDateTime();
			if (declaration.PeriodEnd != null)
				info.PeriodEnd = declaration.PeriodEnd.ToDateTime();
			info.CreationStamp = declaration.CreationStamp.ToDateTime();
			info.Description = declaration.Description;
			info.Comments = declaration.Comment;
			// The document format follows the declaration's XML flag; any declaration without it
			// is sent as EDI.
			info.DocumentFormat = declaration.IsXmlFormat ? EdiPortal.DocumentFormatEnum.Xml : EdiPortal.DocumentFormatEnum.Edi;
			info.DocumentHash = declaration.ChecksumDeclaration;
			info.NotificationEmail = declaration.NotificationEmail;
			info.PdfResponse = declaration.FileResponse;
			info.TestFile = declaration.IsTest;
			return info;
		}

		/// <summary>
		/// Posts the declaration to the EDI portal given by the authorization, and takes the status
		/// the portal answers. A document changed since its checksum was written is not sent
		/// (ErrorChecksum). Portal out of reach: a connection error, the declaration gets
		/// SageSendError; refused by the portal: EdiPartnerSendError.
		/// </summary>
		public EdiResult SendToEdiPortal(EdiDeclaration declaration, SagePortal.AuthorizationInfo authorization, ref EdiModifyObject declarationsModified)
		{
			EdiDeclarationObject decl = (EdiDeclarationObject)declaration;
			// With no authorization, or one that was not granted, nothing is posted and the
			// declaration is not changed. The result's message is the authorization's message, or
			// null when there is no authorization.
			if (authorization == null || authorization.Status != SagePortal.StatusAuthorization.AuthorizedBySage)
				return new EdiResult(false, authorization == null ? null : authorization.Message, true, false);
			// The document is checked against its checksum before any network call. A mismatch is
			// stored as a final status, and the declaration is listed as modified.
			if (!decl.VerifyChecksumDocument())
			{
				decl.Modify(d => _setStatus(d, DeclarationBizlogStatusEnum.ErrorChecksum, true));
				// declarationsModified must not be null on these paths; here it is dereferenced
				// with no check, unlike in _applyStatus.
				declarationsModified.ListDeclarationModify.Add(decl.InstanceId);
				return new EdiResult(false, StatusName(DeclarationBizlogStatusEnum.ErrorChecksum), false, false);
			}
			EdiPortal.DeclarationStatusInfo status;
			try
			{
				EdiPortal.EdiPortalService service = _ediService(authorization.DeclarationUrl, authorization.OperationKey, authorization.TrackingUrl, authorization.AuthenticationMethod.ToString(), decl);
				status = _post(service, decl.Type, _portalInfo(decl, authorization), _documentNode(decl.GetDeclarationDocument(false)));
			}
			catch (WebException e)
			{
				// An unreachable portal leaves the declaration not final, so later status
				// refreshes still include it.
				decl.Modify(d => _setStatus(d, DeclarationBizlogStatusEnum.SageSendError, false));
				declarationsModified.ListDeclarationModify.Add(decl.InstanceId);
				return new EdiResult(false, e.Message, false);
			}
			catch (SoapException e)
			{
				// A SOAP fault is the portal refusing the post; this status is not final either.
				decl.Modify(d => _setStatus(d, DeclarationBizlogStatusEnum.EdiPartnerSendError, false));
				declarationsModified.ListDeclarationModify.Add(decl.InstanceId);
				return new EdiResult(false, e.Message, false, false);
			}
			// _applyStatus lists the declaration only if its status, its final flag or its
			// information address changed.
			_applyStatus(decl, status, declarationsModified);
			// Success here means the post went through. The portal's verdict is in the
			// declaration's new status, and the result carries the portal's message.
			EdiResult result = new EdiResult(true, status.Message, false, false);
			// Only IJSS inscriptions pass the portal's information address back in the result.
			if (decl.Type == EdiDeclarationDeclarationTypeEnum.EdiIjssInscription && !string.IsNullOrEmpty(status.InformationUrl))
				result.Url = status.InformationUrl;
			return result;
		}

		/// <summary>Takes a status from the portal: the declaration's status, its information address and its result file.</summary>
		private void _applyStatus(EdiDeclarationObject declaration, EdiPortal.DeclarationStatusInfo status, EdiModifyObject modified)
		{
			// The portal status is mapped to this program's status, with the current status passed
			// in to the mapping.
			DeclarationBizlogStatusEnum newStatus = EdiStatusKinds.FromPortal(status.Status, declaration.Status);
			// The result file is written and the STATUS elements are recorded before the early
			// return below, so status details update even when the declaration's own fields stay
			// the same.
			if (status.Document != null)
			{
				EaiDeclarationFile.Create(this, declaration).WriteResult(status);
				_recordStatusDetails(declaration, status.Document, modified);
			}
			// If nothing changed, nothing is written and nothing is listed. For example, a refresh
			// that returns the same non-final status and the same address adds nothing to
			// modified.
			if (newStatus == declaration.Status && status.IsFinalStatus == declaration.IsFinalStatus && status.InformationUrl == declaration.InformationUrl)
				return;
			declaration.Modify(d =>
			{
				_setStatus(d, newStatus, status.IsFinalStatus);
				d.InformationUrl = status.InformationUrl;
			});
			// modified may be null here; SendToEdiPortal and UpdateDeclarationStatus pass what
			// they were given.
			if (modified != null)
				modified.ListDeclarationModify.Add(declaration.InstanceId);
		}

		/// <summary>
		/// Records the addressees' statuses that the portal's result document holds: its STATUS elements,
		/// in the form that the purge files keep them (attributes DeclarationID, TaxDebtorID, RecipientID,
		/// RecipientName, FacilityId, FacilityName, PeriodBegin, PeriodEnd, StatusId, Status, IsFinalStatus,
		/// TypeDocument, Montant); the status is a portal status name.
		/// </summary>
		private void _recordStatusDetails(EdiDeclarationObject declaration, XmlNode document, EdiModifyObject modified)
		{
			// descendant-or-self finds STATUS elements at any depth, including the node itself
			// when it is one.
			foreach (XmlElement e in document.SelectNodes("descendant-or-self::STATUS"))
			{
				VallaraDate begin = _date(e.GetAttribute("PeriodBegin")), end = _date(e.GetAttribute("PeriodEnd"));
				// A detail is identified by the element's declaration id, tax debtor, recipient,
				// facility, period and status id; if no detail matches, a new one is created.
				EdiStatusDetailObject detail = (EdiStatusDetailObject)GetStatusDetail(e.GetAttribute("DeclarationID"), e.GetAttribute("TaxDebtorID"), e.GetAttribute("RecipientID"), e.GetAttribute("FacilityId"), begin, end, e.GetAttribute("StatusId"));
				bool added = detail == null;
				// Enum.Parse throws if the Status attribute is not a portal status name. A new
				// detail is mapped with None as its prior status, an existing one with its stored
				// status.
				DeclarationBizlogStatusEnum status = EdiStatusKinds.FromPortal((EdiPortal.StatusEnum)Enum.Parse(typeof(EdiPortal.StatusEnum), e.GetAttribute("Status")), added ? DeclarationBizlogStatusEnum.None : detail.Status);
				// Each element has its own transaction, so details already committed stay saved
				// when a later element fails.
				using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
				{
					// The key fields are set only at creation. A later answer for the same detail
					// updates only the descriptive fields and the status.
					if (added)
					{
						detail = (EdiStatusDetailObject)CreateStatusDetail();
						detail.DeclarationSBMId = declaration.SBMId;
						detail.DeclarationId = e.GetAttribute("DeclarationID");
						detail.TaxDebtorId = e.GetAttribute("TaxDebtorID");
						detail.RecipientId = e.GetAttribute("RecipientID");
						detail.FacilityId = e.GetAttribute("FacilityId");
						detail.PeriodBegin = begin;
						detail.PeriodEnd = end;
						detail.StatusId = e.GetAttribute("StatusId");
					}
					// The tax debtor name comes from the declaration, not from the element.
					detail.TaxDebtorName = declaration.TaxDebtorName;
					detail.RecipientName = e.GetAttribute("RecipientName");
					detail.FacilityName = e.GetAttribute("FacilityName");
					detail.TypeDocument = e.GetAttribute("TypeDocument");
					detail.Montant = e.GetAttribute("Montant");
					detail.Status = status;
					detail.StatusName = StatusName(status);
					// Only the exact text true counts as final; True or 1 does not.
					detail.IsFinalStatus = e.GetAttribute("IsFinalStatus") == "true";
					detail.LastModificationStamp = new VallaraTimestamp();
					detail.StoreStatusFlags();
					scope.Commit();
				}
				if (modified != null)
					(added ? modified.ListStatusDetailAdd : modified.ListStatusDetailModify).Add(detail.InstanceId);
			}
		}

		private static VallaraDate _date(string text)
		{
			// An empty attribute means no date. Otherwise the text is parsed as an XML Schema date
			// or dateTime with no time-zone conversion, and text that is not valid throws
			// FormatException.
			return text.Length == 0 ? null : new VallaraDate(XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified));
		}

		/// <summary>
		/// Sends a DADS-U inscription request (no declaration is stored); its result gives the
		/// address where the inscription goes on.
		/// </summary>
		public EdiResult SendDadsuInscriptionDemande(string document, string declaration)
		{
			EdiResult error = null;
			SagePortal.ProductInfo product = new SagePortal.ProductInfo();
			product.ProductId = Eai.Shell.Model.Services.ServiceCapabilities.Instance.ProductId;
			product.Version = Eai.Shell.Model.Services.ServiceCapabilities.Instance.ProductVersion;
			// With no stored declaration, a null sbmId makes _getLogin use the general portal
			// login, and the product comes from the program's own capabilities.
			SagePortal.AuthorizationInfo authorization = _askAuthorization(EdiDeclarationDeclarationTypeEnum.EdiDadsInscription, null, product, null, ref error);
			// An error from a missing login, a network failure or a SOAP fault is returned as it
			// is.
			if (error != null)
				return error;
			EdiPortal.DeclarationInfo info = new EdiPortal.DeclarationInfo();
			// A missing declaration id is replaced by a new GUID.
			info.DeclarationId = string.IsNullOrEmpty(declaration) ? Guid.NewGuid().ToString() : declaration;
			info.UserCode = authorization.CustomerCode;
			info.ProductId = product.ProductId;
			info.ProductVersion = product.Version;
			info.CreationStamp = DateTime.Now;
			info.DocumentFormat = EdiPortal.DocumentFormatEnum.Xml;
			try
			{
				EdiPortal.EdiPortalService service = _ediService(authorization.DeclarationUrl, authorization.OperationKey, authorization.TrackingUrl, authorization.AuthenticationMethod.ToString(), null);
				EdiPortal.DeclarationStatusInfo status = service.PostDadsuInscription(info, _documentNode(document));
				// The result is a success when the mapped status, taken with None as the prior
				// status, is not an error status.
				EdiResult result = new EdiResult(!EdiStatusKinds.IsError(EdiStatusKinds.FromPortal(status.Status, DeclarationBizlogStatusEnum.None)), status.Message, false, false);
				result.Url = status.InformationUrl;
				return result;
			}
			catch (WebException e)
			{
				return new EdiResult(false, e.Message, false);
			}
		}
		#endregion

		#region Status
		/// <summary>
		/// Asks the EDI portals for the statuses of the declarations: those of the ids, and when
		/// bOnlyIds is false (or no id is given) every declaration sent and waiting for its final
		/// status. The changed declarations are listed in declarationsModified. Nothing to ask:
		/// NothingToDo; a portal out of reach: a connection error.
		/// </summary>
		public EdiResult UpdateDeclarationStatus(string[] declarationIds, bool bOnlyIds, ref EdiModifyObject declarationsModified)
		{
			// Declarations are keyed by id, so an id given twice, or given and also found by the
			// query below, is asked for once.
			Dictionary<string, EdiDeclarationObject> declarations = new Dictionary<string, EdiDeclarationObject>();
			bool anyId = false;
			if (declarationIds != null)
				foreach (string id in declarationIds)
				{
					if (string.IsNullOrEmpty(id))
						continue;
					anyId = true;
					EdiDeclarationObject d = (EdiDeclarationObject)GetDeclaration(id);
					// Given ids whose declaration is missing, already final or IsClientStatus are
					// skipped, but they still count as given.
					if (d != null && !d.IsFinalStatus && !d.IsClientStatus)
						declarations[id] = d;
				}
			// For example, bOnlyIds true with the ids a and an empty string asks only about a.
			// bOnlyIds true with only empty ids falls back to every open declaration.
			if (!bOnlyIds || !anyId)
				foreach (EdiDeclaration d in GetDeclarations("IsFinalStatus = false and IsClientStatus = false", null, null))
					declarations[d.SBMId] = (EdiDeclarationObject)d;

			// One call per tracking address.
			Dictionary<string, List<EdiDeclarationObject>> byTracking = new Dictionary<string, List<EdiDeclarationObject>>();
			// The first authorization seen for an address supplies the operation key and the
			// method for that whole group.
			Dictionary<string, EdiAuthorization> authorizations = new Dictionary<string, EdiAuthorization>();
			foreach (EdiDeclarationObject d in declarations.Values)
			{
				EdiAuthorization authorization = GetAuthorization(d.AuthorizationSBMId);
				// Declarations with no authorization record, such as those never authorized, are
				// skipped.
				if (authorization == null)
					continue;
				// An empty tracking address falls back to the declaration address, so both
				// addresses can group into one call.
				string url = string.IsNullOrEmpty(authorization.TrackingUrl) ? authorization.DeclarationUrl : authorization.TrackingUrl;
				List<EdiDeclarationObject> list;
				if (!byTracking.TryGetValue(url, out list))
				{
					byTracking[url] = list = new List<EdiDeclarationObject>();
					authorizations[url] = authorization;
				}
				list.Add(d);
			}
			// If no declaration has an authorization, the result is the one the summary calls
			// NothingToDo, and no call is made.
			if (byTracking.Count == 0)
				return new EdiResult(true, null, false, true);

			foreach (KeyValuePair<string, List<EdiDeclarationObject>> tracking in byTracking)
			{
				List<string> ids = new List<string>();
				foreach (EdiDeclarationObject d in tracking.Value)
					ids.Add(d.SBMId);
				EdiAuthorization authorization = authorizations[tracking.Key];
				EdiPortal.DeclarationStatusInfo[] statuses;
				try
				{
					// A single call per group asks, in XML format, for the statuses of all the
					// group's ids.
					statuses = _ediService(tracking.Key, authorization.OperationKey, authorization.TrackingUrl, authorization.AuthenticationMethod.ToString(), null).GetDeclarationStatuses(ids.ToArray(), EdiPortal.DocumentFormatEnum.Xml);
				}
				catch (WebException e)
				{
					// The first unreachable address ends the refresh: groups handled before it
					// have already been applied, and later groups are not asked.
					return new EdiResult(false, e.Message, false);
				}
				if (statuses == null)
					continue;
				foreach (EdiPortal.DeclarationStatusInfo status in statuses)
					foreach (EdiDeclarationObject d in tracking.Value)
						if (string.Equals(d.SBMId, status.DeclarationId, StringComparison.OrdinalIgnoreCase))
							_applyStatus(d, status, declarationsModified);
			}
			return new EdiResult(true, null, false, false);
		}
		#endregion
	}
}
