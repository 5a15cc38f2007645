/*
 * Typed access to the declaration entities for the manager. Each method is a thin cast around one
 * base-manager call: a whole collection, an index look-up, a primary-key look-up, a delete or an
 * empty creation. Most index look-ups come in pairs. One overload queries the named index with the
 * values in parameter order. The other takes a PrinoraQueryContext and builds an equivalent
 * suchThat text on the same columns, then goes through the generic filtered list. In that text,
 * strings are quoted with VallaraString.Quote, enums are written as their int values and booleans
 * go through _b.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// Entity access of the declaration manager: lists, look-ups by key and index, deletions.
	/// </summary>
	public sealed partial class EdiDeclarationManager
	{
		/// <summary>
		/// Writes booleans in lowercase for the filter texts, unlike bool.ToString, which gives
		/// "True" and "False". For example, refDossier R, isFinalStatus true and isArchive false
		/// build "RefDossier = " + Quote(R) + " and IsFinalStatus = true and IsArchive = false".
		/// </summary>
		private static string _b(bool value) { return value ? "true" : "false"; }

		#region EdiDeclaration
		/// <summary>
		/// The generic filtered list. suchThat, distinctOn and sortedBy go to the base unchanged,
		/// and the query-context index overloads all end here.
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarations(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiDeclaration>)GetAllInstances(_f.ColDeclarationProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EdiDeclaration> GetDeclarations(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiDeclaration>)GetAllInstances(queryContext, _f.ColDeclarationProperty, suchThat, distinctOn, sortedBy); }
		/// <summary>
		/// The index version: the type is passed as the enum value, while the query-context version
		/// below writes its int value into the filter.
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarationByType(EdiDeclarationDeclarationTypeEnum type) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxTypeIndex, new object[] { type }); }
		/// <summary>
		/// For example, a type whose int value is 2 builds "Type = 2", and distinctOn and sortedBy
		/// stay null.
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarationByType(PrinoraQueryContext queryContext, EdiDeclarationDeclarationTypeEnum type) { return GetDeclarations(queryContext, "Type = " + (int)type, null, null); }
		public VallaraList<EdiDeclaration> GetAllDeclarations() { return (VallaraList<EdiDeclaration>)GetAllInstances(_f.ColDeclarationProperty); }
		public VallaraList<EdiDeclaration> GetAllDeclarations(PrinoraQueryContext queryContext) { return (VallaraList<EdiDeclaration>)GetAllInstances(queryContext, _f.ColDeclarationProperty); }
		/// <summary>
		/// Single look-up on the declaration's secondary key, its SBMId, as distinct from the Guid
		/// primary key in the overload below.
		/// </summary>
		public EdiDeclaration GetDeclaration(string sBMId) { return (EdiDeclaration)GetInstanceFromIndex(_f.DeclarationModel.SecondaryKey, new object[] { sBMId }); }
		public EdiDeclaration GetDeclaration(Guid instanceId) { return (EdiDeclaration)GetInstanceFromPK(_f.DeclarationModel, instanceId); }
		/// <summary>
		/// The interface is cast to VallaraBaseObject for the base Delete, which throws if the
		/// implementation is not one. Errors are reported into errorContainer, and the bool result
		/// comes from the base.
		/// </summary>
		public bool DeleteDeclaration(EdiDeclaration declaration, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)declaration, errorContainer); }
		public VallaraList<EdiDeclaration> GetByDecAuthorization(string authorizationSBMId) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.KeyDecAuthorizationIndex, new object[] { authorizationSBMId }); }
		/// <summary>
		/// The id is quoted before it is concatenated, so the filter is built from the quoted text,
		/// not the raw string.
		/// </summary>
		public VallaraList<EdiDeclaration> GetByDecAuthorization(PrinoraQueryContext queryContext, string authorizationSBMId) { return GetDeclarations(queryContext, "AuthorizationSBMId = " + VallaraString.Quote(authorizationSBMId), null, null); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossier(string refDossier) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIndex, new object[] { refDossier }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossier(PrinoraQueryContext queryContext, string refDossier) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier), null, null); }
		/// <summary>
		/// Index values are passed in parameter order: refDossier first, then isFinalStatus.
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinal(string refDossier, bool isFinalStatus) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIsFinalIndex, new object[] { refDossier, isFinalStatus }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinal(PrinoraQueryContext queryContext, string refDossier, bool isFinalStatus) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier) + " and IsFinalStatus = " + _b(isFinalStatus), null, null); }
		/// <summary>
		/// Three-column index; the query-context twin joins the same three tests with "and".
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsSendBack(string refDossier, bool isFinalStatus, bool isSendBack) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIsFinalIsSendBackIndex, new object[] { refDossier, isFinalStatus, isSendBack }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsSendBack(PrinoraQueryContext queryContext, string refDossier, bool isFinalStatus, bool isSendBack) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier) + " and IsFinalStatus = " + _b(isFinalStatus) + " and IsSendBack = " + _b(isSendBack), null, null); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsArchive(string refDossier, bool isFinalStatus, bool isArchive) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIsFinalIsArchiveIndex, new object[] { refDossier, isFinalStatus, isArchive }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsArchive(PrinoraQueryContext queryContext, string refDossier, bool isFinalStatus, bool isArchive) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier) + " and IsFinalStatus = " + _b(isFinalStatus) + " and IsArchive = " + _b(isArchive), null, null); }
		/// <summary>
		/// Four-column variant; the query-context overload below must name the same columns in its
		/// filter for the two to agree.
		/// </summary>
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsSendBackIsArchive(string refDossier, bool isFinalStatus, bool isSendBack, bool isArchive) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIsFinalIsSendBackIsArchiveIndex, new object[] { refDossier, isFinalStatus, isSendBack, isArchive }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsFinalIsSendBackIsArchive(PrinoraQueryContext queryContext, string refDossier, bool isFinalStatus, bool isSendBack, bool isArchive) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier) + " and IsFinalStatus = " + _b(isFinalStatus) + " and IsSendBack = " + _b(isSendBack) + " and IsArchive = " + _b(isArchive), null, null); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsArchive(string refDossier, bool isArchive) { return (VallaraList<EdiDeclaration>)GetInstancesFromIndex(_f.DeclarationModel.IdxRefDossierIsArchiveIndex, new object[] { refDossier, isArchive }); }
		public VallaraList<EdiDeclaration> GetDeclarationByIdxRefDossierIsArchive(PrinoraQueryContext queryContext, string refDossier, bool isArchive) { return GetDeclarations(queryContext, "RefDossier = " + VallaraString.Quote(refDossier) + " and IsArchive = " + _b(isArchive), null, null); }
		#endregion

		#region EdiStatusDetail
		public VallaraList<EdiStatusDetail> GetAllStatusDetails() { return (VallaraList<EdiStatusDetail>)GetAllInstances(_f.ColStatusDetailProperty); }
		public VallaraList<EdiStatusDetail> GetAllStatusDetails(PrinoraQueryContext queryContext) { return (VallaraList<EdiStatusDetail>)GetAllInstances(queryContext, _f.ColStatusDetailProperty); }
		/// <summary>
		/// Single look-up on the status detail's seven-part secondary key. All seven values take
		/// part in the match, including both period dates and statusId.
		/// </summary>
		public EdiStatusDetail GetStatusDetail(string declarationId, string taxDebtorId, string recipientId, string facilityId, VallaraDate periodBegin, VallaraDate periodEnd, string statusId) { return (EdiStatusDetail)GetInstanceFromIndex(_f.StatusDetailModel.SecondaryKey, new object[] { declarationId, taxDebtorId, recipientId, facilityId, periodBegin, periodEnd, statusId }); }
		public EdiStatusDetail GetStatusDetail(Guid instanceId) { return (EdiStatusDetail)GetInstanceFromPK(_f.StatusDetailModel, instanceId); }
		/// <summary>
		/// Same deletion path as the declarations: cast to VallaraBaseObject, with errors reported
		/// into errorContainer.
		/// </summary>
		public bool DeleteStatusDetail(EdiStatusDetail statusDetail, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)statusDetail, errorContainer); }
		public VallaraList<EdiStatusDetail> GetStatusDetails(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiStatusDetail>)GetAllInstances(_f.ColStatusDetailProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EdiStatusDetail> GetStatusDetails(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiStatusDetail>)GetAllInstances(queryContext, _f.ColStatusDetailProperty, suchThat, distinctOn, sortedBy); }
		/// <summary>
		/// Index look-up by declaration and status. The query-context overload writes the same pair
		/// into a filter and lists through GetStatusDetails.
		/// </summary>
		public VallaraList<EdiStatusDetail> GetStatusDetailByIdxStatus(string declarationId, string statusId) { return (VallaraList<EdiStatusDetail>)GetInstancesFromIndex(_f.StatusDetailModel.IdxStatusIndex, new object[] { declarationId, statusId }); }
		public VallaraList<EdiStatusDetail> GetStatusDetailByIdxStatus(PrinoraQueryContext queryContext, string declarationId, string statusId) { return GetStatusDetails(queryContext, "DeclarationId = " + VallaraString.Quote(declarationId) + " and StatusId = " + VallaraString.Quote(statusId), null, null); }
		#endregion

		#region EdiAuthorization
		public VallaraList<EdiAuthorization> GetAllAuthorizations() { return (VallaraList<EdiAuthorization>)GetAllInstances(_f.ColAuthorizationProperty); }
		public VallaraList<EdiAuthorization> GetAllAuthorizations(PrinoraQueryContext queryContext) { return (VallaraList<EdiAuthorization>)GetAllInstances(queryContext, _f.ColAuthorizationProperty); }
		/// <summary>
		/// Look-up on the authorization's secondary key; GetByAuthDecl below uses a different index
		/// with the same string parameter.
		/// </summary>
		public EdiAuthorization GetAuthorization(string sBMId) { return (EdiAuthorization)GetInstanceFromIndex(_f.AuthorizationModel.SecondaryKey, new object[] { sBMId }); }
		public EdiAuthorization GetAuthorization(Guid instanceId) { return (EdiAuthorization)GetInstanceFromPK(_f.AuthorizationModel, instanceId); }
		public bool DeleteAuthorization(EdiAuthorization authorization, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)authorization, errorContainer); }
		public VallaraList<EdiAuthorization> GetAuthorizations(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiAuthorization>)GetAllInstances(_f.ColAuthorizationProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EdiAuthorization> GetAuthorizations(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiAuthorization>)GetAllInstances(queryContext, _f.ColAuthorizationProperty, suchThat, distinctOn, sortedBy); }
		/// <summary>
		/// Queries AuthDeclIndex rather than SecondaryKey, and has no query-context overload.
		/// </summary>
		public EdiAuthorization GetByAuthDecl(string sBMId) { return (EdiAuthorization)GetInstanceFromIndex(_f.AuthorizationModel.AuthDeclIndex, new object[] { sBMId }); }
		#endregion

		#region EdiDeclarationVisuel
		public VallaraList<EdiDeclarationVisuel> GetAllDeclarationVisuels() { return (VallaraList<EdiDeclarationVisuel>)GetAllInstances(_f.ColDeclarationVisuelProperty); }
		public VallaraList<EdiDeclarationVisuel> GetAllDeclarationVisuels(PrinoraQueryContext queryContext) { return (VallaraList<EdiDeclarationVisuel>)GetAllInstances(queryContext, _f.ColDeclarationVisuelProperty); }
		/// <summary>
		/// The parameter spelling follows the entity's SBMid property, which differs in case from
		/// the other entities' SBMId.
		/// </summary>
		public EdiDeclarationVisuel GetDeclarationVisuel(string sBMid) { return (EdiDeclarationVisuel)GetInstanceFromIndex(_f.DeclarationVisuelModel.SecondaryKey, new object[] { sBMid }); }
		public EdiDeclarationVisuel GetDeclarationVisuel(Guid instanceId) { return (EdiDeclarationVisuel)GetInstanceFromPK(_f.DeclarationVisuelModel, instanceId); }
		public VallaraList<EdiDeclarationVisuel> GetDeclarationVisuels(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiDeclarationVisuel>)GetAllInstances(_f.ColDeclarationVisuelProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EdiDeclarationVisuel> GetDeclarationVisuels(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiDeclarationVisuel>)GetAllInstances(queryContext, _f.ColDeclarationVisuelProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteDeclarationVisuel(EdiDeclarationVisuel declarationVisuel, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)declarationVisuel, errorContainer); }
		#endregion

		#region EdiTvaOgaUsed
		public VallaraList<EdiTvaOgaUsed> GetAllTvaOgaUseds() { return (VallaraList<EdiTvaOgaUsed>)GetAllInstances(_f.ColTvaOgaUsedProperty); }
		public VallaraList<EdiTvaOgaUsed> GetAllTvaOgaUseds(PrinoraQueryContext queryContext) { return (VallaraList<EdiTvaOgaUsed>)GetAllInstances(queryContext, _f.ColTvaOgaUsedProperty); }
		public EdiTvaOgaUsed GetTvaOgaUsed(string sBMId) { return (EdiTvaOgaUsed)GetInstanceFromIndex(_f.TvaOgaUsedModel.SecondaryKey, new object[] { sBMId }); }
		public EdiTvaOgaUsed GetTvaOgaUsed(Guid instanceId) { return (EdiTvaOgaUsed)GetInstanceFromPK(_f.TvaOgaUsedModel, instanceId); }
		public VallaraList<EdiTvaOgaUsed> GetTvaOgaUseds(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiTvaOgaUsed>)GetAllInstances(_f.ColTvaOgaUsedProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EdiTvaOgaUsed> GetTvaOgaUseds(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EdiTvaOgaUsed>)GetAllInstances(queryContext, _f.ColTvaOgaUsedProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteTvaOgaUsed(EdiTvaOgaUsed tvaOgaUsed, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)tvaOgaUsed, errorContainer); }
		/// <summary>
		/// Single look-up on RefClientIndex keyed by the client's SIREN; it has no query-context
		/// overload.
		/// </summary>
		public EdiTvaOgaUsed GetTvaOgaUsedByRefClient(string sirenClient) { return (EdiTvaOgaUsed)GetInstanceFromIndex(_f.TvaOgaUsedModel.RefClientIndex, new object[] { sirenClient }); }
		#endregion

		#region Creation of empty instances
		/// <summary>
		/// Creates an empty instance from the model's factory. No property is set here, so callers
		/// fill in every field themselves.
		/// </summary>
		public EdiDeclaration CreateDeclaration() { return (EdiDeclaration)CreateInstance(_f.DeclarationModel); }
		public EdiStatusDetail CreateStatusDetail() { return (EdiStatusDetail)CreateInstance(_f.StatusDetailModel); }
		public EdiAuthorization CreateAuthorization() { return (EdiAuthorization)CreateInstance(_f.AuthorizationModel); }
		public EdiDeclarationVisuel CreateDeclarationVisuel() { return (EdiDeclarationVisuel)CreateInstance(_f.DeclarationVisuelModel); }
		public EdiTvaOgaUsed CreateTvaOgaUsed() { return (EdiTvaOgaUsed)CreateInstance(_f.TvaOgaUsedModel); }
		#endregion
	}
}
