/*
 * Creates, deletes and looks up the banks, bank services, sessions, session-to-service links and
 * transfer history records held by the persistence framework, with one group of accessors per
 * entity type. The nested Factory builds a sub-factory for each stored entity type. Every accessor
 * reaches its table through those sub-factories' collection properties and indexes, via _f. The
 * Create and Delete methods that take business arguments run all their steps inside one
 * transaction scope and commit it only at the end. Dependent rows, such as a bank's services or a
 * session's links, are deleted before their parent. Lookups come in pairs: one reads an index or
 * collection directly, and the other takes a query context and builds a filter string for the
 * framework.
 */
using System;
using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Services.BankEbics.Model.Bank;
using Eai.Services.BankEbics.Model.Main;

namespace Eai.Services.BankEbics.Bizlog.Bank
{
	/// <summary>
	/// The bank manager: the banks, their services, the sessions and the history of the transfers in
	/// the cache database, and the exchanges with the banks' EBICS servers (BkEBankManager.Ebics.cs).
	/// Certificates, signatories, signatures, backups, file types and H003 options are not handled by
	/// this program (BkEBankManager.NotUsed.cs).
	/// </summary>
	[Serializable]
	public sealed partial class BkEBankManager : VallaraManagerObject, IBkEBankManager
	{
		/// <summary>
		/// The base constructor registers the manager model under the two names it is given.
		/// NewInstance is how the framework obtains a manager bound to a main manager, since the
		/// manager's constructor is private.
		/// </summary>
		[Serializable]
		public sealed class Factory : BkEBankManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkEBankManager), "BkEBankManager", "BankManager")
			{
			}

			/// <summary>
			/// Gives each entity type its sub-factory. The five types this manager edits get their
			/// own object classes, and the other ten types all produce BkEStoredObject instances.
			/// Every accessor below reads these fields, so they must be set before any lookup or
			/// creation.
			/// </summary>
			protected override void InitSubFactories()
			{
				BankEbicsModel = new BkEBankEbicsObject.Factory(WorldObject);
				ServiceBankModel = new BkEServiceBankObject.Factory(WorldObject);
				HistoriqueConnexionModel = new BkEHistoriqueConnexionObject.Factory(WorldObject);
				SessionModel = new BkESessionObject.Factory(WorldObject);
				SessionServiceModel = new BkESessionServiceObject.Factory(WorldObject);
				CertificatX509Model = new BkEStoredObject.CertificatX509Factory(WorldObject);
				TypeFichierModel = new BkEStoredObject.TypeFichierFactory(WorldObject);
				BankVisuelModel = new BkEStoredObject.BankVisuelFactory(WorldObject);
				SauvegardeModel = new BkEStoredObject.SauvegardeFactory(WorldObject);
				BanckConfigurationModel = new BkEStoredObject.BanckConfigurationFactory(WorldObject);
				ParamOptionH003Model = new BkEStoredObject.ParamOptionH003Factory(WorldObject);
				SignatureModel = new BkEStoredObject.SignatureFactory(WorldObject);
				SignataireModel = new BkEStoredObject.SignataireFactory(WorldObject);
				BankEbicsToSignataireLinkModel = new BkEStoredObject.BankEbicsToSignataireLinkFactory(WorldObject);
				RegleDeSignatureModel = new BkEStoredObject.RegleDeSignatureFactory(WorldObject);
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new BkEBankManager(this, mainMng);
			}
		}

		private BkEBankManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		/// <summary>
		/// Re-reads and casts the creating Factory on each access. Its sub-factories, collection
		/// properties and indexes name every table used below.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// Casts the framework's main manager to the program's interface. An InvalidCastException
		/// follows if this manager was built with a main manager of another type.
		/// </summary>
		public IBkEMainManager MainManager { get { return (IBkEMainManager)VallaraMainManager; } }

		/// <summary>
		/// Converts a DateTime into the framework's timestamp type through its default domain.
		/// Every date of a history record is stored in this form.
		/// </summary>
		private static VallaraTimestamp _stamp(DateTime value)
		{
			return (VallaraTimestamp)VallaraTimestamp.DefaultDomain.ConvertValue(value);
		}

		#region Creation
		/// <summary>
		/// The new row and all of its data sit in one scope, and Commit is reached only if
		/// UpdateBankData returns; if it throws, the using block disposes the scope without a
		/// commit. The bank-side E002 and X002 certificates are passed as null and the
		/// initialisation label as an empty string, so a new bank starts with none of them.
		/// </summary>
		public BkEBankEbics CreateBankEbics(string codeBank, string contactBank, string hostID, string nom, string partnerID, string url, string userID, BkECertificatX509 CertifE002, BkECertificatX509 CertifX002, BkECertificatX509 CertifA005, BkEBankState status, string countryCode)
		{
			BkEBankEbicsObject bank;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				bank = (BkEBankEbicsObject)CreateBankEbics();
				bank.UpdateBankData(codeBank, contactBank, hostID, nom, partnerID, url, userID, status, CertifE002, CertifX002, CertifA005, null, null, "", countryCode);
				scope.Commit();
			}
			return bank;
		}

		/// <summary>
		/// Deletes every service of the bank, found through the LienBanque index on the bank's key,
		/// before deleting the bank itself, all in one scope. The returned value is that of the
		/// bank's own deletion only. The service deletions report into errors, which is not read
		/// afterwards.
		/// </summary>
		public bool DeleteBankEbics(BkEBankEbics banque)
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			bool done;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				foreach (BkEServiceBank service in GetServiceBankByLienBanque(banque.ClefPrimaire))
					DeleteServiceBank(service, errors);
				done = DeleteBankEbics(banque, errors);
				scope.Commit();
			}
			return done;
		}

		/// <summary>
		/// Each bank goes through the single-bank overload, so each bank gets its own scope.
		/// Because &amp;= does not short-circuit, every bank is tried even after a failure. An
		/// empty list returns true, and an element that is not a BkEBankEbics throws
		/// InvalidCastException in the foreach.
		/// </summary>
		public bool DeleteBankEbics(IList listBank)
		{
			bool done = true;
			foreach (BkEBankEbics bank in listBank)
				done &= DeleteBankEbics(bank);
			return done;
		}

		/// <summary>
		/// Unlike the bank list, all services share one scope and one error container. Every
		/// service is tried, and the result turns false once any deletion has returned false; an
		/// empty list returns true.
		/// </summary>
		public bool DeleteServiceBank(IList listeService)
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			bool done = true;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				foreach (BkEServiceBank service in listeService)
					done &= DeleteServiceBank(service, errors);
				scope.Commit();
			}
			return done;
		}

		/// <summary>
		/// Builds a transfer record in state AFaire. The three stamps start at the same instant,
		/// but UpdateHistoriqueConnexion then rewrites ModificationStamp and LastModificationStamp
		/// with a second DateTime.Now, so they can be slightly later than CreationStamp.
		/// serviceEbics and its bank must be non-null because their names and identifiers are read
		/// directly. A null fileName leaves FileName unset.
		/// </summary>
		public BkEHistoriqueConnexion CreateHistoriqueConnexion(BkEServiceBank serviceEbics, DateTime? debut, DateTime? fin, string commentaire, string fileName, bool isTest, Guid idCmd)
		{
			BkEHistoriqueConnexionObject historique;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				historique = (BkEHistoriqueConnexionObject)CreateHistoriqueConnexion();
				VallaraTimestamp now = _stamp(DateTime.Now);
				historique.CreationStamp = now;
				historique.ModificationStamp = now;
				historique.LastModificationStamp = now;
				if (debut.HasValue)
					historique.FromDate = _stamp(debut.Value);
				if (fin.HasValue)
					historique.ToDate = _stamp(fin.Value);
				historique.Commentaire = commentaire;
				// Stores the Guid in its default string form. Lookups through
				// GetHistoriqueConnexionByHistoriqueByCmd compare strings, so they must pass the
				// same form, for example the result of Guid.ToString().
				historique.IdCmd = idCmd.ToString();
				// The label joins the two names with " - "; for example, bank "B1" and service
				// "VIR" give "B1 - VIR".
				historique.LibelleConnexion = serviceEbics.BankName + " - " + serviceEbics.NomService;
				historique.NomSession = "";
				historique.FileTemp = "";
				historique.FileTempName = "";
				BkEBankEbics bank = serviceEbics.BankEbics;
				// The bank's current PartnerID and HostID are stored as the record's own columns,
				// so the record keeps the identifiers used at creation time.
				historique.PartnerID = bank.PartnerID;
				historique.HostID = bank.HostID;
				// The trailing nulls leave the transaction id, nonce and order id empty and the
				// protocol date unset. The service columns (key, service name, bank name and EBICS
				// type) are filled from serviceEbics by this call.
				historique.UpdateHistoriqueConnexion(serviceEbics, BkEEtatTransfert.AFaire, "", fileName, isTest, null, null, null, null);
				scope.Commit();
			}
			return historique;
		}

		/// <summary>
		/// Passes no dates, then attaches the optional session. All of this runs inside an outer
		/// scope that commits only after the session columns are set. With a null session,
		/// NomSession stays empty and InstanceSession keeps the value it had at creation.
		/// </summary>
		public BkEHistoriqueConnexion CreateHistoriqueConnexion(BkEServiceBank serviceEbics, BkESession session, string commentaire, string fileName, bool isTest, Guid idCmd)
		{
			BkEHistoriqueConnexion historique;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				historique = CreateHistoriqueConnexion(serviceEbics, null, null, commentaire, fileName, isTest, idCmd);
				if (session != null)
				{
					historique.InstanceSession = session.InstanceId;
					historique.NomSession = session.NomSession;
				}
				scope.Commit();
			}
			return historique;
		}

		/// <summary>
		/// Uses a fresh error container that is not returned; only the boolean result reaches the
		/// caller. DeleteSessionService below follows the same pattern.
		/// </summary>
		public bool DeleteHistoriqueConnexion(BkEHistoriqueConnexion historique)
		{
			bool done;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				done = DeleteHistoriqueConnexion(historique, new VallaraErrorContainer());
				scope.Commit();
			}
			return done;
		}

		/// <summary>
		/// repetition becomes the session's NbTentative. The hours are stored as given, with no
		/// check that heureDeb comes before heureFin.
		/// </summary>
		public BkESession CreateSession(string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin)
		{
			BkESession session;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				session = CreateSession();
				session.UpdateSession(nomSession, repetition, heureDeb, heureFin);
				scope.Commit();
			}
			return session;
		}

		/// <summary>
		/// Removes the session's service links before the session itself, in one scope. As with
		/// banks, only the session's own deletion decides the result, and a null Session throws
		/// NullReferenceException before any deletion.
		/// </summary>
		public bool DeleteSession(BkESession Session)
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			bool done;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				foreach (BkESessionService link in Session.SessionService.MakeWriteable())
					DeleteSessionService(link, errors);
				done = DeleteSession(Session, errors);
				scope.Commit();
			}
			return done;
		}

		/// <summary>
		/// indice is the service's place within the session. Nothing here checks it against the
		/// other links of the same session, so duplicate positions are accepted.
		/// </summary>
		public BkESessionService CreateSessionService(BkESession session, BkEServiceBank serviceEbics, int indice)
		{
			BkESessionService link;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				link = CreateSessionService();
				link.UpdateSessionService(session, serviceEbics, indice);
				scope.Commit();
			}
			return link;
		}

		public bool DeleteSessionService(BkESessionService SessionService)
		{
			bool done;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				done = DeleteSessionService(SessionService, new VallaraErrorContainer());
				scope.Commit();
			}
			return done;
		}
		#endregion

		#region BkEBankEbics
		/// <summary>
		/// Every entity group follows one pattern. GetAll reads the factory's collection property,
		/// and GetX(Guid) loads a row by primary key. The suchThat/distinctOn/sortedBy overloads
		/// hand a filter string to the framework, and Delete returns the framework's result with
		/// its errors written to the given container.
		/// </summary>
		public VallaraList<BkEBankEbics> GetAllBankEbics() { return (VallaraList<BkEBankEbics>)GetAllInstances(_f.ColBankEbicsProperty); }
		public VallaraList<BkEBankEbics> GetAllBankEbics(PrinoraQueryContext queryContext) { return (VallaraList<BkEBankEbics>)GetAllInstances(queryContext, _f.ColBankEbicsProperty); }
		public BkEBankEbics GetBankEbics(Guid instanceId) { return (BkEBankEbics)GetInstanceFromPK(_f.BankEbicsModel, instanceId); }
		public VallaraList<BkEBankEbics> GetBankEbics(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEBankEbics>)GetAllInstances(_f.ColBankEbicsProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<BkEBankEbics> GetBankEbics(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEBankEbics>)GetAllInstances(queryContext, _f.ColBankEbicsProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteBankEbics(BkEBankEbics bankEbics, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)bankEbics, errorContainer); }
		/// <summary>
		/// Returns one bank from the BankName index, keyed on the name exactly as given.
		/// </summary>
		public BkEBankEbics GetBankEbicsByBankName(string nom) { return (BkEBankEbics)GetInstanceFromIndex(_f.BankEbicsModel.BankNameIndex, new object[] { nom }); }
		/// <summary>
		/// Creates an empty bank row through its sub-factory. The public CreateBankEbics overload
		/// then fills it with UpdateBankData.
		/// </summary>
		public BkEBankEbics CreateBankEbics() { return (BkEBankEbics)CreateInstance(_f.BankEbicsModel); }
		#endregion

		#region BkEServiceBank
		public VallaraList<BkEServiceBank> GetAllServiceBanks() { return (VallaraList<BkEServiceBank>)GetAllInstances(_f.ColServiceBankProperty); }
		public VallaraList<BkEServiceBank> GetAllServiceBanks(PrinoraQueryContext queryContext) { return (VallaraList<BkEServiceBank>)GetAllInstances(queryContext, _f.ColServiceBankProperty); }
		public BkEServiceBank GetServiceBank(Guid instanceId) { return (BkEServiceBank)GetInstanceFromPK(_f.ServiceBankModel, instanceId); }
		public VallaraList<BkEServiceBank> GetServiceBanks(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEServiceBank>)GetAllInstances(_f.ColServiceBankProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<BkEServiceBank> GetServiceBanks(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEServiceBank>)GetAllInstances(queryContext, _f.ColServiceBankProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteServiceBank(BkEServiceBank serviceBank, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)serviceBank, errorContainer); }
		/// <summary>
		/// The index overload reads LienBanque directly. The query-context overload instead filters
		/// IdentifiantBanque, with the Guid's string placed between single quotes.
		/// </summary>
		public VallaraList<BkEServiceBank> GetServiceBankByLienBanque(Guid identifiantBanque) { return (VallaraList<BkEServiceBank>)GetInstancesFromIndex(_f.ServiceBankModel.LienBanqueIndex, new object[] { identifiantBanque }); }
		public VallaraList<BkEServiceBank> GetServiceBankByLienBanque(PrinoraQueryContext queryContext, Guid identifiantBanque) { return GetServiceBanks(queryContext, "IdentifiantBanque = '" + identifiantBanque + "'", null, null); }
		public VallaraList<BkEServiceBank> GetServiceBankByServiceByType(string nomMdp) { return (VallaraList<BkEServiceBank>)GetInstancesFromIndex(_f.ServiceBankModel.ServiceByTypeIndex, new object[] { nomMdp }); }
		/// <summary>
		/// String keys go through VallaraString.Quote before entering the filter text, whereas Guid
		/// keys are wrapped in single quotes by concatenation.
		/// </summary>
		public VallaraList<BkEServiceBank> GetServiceBankByServiceByType(PrinoraQueryContext queryContext, string nomMdp) { return GetServiceBanks(queryContext, "NomMdp = " + VallaraString.Quote(nomMdp), null, null); }
		public VallaraList<BkEServiceBank> GetServiceBankByServiceByFile(string cheminFichier) { return (VallaraList<BkEServiceBank>)GetInstancesFromIndex(_f.ServiceBankModel.ServiceByFileIndex, new object[] { cheminFichier }); }
		public VallaraList<BkEServiceBank> GetServiceBankByServiceByFile(PrinoraQueryContext queryContext, string cheminFichier) { return GetServiceBanks(queryContext, "CheminFichier = " + VallaraString.Quote(cheminFichier), null, null); }
		public BkEServiceBank CreateServiceBank() { return (BkEServiceBank)CreateInstance(_f.ServiceBankModel); }
		#endregion

		#region BkEHistoriqueConnexion
		public VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexions() { return (VallaraList<BkEHistoriqueConnexion>)GetAllInstances(_f.ColHistoriqueConnexionProperty); }
		public VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexions(PrinoraQueryContext queryContext) { return (VallaraList<BkEHistoriqueConnexion>)GetAllInstances(queryContext, _f.ColHistoriqueConnexionProperty); }
		public BkEHistoriqueConnexion GetHistoriqueConnexion(Guid instanceId) { return (BkEHistoriqueConnexion)GetInstanceFromPK(_f.HistoriqueConnexionModel, instanceId); }
		public VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexions(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEHistoriqueConnexion>)GetAllInstances(_f.ColHistoriqueConnexionProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexions(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkEHistoriqueConnexion>)GetAllInstances(queryContext, _f.ColHistoriqueConnexionProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteHistoriqueConnexion(BkEHistoriqueConnexion historiqueConnexion, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)historiqueConnexion, errorContainer); }
		/// <summary>
		/// Without a query context, the TimeStamp index gives the order. With a query context, rows
		/// are sorted by LastModificationStamp, which every update method of a history record
		/// rewrites.
		/// </summary>
		public VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexionsByTimeStamp() { return (VallaraList<BkEHistoriqueConnexion>)GetAllInstancesSortedByIndex(_f.HistoriqueConnexionModel.TimeStampIndex); }
		public VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexionsByTimeStamp(PrinoraQueryContext queryContext) { return GetHistoriqueConnexions(queryContext, null, null, "LastModificationStamp"); }
		/// <summary>
		/// idCmd is matched as a string, so it must have the form written by
		/// CreateHistoriqueConnexion.
		/// </summary>
		public VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexionByHistoriqueByCmd(string idCmd) { return (VallaraList<BkEHistoriqueConnexion>)GetInstancesFromIndex(_f.HistoriqueConnexionModel.HistoriqueByCmdIndex, new object[] { idCmd }); }
		public VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexionByHistoriqueByCmd(PrinoraQueryContext queryContext, string idCmd) { return GetHistoriqueConnexions(queryContext, "IdCmd = " + VallaraString.Quote(idCmd), null, null); }
		public BkEHistoriqueConnexion CreateHistoriqueConnexion() { return (BkEHistoriqueConnexion)CreateInstance(_f.HistoriqueConnexionModel); }
		#endregion

		#region BkESession
		public VallaraList<BkESession> GetAllSessions() { return (VallaraList<BkESession>)GetAllInstances(_f.ColSessionProperty); }
		public VallaraList<BkESession> GetAllSessions(PrinoraQueryContext queryContext) { return (VallaraList<BkESession>)GetAllInstances(queryContext, _f.ColSessionProperty); }
		public BkESession GetSession(Guid instanceId) { return (BkESession)GetInstanceFromPK(_f.SessionModel, instanceId); }
		public VallaraList<BkESession> GetSessions(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkESession>)GetAllInstances(_f.ColSessionProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<BkESession> GetSessions(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkESession>)GetAllInstances(queryContext, _f.ColSessionProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteSession(BkESession session, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)session, errorContainer); }
		public BkESession CreateSession() { return (BkESession)CreateInstance(_f.SessionModel); }
		#endregion

		#region BkESessionService
		public VallaraList<BkESessionService> GetAllSessionServices() { return (VallaraList<BkESessionService>)GetAllInstances(_f.ColSessionServiceProperty); }
		public VallaraList<BkESessionService> GetAllSessionServices(PrinoraQueryContext queryContext) { return (VallaraList<BkESessionService>)GetAllInstances(queryContext, _f.ColSessionServiceProperty); }
		public BkESessionService GetSessionService(Guid instanceId) { return (BkESessionService)GetInstanceFromPK(_f.SessionServiceModel, instanceId); }
		public VallaraList<BkESessionService> GetSessionServices(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkESessionService>)GetAllInstances(_f.ColSessionServiceProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<BkESessionService> GetSessionServices(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<BkESessionService>)GetAllInstances(queryContext, _f.ColSessionServiceProperty, suchThat, distinctOn, sortedBy); }
		public bool DeleteSessionService(BkESessionService sessionService, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)sessionService, errorContainer); }
		/// <summary>
		/// Finds the session links of one service. The index overload takes the service's Guid, and
		/// the query-context overload filters InstanceService with it.
		/// </summary>
		public VallaraList<BkESessionService> GetSessionServiceByGetByIndexSessionServiceService(Guid instanceService) { return (VallaraList<BkESessionService>)GetInstancesFromIndex(_f.SessionServiceModel.GetByIndexSessionServiceServiceIndex, new object[] { instanceService }); }
		public VallaraList<BkESessionService> GetSessionServiceByGetByIndexSessionServiceService(PrinoraQueryContext queryContext, Guid instanceService) { return GetSessionServices(queryContext, "InstanceService = '" + instanceService + "'", null, null); }
		public BkESessionService CreateSessionService() { return (BkESessionService)CreateInstance(_f.SessionServiceModel); }
		#endregion
	}
}
